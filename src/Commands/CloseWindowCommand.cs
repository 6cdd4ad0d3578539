namespace FlowTray.Commands
{
    using System;
    using System.Windows.Input;

    public class CloseWindowCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CanExecute is always true, so nothing is ever raised. Handlers are dropped.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            // Needs MainWindow.Instance to be set before the command runs.
            MainWindow.Instance.CloseFlow();
        }

        #endregion ICommand Members
    }
}
