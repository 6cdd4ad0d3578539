/*
 * Makes the endpoint selected in the main window's list the default for the communications role
 * only, then rebuilds the list so the default markers refresh.
 */
namespace FlowTray.Commands
{
    using Flow.Core;
    using System;
    using System.Windows.Input;

    public class SetDefaultComDeviceCommand : ICommand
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
            // SelectedIndex indexes the same list the view is bound to, since ResetEndpointList
            // assigns mCurrentEndpointList and ItemsSource together, so the row and the endpoint
            // match.
            var selectedEndpoint = MainWindow.Instance.mEndpoints.mCurrentEndpointList[MainWindow.Instance.lvEndpoints.SelectedIndex];
            FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.INFO, "Endpoint ID=" + selectedEndpoint.Id);
            FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.INFO, "Endpoint Name=" + selectedEndpoint.Name);

            var pc = new PropertyChanger();
            pc.SetDefaultEndpoint(selectedEndpoint.Id, PropertyChanger.ERole.eCommunications);

            MainWindow.Instance.ResetEndpointList();
        }

        #endregion ICommand Members
    }
}
