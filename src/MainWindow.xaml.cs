/*
 * Runs the tray audio panel: a singleton window listing audio endpoints with live volume sliders
 * and peak meters, a tray icon, and a slide-out helper pane. The constructor calls Initialize
 * first, which can end the process for an aborted uninstall or a second instance in the same
 * session, then builds the UI, seeds the mode value in the registry and starts two registry
 * monitors. ResetEndpointList is the shared refresh path used by load, the commands and a mediator
 * message. Registry changes are handled on worker threads and marshalled back to the dispatcher.
 */
using Flow.Core;
using Flow.Core.Client;
using Flow.Core.Localization;
using Flow.Core.Localization.LocalizableStrings;
using Flow.Core.Mediator;
using Flow.Core.Utilities;
using Flow.Core.WinSDKHelpers;
using FlowTraySkin;
using FlowTray.Commands;
using H.NotifyIcon;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using static Flow.Core.GlobalDefinitions;

namespace FlowTray
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backing field for Instance; the commands reach the window only through it, so it must be
        /// set before any command runs.
        /// </summary>
        private static MainWindow _instance = null;

        public DatabaseAccess mDatabase = new DatabaseAccess();
        public AudioEndpointRepository mEndpoints = new AudioEndpointRepository();
        /// <summary>
        /// Cleared on every list reset, then refilled with one EndpointSlider per generated row.
        /// </summary>
        public List<EndpointSlider> mEndpointSliders = new List<EndpointSlider>();
        public TaskbarIcon mTaskBar;
        public SkinClass mSkin;
        /// <summary>
        /// 0 lists active endpoints and 1 lists unplugged ones; toggled by btnEpConnected and by
        /// ShowDisconnectedDevicesCommand.
        /// </summary>
        public int mCurrentMode;
        public IconStates mTrayIcon;
        /// <summary>
        /// One command holder shared as DataContext by the tray icon and each context menu, so all
        /// bindings use the same command instances.
        /// </summary>
        private CommandBase mCommands = new CommandBase();

        private RegistryMonitor<int> mRegMonitorMode;
        private RegistryMonitor<int> mRegMonitorUtil;
        public static AutoResetEvent mBusy = new AutoResetEvent(true);
        /// <summary>
        /// Serialises the worker threads started by OnRegistryKeyChanged, so two registry changes
        /// are handled one after another.
        /// </summary>
        public static object regMonitorLock = new object();

        public static MainWindow Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Create an instance of the program.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Initialize runs before InitializeComponent; false means this process should not
                // run, so it exits before Instance is set or any UI is built.
                if (!Initialize())
                {
                    Environment.Exit(0);
                    return;
                }
                Instance = this;
                RegistryUtils.IsAvailable();
                InitializeComponent();

                // for xaml variables not to be changed (e.g. fallback), 
                // need to attach using datacontext variables (for binding)
                SetWindowPosition();
                btnDev.DataContext = @"pack://application:,,,/FlowTraySkin;component/Resources/Images/Dev.png";
                btnMic.DataContext = @"pack://application:,,,/FlowTraySkin;component/Resources/Images/Mic.png";
                btnSpk.DataContext = @"pack://application:,,,/FlowTraySkin;component/Resources/Images/MuteOff.png";
                btnEpConnected.DataContext = false; // first startup
                imgEndpointDropdown.DataContext = false; // first startup
                btnEpAll.DataContext = false; // first startup
                RowEp1.DataContext = false; // first startup
                RowEp2.DataContext = false; // first startup

                // get profile value
                int value = -1;
                // If the mode value cannot be read, Voice is chosen and written back, so the
                // monitor and later readers start from a defined value.
                if (!RegistryUtils.ReadInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.ModeStatus, ref value))
                {
                    value = (int)OutputModeValues.Voice;
                    RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.ModeStatus, value);
                }
                SetEditModeImage((OutputModeValues)value);
                // SetEditModeImage only posts its update to the dispatcher, so this synchronous
                // assignment runs first and the posted update replaces it with the registry mode
                // when that mode is one of the three handled values.
                imgSoundMode.DataContext = (int)OutputModeValues.Movie;

                try
                {
                    // A failure to find or set up the tray icon is logged and construction carries
                    // on without rethrowing.
                    mTaskBar = (TaskbarIcon)FindResource("FlowNotifyIcon");
                    mTaskBar.ForceCreate(false);
                    mTaskBar.ToolTipText = mSkin.BrandingString;
                    mTaskBar.DataContext = mCommands;
                }
                catch (Exception error)
                {
                    FlowLog.Log("MainWindow: FindResource exception=", Severity.Error, error);
                }

                // SetTrayIcon does not use its argument to choose an icon; the branding type
                // decides.
                SetTrayIcon(IconStates.Ok);

                imgBranding.DataContext = mSkin.BrandingType;
                chkAllowFollower.IsChecked = mDatabase.FollowSkypeLync;

                // Both monitors share OnRegistryKeyChanged, which tells them apart by the watched
                // value name.
                mRegMonitorMode = new RegistryMonitor<int>(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.ModeStatus);
                mRegMonitorMode.RegistryKeyChangedEvent += new EventHandler(OnRegistryKeyChanged);
                mRegMonitorMode.Start();

                mRegMonitorUtil = new RegistryMonitor<int>(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus);
                mRegMonitorUtil.RegistryKeyChangedEvent += new EventHandler(OnRegistryKeyChanged);
                mRegMonitorUtil.Start();

                // Without the helper pane the window shifts right and narrows by the pane's 400
                // pixels, keeping its right edge fixed; with it, the expand button is hidden
                // because the pane is already open.
                if (!mDatabase.ShowHelperAdd)
                {
                    Left += 400;
                    Width -= 400;
                    bdrAdd.Width = 0;
                    bdrTemp.Width = 0;
                }
                else
                {
                    btnAddExpand.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                // Any setup failure logs, tells the user, saves the log and ends the process; Kill
                // is the fallback if Exit throws.
                FlowLog.Log("FlowTray:MainWindow:MainWindow()", Severity.Error, new StackTrace().ToString());
                FlowLog.Log("FlowTray:MainWindow:MainWindow()", Severity.Error, e);
                MessageBox.Show("Error occured, Flow will now shutdown.", "Flow");
                FlowLog.SaveOnExit();
                try { Environment.Exit(0); }
                catch (Exception) { Process.GetCurrentProcess().Kill(); }
            }
        }

        /// <summary>
        /// Returns false when this process should end: after killing every process named Flow
        /// during an aborted uninstall, or when another instance of the same executable already
        /// runs in this session and this is not an error relaunch. Otherwise it may open
        /// SmartAudio, then sets culture, working directory, configuration, the list-reload message
        /// and the skin, and returns true; exceptions are logged and rethrown to the constructor.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                // Constructed for its side effects, since the flags read below are static members
                // of CommandLine.
                new CommandLine(Environment.GetCommandLineArgs());
                
                // aborted uninstall, kill existing instances of Flow
                if (CommandLine.UninstallInProgress)
                {
                    var flowProcesses = Process.GetProcessesByName("Flow");
                    foreach (var process in flowProcesses)
                    {
                        process.Kill();
                    }

                    return false;
                }
                if(CommandLine.LaunchSaOnStartup)
                {
                    OpenSmartAudioGui();
                }
                // check if only one instance is open...
                var sameNameProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
                // Only processes in the current session count, so other users' instances do not
                // block this one; the count includes this process, hence the test for more than
                // one.
                int currentSessionID = Process.GetCurrentProcess().SessionId;
                var currentSessionProcesses = sameNameProcesses.Where(c => c.SessionId == currentSessionID).ToArray();
                CommandLine.FlowAlreadyOpen = currentSessionProcesses.Count() > 1;
                if (CommandLine.FlowAlreadyOpen && !CommandLine.ErrorRelaunch)// if the error relaunch is the case, this should not prematurely abort program
                {
                    return false;
                }
                // get language from Windows
                string lang = CultureInfo.CurrentUICulture.Name;
                // lang is passed by value and never reassigned, so the check below is true only
                // when the current UI culture changed during SetLocale; the defaults for new
                // threads are then set back to lang.
                new SetLocalization().SetLocale(lang);

                if (lang != CultureInfo.CurrentUICulture.Name)
                {
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(lang);
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(lang);
                }
                // determine EXE location
                string fullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Relative file paths opened later resolve against the executable's folder rather
                // than the launch folder.
                Directory.SetCurrentDirectory(fullPath);
                // create smart audio configuration file
                SmartAudioConfiguration.CreateConfiguration();
                // to reload endpoint list
                AudioMediator.Instance.Register(Messages.ReloadList, (param) => { ResetEndpointList(); });
                // load UI skin
                mSkin = new SkinClass(NamedStrings.AudioControls);
                FlowLog.Log("FlowTray:MainWindow:Initialize()", Severity.Debug, "Branding type=" + mSkin.BrandingType);
                
                return true;
            }
            catch (Exception e)
            {
                FlowLog.Log("FlowTray:MainWindow:Initialize()", Severity.Error, e);
                throw e;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The first list build waits for load, because the list view must exist before rows
            // can be generated for it.
            ResetEndpointList();
            // btnAddCollapse_Click sets opacity to 1 and drops the blur while the pane animates;
            // Collapse and Expand restore this 0.93 and the blur when they finish.
            this.Opacity = 0.93;
            new Fader().EnableBlur(this, true);
        }

        /// <summary>
        /// Detaches the list view, has the repository re-read endpoints, drops the old slider pairs
        /// and rebinds to the active or unplugged list chosen by mCurrentMode. Row controls exist
        /// only after the view generates its containers, so the wiring runs later as a Background
        /// dispatcher task.
        /// </summary>
        public void ResetEndpointList()
        {
            lvEndpoints.ItemsSource = null;
            lvEndpoints.DataContext = null;
            mEndpoints.GetEndpointList();
            mEndpointSliders.Clear();

            // mCurrentEndpointList is what the commands and the context menu index with the view's
            // SelectedIndex, so it is set to the same list the view is bound to.
            mEndpoints.mCurrentEndpointList = mCurrentMode == 0 ? mEndpoints.mActiveEndpointList : mEndpoints.mUnpluggedEndpointsList;
            lvEndpoints.ItemsSource = mEndpoints.mCurrentEndpointList;
            lvEndpoints.DataContext = mEndpoints.mCurrentEndpointList;

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // i follows the container index; a row whose container is not yet generated gets
                // no slider or meter image, but still gets meter handlers and a started timer.
                int i = 0;
                foreach (AudioEndpoint flowDevice in mEndpoints.mCurrentEndpointList)
                {
                    // Get the ListViewItem that our ListView contains at the current index.
                    ListViewItem item = (ListViewItem)lvEndpoints.ItemContainerGenerator.ContainerFromIndex(i);

                    // Was our item valid?
                    if (item != null)
                    {
                        // Get the presenter used to represent our data template [ie, the current binded data].
                        ContentPresenter presenter = Helper.FindVisualChild<ContentPresenter>(item);

                        // Get the data template that is being applied to this item?
                        DataTemplate template = presenter.ContentTemplate;

                        // Locate the specific item you want in the data template. FindName is your friend!
                        flowDevice.imgProgress = (System.Windows.Controls.Image)template.FindName("imgProgress", presenter);
                        EndpointSlider endpointSlider = new EndpointSlider();
                        endpointSlider.endpoint = flowDevice;
                        mEndpointSliders.Add(endpointSlider);

                        // Unplugged endpoints get no slider, so their EndpointSlider keeps a null
                        // slider.
                        if (!flowDevice.IsUnplugged)
                        {
                            endpointSlider.slider = (System.Windows.Controls.Slider)template.FindName("sliderVolume", presenter);
                            endpointSlider.slider.ValueChanged += endpointSlider.sliderVolume_ValueChanged;
                            flowDevice.epVolume.ExternalVolumeChanged += endpointSlider.externalVolume_ValueChanged;
                            // sliderVolume_ValueChanged is already attached, so setting Value here
                            // writes the same volume back to the endpoint.
                            endpointSlider.slider.Value = flowDevice.epVolume.Volume;
                        }
                    }

                    // for peak meter
                    flowDevice.UpdateEndpointUI += UpdateEndpointUIPeak;
                    flowDevice.ResetPeakImageWidth += ResetPeakImageWidth;
                    flowDevice.timer.Start();
                    i++;
                }
            }));
        }

        /// <summary>
        /// Called with a row's meter image to clear the bar to zero width.
        /// </summary>
        private void ResetPeakImageWidth(object imgProgress) { ((Image)imgProgress).Width = 0; }

        /// <summary>
        /// imgProgress is null for rows whose container was not found during the reset; then
        /// nothing is drawn and silentTicks is left unchanged.
        /// </summary>
        private void UpdateEndpointUIPeak(object imgProgress, float peak, ref int silentTicks)
        {
            if (imgProgress != null)
            {
                // Scales the peak onto the 320-pixel meter, so a peak of 0.5 draws 160 pixels. Any
                // sound resets silentTicks to -1; each silent tick then counts up (0, 1, 2, 3), so
                // the bar clears on the fourth silent tick in a row rather than flickering off on
                // a single quiet sample.
                if (peak != 0) { ((Image)imgProgress).Width = peak * 320; silentTicks = -1; } // always make it -1 if there's sound
                else { silentTicks++; } // increment timer

                if (silentTicks > 2) { ((Image)imgProgress).Width = 0; }
            }
        }

        public void SetTrayIcon(IconStates icon)
        {
            // if the UI thread is not the thread calling this (reg event)
            if (!Dispatcher.CheckAccess())
            {
                // then invoke it back to UI thread
                Dispatcher.Invoke(() => SetTrayIcon(icon));
                return;
            }
            // Branding type 1 selects the first icon; any other value selects the second.
            Uri resourceUri = new Uri(
                "pack://application:,,,/FlowTraySkin;component/Resources/Icons/" +
                (mSkin.BrandingType == 1 ? @"Branding1.ico" : @"Branding2.ico"), UriKind.Absolute);
            mTaskBar.IconSource = BitmapFrame.Create(resourceUri);
        }

        public void CloseFlow()
        {
            try { Environment.Exit(0); }
            catch (Exception) { Process.GetCurrentProcess().Kill(); }
        }

        #region window actions
        private void SetWindowPosition()
        {
            // Places the window 800 pixels left of the work area's right edge and 560 above its
            // bottom; Window_Activated later slides it to that same 560 offset.
            Left = SystemParameters.WorkArea.Width - 800;
            Top = SystemParameters.WorkArea.Height - 560;
        }

        /// <summary>
        /// Puts the window just below the work area, then on a Normal-priority dispatcher pass
        /// animates Top up to 560 pixels above the work area's bottom over 400 ms with acceleration
        /// 0.8; From reads the off-screen Top set here.
        /// </summary>
        public void Window_Activated(object sender, EventArgs e)
        {
            Activate();
            Top = SystemParameters.WorkArea.Height;
            this.Visibility = Visibility.Visible; // make sure it's always visible
            Show();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                DoubleAnimation animate = new DoubleAnimation(SystemParameters.WorkArea.Height - 560, new System.Windows.Duration(new TimeSpan(0, 0, 0, 0, 400)));
                animate.AccelerationRatio = 0.8;
                animate.From = Top;
                this.BeginAnimation(Window.TopProperty, animate);
            }));
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Blocks until the dispatcher has run the work queued above Background priority, by
        /// invoking an empty delegate at Background priority.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        #endregion

        private void ContextMenu_TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            tb.Text = mSkin.BrandingString;
        }

        /// <summary>
        /// Chooses a context menu from the selected endpoint's default flags: none when nothing is
        /// selected, for unplugged rows, or for rows already default in both roles for playback or
        /// capture; the communications menu when only the multimedia default; the default-device
        /// menu when only the communications default; otherwise the menu that sets both.
        /// </summary>
        private void lvEndpoints_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ContextMenu cm = null;

            if (lvEndpoints.SelectedIndex != -1)
            {
                int index = lvEndpoints.SelectedIndex;

                // no context menu for unplugged items or default endpoints
                if (mEndpoints.mCurrentEndpointList[index].IsUnplugged ||
                    (mEndpoints.mCurrentEndpointList[index].IsDefaultPlaybackComEp &&
                    mEndpoints.mCurrentEndpointList[index].IsDefaultPlaybackMulEp) ||
                    (mEndpoints.mCurrentEndpointList[index].IsDefaultCaptureComEp &&
                    mEndpoints.mCurrentEndpointList[index].IsDefaultCaptureMulEp))
                {
                    lvEndpoints.ContextMenu = null;
                    return;
                }

                // For a playback endpoint that is the multimedia default but not the
                // communications default, the first check fails and this one picks
                // SetCommunicationDefaultMenu.
                if (mEndpoints.mCurrentEndpointList[index].IsDefaultPlaybackMulEp ||
                    mEndpoints.mCurrentEndpointList[index].IsDefaultCaptureMulEp)
                {
                    cm = (ContextMenu)lvEndpoints.FindResource("SetCommunicationDefaultMenu"); // mark as default
                }
                else if (mEndpoints.mCurrentEndpointList[index].IsDefaultPlaybackComEp ||
                    mEndpoints.mCurrentEndpointList[index].IsDefaultCaptureComEp)
                {
                    cm = (ContextMenu)lvEndpoints.FindResource("SetDefaultDeviceMenu"); // available to all
                }
                else
                {
                    cm = (ContextMenu)lvEndpoints.FindResource("SetBothDefaultsMenu"); // available to current
                }

            }
            else
            {
                // remove context menu
                lvEndpoints.ContextMenu = null;
                return;
            }

            // Menu items bind to the shared command holder, whose commands read the same
            // SelectedIndex used here.
            cm.DataContext = mCommands;
            lvEndpoints.ContextMenu = cm;
        }

        private void btnAbout_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mSkin.DisplayAboutBox();
        }

        private void btnDontShow_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the helper pane first; an unchecked box then stores true, while a checked
            // or indeterminate box stores false.
            btnAddCollapse_Click(null, null);
            mDatabase.ShowHelperAdd = chkDontShow.IsChecked == false;
        }

        private void btnSmartAudio_Click(object sender, RoutedEventArgs e)
        {
            OpenSmartAudioGui();
        }

        private void btnEpConnected_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as ShowDisconnectedDevicesCommand, plus the visual-state bindings, which
            // are true while unplugged endpoints are shown.
            mCurrentMode = mCurrentMode == 0 ? 1 : 0;
            ResetEndpointList();

            btnEpConnected.DataContext = mCurrentMode == 1;
            imgEndpointDropdown.DataContext = mCurrentMode == 1;
            btnEpAll.DataContext = mCurrentMode == 1;

            RowEp1.DataContext = mCurrentMode == 1;
            RowEp2.DataContext = mCurrentMode == 1;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Slides the window down to the work area's bottom over 600 ms and hides it once the
            // animation completes.
            DoubleAnimation animate = new DoubleAnimation(SystemParameters.WorkArea.Height, new System.Windows.Duration(new TimeSpan(0, 0, 0, 0, 600)));
            animate.AccelerationRatio = 0.8;
            animate.From = Top;
            animate.Completed += (s1, e1) =>
            {
                Hide();
            };
            this.BeginAnimation(Window.TopProperty, animate);
        }

        /// <summary>
        /// Toggles the helper pane: a zero pane width means expand, anything else collapse. Before
        /// expanding, the window grows 400 pixels to the left and the spacer takes that width, so
        /// Expand can move 8 pixels from spacer to pane each tick.
        /// </summary>
        private void btnAddCollapse_Click(object sender, RoutedEventArgs e)
        {
            this.Opacity = 1;
            new Fader().EnableBlur(this, false);

            bool show = (bdrAdd.Width == 0);
            if (show)
            {
                Left -= 400;
                Width += 400;
                bdrTemp.Width = 400;
                btnAddExpand.Visibility = Visibility.Hidden;
            }

            // A click during an animation stops the running timer first, so only one ever runs.
            resize?.Stop();
            // A 5 ms timer drives the animation; with 8-pixel steps a full 400-pixel move takes 50
            // ticks.
            resize = new System.Timers.Timer(5);

            if (show) { resize.Elapsed += new ElapsedEventHandler(Expand); }
            else { resize.Elapsed += new ElapsedEventHandler(Collapse); }

            resize.Start();
        }

        private System.Timers.Timer resize;
        /// <summary>
        /// Moves 8 pixels per tick from pane to spacer; once the pane reaches zero it stops the
        /// timer, undoes the 400-pixel widening so the right edge stays put, and restores the glass
        /// look and the expand button.
        /// </summary>
        void Collapse(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so width changes are marshalled
            // to the dispatcher. A tick still queued when its timer was stopped is dropped there.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                if (!((System.Timers.Timer)sender).Enabled) return;
                if (bdrAdd.Width > 0)
                {
                    bdrAdd.Width -= 8;
                    bdrTemp.Width += 8;
                }
                else
                {
                    resize.Stop();
                    Left += 400;
                    Width -= 400;
                    bdrTemp.Width = 0;
                    this.Opacity = 0.93;
                    new Fader().EnableBlur(this, true);
                    btnAddExpand.Visibility = Visibility.Visible;
                }
            }));
        }

        /// <summary>
        /// Mirror of Collapse: moves 8 pixels per tick from spacer to pane until the pane reaches
        /// 400; starting from 0 it lands on exactly 400 after 50 ticks.
        /// </summary>
        void Expand(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                if (!((System.Timers.Timer)sender).Enabled) return;
                if (bdrAdd.Width < 400)
                {
                    bdrAdd.Width += 8;
                    bdrTemp.Width -= 8;
                }
                else
                {
                    resize.Stop();
                    bdrTemp.Width = 0;

                    this.Opacity = 0.93;
                    new Fader().EnableBlur(this, true);
                }
            }));
        }

        /// <summary>
        /// Does nothing if SmartAudio3.exe is absent from the configured folder. If no running
        /// process name contains SmartAudio3, it starts the executable with /controlpanel and, on a
        /// separate thread after 4.5 seconds, writes the open value to the utility status; if one
        /// is running, it writes that value at once.
        /// </summary>
        public void OpenSmartAudioGui()
        {
            string saPath = SmartAudioConfiguration.SmartAudioFolder + @"\SmartAudio3.exe";
            if (File.Exists(saPath))
            {
                var procSa = Process.GetProcesses().FirstOrDefault(p => p.ProcessName.Contains("SmartAudio3"));

                if (procSa == null)
                {
                    // start SA
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = saPath,
                         WorkingDirectory = Path.GetDirectoryName(saPath),
                        Arguments = @"/controlpanel"
                    });
                    FlowLog.Log("FlowTray:MainWindow:OpenSmartAudioGui()", Severity.Debug, "Launch SmartAudio");

                    // set SA internal flag  
                    Thread thr = new Thread(delegate()
                    {
                        // The wait runs on its own thread, so the caller returns without waiting
                        // the 4.5 seconds.
                        Thread.Sleep(4500);
                        RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus,
                            (int)UtilValues.vSA_Open);
                    });
                    thr.Start();
                }
                else
                {
                    RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus,
                        (int)UtilValues.vSA_Open);
                    FlowLog.Log("FlowTray:MainWindow:OpenSmartAudioGui()", Severity.Debug, "Activate SmartAudio");
                }
            }
        }

        private void chkAllowFollower_Click(object sender, RoutedEventArgs e)
        {
            // Checked stores true; unchecked or indeterminate stores false.
            mDatabase.FollowSkypeLync = chkAllowFollower.IsChecked == true;
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            image.DataContext = mSkin.BrandingType;
        }

        #region registry callbacks
        /// <summary>
        /// Shared by both monitors: the sender's watched value name picks the branch, and the new
        /// value is captured before the worker thread starts.
        /// </summary>
        private void OnRegistryKeyChanged(object sender, System.EventArgs e)
        {
            RegistryMonitor<int>.RegistryValueEventArgs args = (RegistryMonitor<int>.RegistryValueEventArgs)e;
            int newValue = args.valueAfter;
            string type = (sender as RegistryMonitor<int>)._registryValueName;

            // launch a new thread, updating UI must be in a new thread as some operations
            // will cause blocking (soundsettings tab gets active) 
            Thread thr = new Thread(delegate()
            {
                // Enter blocks until an earlier worker releases the lock; the release sits in
                // finally, so a handler that throws does not block later ones.
                System.Threading.Monitor.Enter(regMonitorLock);
                try
                {
                    if (type == RegistryConst.ModeStatus)
                    {
                        LogSmartAudioEvent(RegistryConst.ModeStatus, newValue);
                        // Strips the Pending flag so the switch in SetEditModeImage sees the mode
                        // value on its own.
                        if ((newValue & (int)OutputModeValues.Pending) == (int)OutputModeValues.Pending)
                            newValue -= (int)OutputModeValues.Pending;

                        SetEditModeImage((OutputModeValues)newValue);
                    }

                    if (type == RegistryConst.UtilStatus)
                    {
                        LogSmartAudioEvent(RegistryConst.UtilStatus, newValue);
                        if (newValue == (int)UtilValues.vFollowActive)
                        {
                            // Control access goes through the dispatcher because this code runs on
                            // a worker thread.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                mDatabase.ReadUserOptions();
                                chkAllowFollower.IsChecked = mDatabase.FollowSkypeLync;
                            }));
                        }
                    }
                }
                catch (Exception error)
                {
                    FlowLog.Log("FlowTray:MainWindow:OnRegistryKeyChanged", Severity.Error, error);
                }
                finally
                {
                    System.Threading.Monitor.Exit(regMonitorLock);
                }
            });
            thr.Start();
        }

        /// <summary>
        /// Posts the mode image and label update to the dispatcher, so callers on any thread may
        /// use it; values other than the three modes change nothing.
        /// </summary>
        private void SetEditModeImage(OutputModeValues newVal)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                switch (newVal)
                {
                    case OutputModeValues.Playback:
                        imgSoundMode.DataContext = (int)OutputModeValues.Playback;
                        tbSoundMode.Text = NamedStrings.MusicMode;
                        break;
                    case OutputModeValues.Voice:
                        imgSoundMode.DataContext = (int)OutputModeValues.Voice;
                        tbSoundMode.Text = NamedStrings.VoiceMode;
                        break;
                    case OutputModeValues.Movie:
                        imgSoundMode.DataContext = (int)OutputModeValues.Movie;
                        tbSoundMode.Text = NamedStrings.MovieMode;
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// Only the follower-active utility value is logged; mode changes and other utility values
        /// are ignored.
        /// </summary>
        private void LogSmartAudioEvent(string type, int mode)
        {
            switch (type)
            {
                case RegistryConst.ModeStatus:
                    break;
                case RegistryConst.UtilStatus:
                    UtilValues modeVal = (UtilValues)mode;
                    if(modeVal == UtilValues.vFollowActive)
                        FlowLog.Log("FlowTray:MainWindow:LogSmartAudioEvent", Severity.Debug, "Util Mode: Follower status changed");
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region utilities tab

        /// <summary>
        /// These buttons only write the utility status: the developer button writes the open value,
        /// while the mic and speaker buttons write the start value.
        /// </summary>
        private void btnDev_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus, (int)UtilValues.vSA_Open);
        }

        private void btnMic_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus, (int)UtilValues.vUtilityStart);
        }

        private void btnSpk_Click(object sender, RoutedEventArgs e)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, RegistryConst.UtilStatus, (int)UtilValues.vUtilityStart);
        }
        #endregion
    }
}
