/*
 * Hands out one lazily created instance of each tray and list command, so XAML bindings can reach
 * them all through a single object used as DataContext on the tray icon and the endpoint context
 * menus. Each getter builds its command on first read and returns the cached one afterwards; the
 * backing fields below stay null until then.
 */
namespace FlowTray.Commands
{
    using System.Windows.Input;

    public class CommandBase
    {
        public ICommand CloseWindow { get { return _closeWindow ?? (_closeWindow = new CloseWindowCommand()); } }
        public ICommand SetDefaultDevice { get { return _setDefaultDevice ?? (_setDefaultDevice = new SetDefaultDeviceCommand()); } }
        public ICommand SetDefaultCommDevice { get { return _setDefaultCommDevice ?? (_setDefaultCommDevice = new SetDefaultComDeviceCommand()); } }
        public ICommand ShowDisconnectedDevices { get { return _showDisconnectedDevices ?? (_showDisconnectedDevices = new ShowDisconnectedDevicesCommand()); } }
        public ICommand TrayIconLeftClick { get { return _trayIconLeftClick ?? (_trayIconLeftClick = new TrayIconLeftClickCommand()); } }
        public ICommand TrayIconDoubleClick { get { return _trayIconDoubleClick ?? (_trayIconDoubleClick = new TrayIconDoubleClickCommand()); } }

        ICommand _closeWindow;
        ICommand _setDefaultDevice;
        ICommand _setDefaultCommDevice;
        ICommand _showDisconnectedDevices;
        ICommand _trayIconLeftClick;
        ICommand _trayIconDoubleClick;
    }
}
