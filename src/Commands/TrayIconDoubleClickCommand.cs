/*
 * On a tray icon double-click, opens or activates the SmartAudio control panel through the main
 * window, then logs the event once that call has returned.
 */
namespace FlowTray.Commands
{
    using Flow.Core;
    using System;
    using System.Windows.Input;

    public class TrayIconDoubleClickCommand : ICommand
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
            MainWindow.Instance.OpenSmartAudioGui();
            FlowLog.Log("FlowTray.Commands.TrayIconDoubleClickCommand", Severity.INFO, "Tray icon double-click event");
        }

        #endregion ICommand Members
    }
}
