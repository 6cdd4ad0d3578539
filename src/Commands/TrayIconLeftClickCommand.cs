/*
 * On a tray icon left-click, makes the main window visible and runs its activation handler
 * directly, passing nulls because that handler never reads its arguments; this brings the window
 * up with its slide-in animation.
 */
namespace FlowTray.Commands
{
    using Flow.Core;
    using System;
    using System.Windows;
    using System.Windows.Input;

    public class TrayIconLeftClickCommand : ICommand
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
            MainWindow.Instance.Visibility = Visibility.Visible;
            MainWindow.Instance.Window_Activated(null, null);
            FlowLog.Log("FlowTray.Commands.TrayIconSingleClickCommand", Severity.INFO, "Tray icon left-click event");
        }

        #endregion ICommand Members
    }
}
