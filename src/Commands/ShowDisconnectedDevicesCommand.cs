/*
 * Flips the main window between listing active endpoints (mode 0) and unplugged ones (mode 1),
 * then rebuilds the list, which picks its source from that mode.
 */
namespace FlowTray.Commands
{
    using System;
    using System.Windows.Input;

    public class ShowDisconnectedDevicesCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            MainWindow.Instance.mCurrentMode = MainWindow.Instance.mCurrentMode == 0 ? 1 : 0;
            MainWindow.Instance.ResetEndpointList();
        }

        #endregion ICommand Members
    }
}
