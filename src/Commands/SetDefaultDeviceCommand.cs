/*
 * Makes the endpoint selected in the main window's list the default for both the communications
 * and the multimedia role, then rebuilds the list so the default markers refresh.
 */
namespace FlowTray.Commands
{
    using FlowTray;
    using Flow.Core;
    using System;
    using System.Windows.Input;

    public class SetDefaultDeviceCommand : ICommand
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
            // SelectedIndex indexes the same list the view is bound to, because ResetEndpointList
            // assigns mCurrentEndpointList and ItemsSource together.
            var selectedEndpoint = MainWindow.Instance.mEndpoints.mCurrentEndpointList[MainWindow.Instance.lvEndpoints.SelectedIndex];
            FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.INFO, "Endpoint ID=" + selectedEndpoint.Id);
            FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.INFO, "Endpoint Name=" + selectedEndpoint.Name);

            var pc = new PropertyChanger();
            // One call per role; the communications-only command makes just the first of these two
            // calls.
            pc.SetDefaultEndpoint(selectedEndpoint.Id, PropertyChanger.ERole.eCommunications);
            pc.SetDefaultEndpoint(selectedEndpoint.Id, PropertyChanger.ERole.eMultimedia);

            MainWindow.Instance.ResetEndpointList();
        }

        #endregion ICommand Members
    }
}
