/*
 * Runs the main shell window of a touch-screen front end: a fixed top strip with a status light, a
 * clock, host name and model labels, five navigation buttons, and a set of dialog windows
 * positioned below that strip. The constructor creates every dialog once and subscribes to their
 * navigation events, and each handler calls the target dialog's _Show with this window as owner,
 * so dialogs reach each other only through this class. The navigation buttons hide every dialog,
 * highlight themselves and then open a top-level dialog. A display thread reports screen changes
 * that resize the window and can start touch calibration followed by a restart of the application.
 * Two dispatcher timers refresh the clock every second and blink the status light every 500 ms
 * between icons chosen from the reported modeler status, and closing the window closes the dialogs
 * before stopping the worker threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JalnoRia;

namespace SharkGUI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Message number that WndProc compares incoming window messages against before handing
        /// them to the flick parser.
        /// </summary>
        private const int WM_TABLET_FLICK = 715;

        /// <summary>
        /// Win32 entry point that asks the system to bring the window with handle hWnd to the
        /// foreground, returning whether it succeeded.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Last status applied by DLGMainStatus_UpdateStatus; the icon set is rebuilt only when a
        /// new report differs from this value.
        /// </summary>
        public JalnoRiaEnums.MODELER_STATUS _currentStatus;
        private DispatcherTimer _statusFlasher;
        private int _flashCount;
        private DisplayThread _display;
        private Preferences _preferences;
        private Common _common;
        /// <summary>
        /// Icons for the status light, keyed by pack URI; the bool marks the icon to show on the
        /// next flasher tick and is inverted after each tick.
        /// </summary>
        private Dictionary<string, bool> _statusIcons = new Dictionary<string, bool>();
        private SettingsThread _settingsThread = SettingsThread.Instance;
        private ButtonHandler _buttonPush = new ButtonHandler();

        /// <summary>
        /// Left null by this class; Window_Closing closes it only when it has been set.
        /// </summary>
        public DLGKeyboard m_DLGKeyboard;
        /// <summary>
        /// Each dialog is created once here and reused: navigation shows and hides these instances
        /// rather than creating new windows.
        /// </summary>
        public DLGMainStatus m_DLGMainStatus = new DLGMainStatus();
        public DLGMainSettings m_DLGMainSettings = new DLGMainSettings();
        public DLGSettingsPrinterSelect m_DLGPrinterSelect = new DLGSettingsPrinterSelect();
        public DLGNetwork m_DLGNetwork = new DLGNetwork();
        public DLGMachine m_DLGMachine = new DLGMachine();
        public DLGUserInterface m_DLGUserInterface = new DLGUserInterface();
        public DLGAlerts m_DLGAlerts = new DLGAlerts();
        public DLGAlertsMachineEmail m_DLGAlertsMachineEmail = new DLGAlertsMachineEmail();
        public DLGAlertsUserEmail m_DLGAlertsUserEmail = new DLGAlertsUserEmail();
        public DLGAlertsUserInfo m_DLGAlertsUserInfo = new DLGAlertsUserInfo();
        public DLGAlertsAudio m_DLGAlertsAudio = new DLGAlertsAudio();
        public DLGMainPrint m_DLGMainPrint = new DLGMainPrint();
        public DLGBuildQueueEdit m_DLGPrintQueueEdit = new DLGBuildQueueEdit();
        public DLGJobInfo m_DLGJobInfo = new DLGJobInfo();
        public DLGMaterial m_DLGMaterial = new DLGMaterial();
        public DLGMaterial5K m_DLGMaterial5K = new DLGMaterial5K();
        public DLGMaterialCartridgeInfo m_DLGMaterialCartridgeInfo = new DLGMaterialCartridgeInfo();
        public DLGBuildHistory m_DLGBuildHistory = new DLGBuildHistory();
        public DLGBuildPreview m_DLGBuildPreview = new DLGBuildPreview();
        public DLGMainMaintenance m_DLGMainMaintenance = new DLGMainMaintenance();
        public DLGDiagnosticBuild m_DLGDiagnosticBuild = new DLGDiagnosticBuild();
        public DLGSystemStatus m_DLGSystemStatus = new DLGSystemStatus();
        public DLGMiscSysStat m_DLGMiscSysStat = new DLGMiscSysStat();
        public DLGSystemUsage m_DLGSystemUsage = new DLGSystemUsage();
        public DLGShutdown m_DLGSystemShutdown = new DLGShutdown();
        public DLGMaterialChange m_DLGMaterialChange = new DLGMaterialChange();
        public DLGToolsUpgrades m_DLGUpgrades = new DLGToolsUpgrades();
        public DLGToolsMaintenance m_DLGToolsMaintenance = new DLGToolsMaintenance();

        public MainWindow()
        {
            InitializeComponent();

            // The display thread gets this window and raises ScreenChanged, possibly from another
            // thread, which display_ScreenChanged marshals onto the UI thread.
            _display = new DisplayThread(this);
            _display.ScreenChanged += new ScreenUpdate_EventHandler(display_ScreenChanged);
            _preferences = Preferences.Instance;
            _common = Common.Instance;
            Common.fileVersion();

            // The status dialog can open job info and the miscellaneous system status dialog.
            m_DLGMainStatus.ShowDLGJobInfoEvent += new ShowDLGEventHandler(Show_DLGJobInfo);
            m_DLGMainStatus.ShowDLGSystemStatusEvent += new ShowDLGEventHandler(ShowDLGMiscSysStat);

            m_DLGMainSettings.ShowDLGPrinterSelectEvent += new ShowDLGEventHandler(m_DLGMainSettings_ShowDLGPrinterSelectEvent);
            m_DLGMainSettings.ShowDLGNetworkEvent += new ShowDLGEventHandler(Show_DLGNetwork);
            m_DLGMainSettings.ShowDLGMachineEvent += new ShowDLGEventHandler(Show_DLGMachine);
            m_DLGMainSettings.ShowDLGUserInterfaceEvent += new ShowDLGEventHandler(Show_DLGUserInterface);
            m_DLGMainSettings.ShowDLGAlertsEvent += new ShowDLGEventHandler(Show_DLGAlerts);

            m_DLGPrinterSelect.ShowDLGMainSettingsEvent += new ShowDLGEventHandler(ShowDLGMainSettings);
            m_DLGNetwork.ShowDLGMainSettingsEvent += new ShowDLGEventHandler(ShowDLGMainSettings);
            m_DLGMachine.ShowDLGMainSettingsEvent += new ShowDLGEventHandler(ShowDLGMainSettings);
            m_DLGUserInterface.ShowDLGMainSettingsEvent += new ShowDLGEventHandler(ShowDLGMainSettings);
            m_DLGAlerts.ShowDLGMainSettingsEvent += new ShowDLGEventHandler(ShowDLGMainSettings);

            // The alerts dialog opens its e-mail, audio and user info pages; the user info page is
            // also reachable from the user e-mail page and takes an integer argument.
            m_DLGAlerts.ShowDLGAlertsMachineEmailEvent += new ShowDLGEventHandler(m_DLGAlerts_ShowDLGAlertsMachineEmailEvent);
            m_DLGAlerts.ShowDLGAlertsUserEmailEvent += new ShowDLGEventHandler(m_DLGAlerts_ShowDLGAlertsUserEmailEvent);
            m_DLGAlerts.ShowDLGAlertsAudioEvent += new ShowDLGEventHandler(m_DLGAlerts_ShowDLGAlertsAudioEvent);
            m_DLGAlerts.ShowDLGAlertsUserInfoEvent += new ShowDLGIntEventHandler(m_DLGAlertsUserEmail_ShowDLGAlertsUserInfoEvent);
            m_DLGAlerts.EMailAlertsOnStateChanged += new SliderButtonEventHandler(m_DLGAlerts_EMailAlertsOnStateChanged);
            m_DLGAlerts.AudioAlertsOnStateChanged += new SliderButtonEventHandler(m_DLGAlerts_AudioAlertsOnStateChanged);

            // Every alerts sub-page can return to the alerts dialog, and user info and user e-mail
            // can switch to each other.
            m_DLGAlertsMachineEmail.ShowDLGAlertsEvent += new ShowDLGEventHandler(Show_DLGAlerts);
            m_DLGAlertsUserEmail.ShowDLGAlertsEvent += new ShowDLGEventHandler(Show_DLGAlerts);
            m_DLGAlertsUserEmail.ShowDLGAlertsUserInfoEvent += new ShowDLGIntEventHandler(m_DLGAlertsUserEmail_ShowDLGAlertsUserInfoEvent);
            m_DLGAlertsUserInfo.ShowDLGAlertsEvent += new ShowDLGEventHandler(Show_DLGAlerts);
            m_DLGAlertsUserInfo.ShowDLGAlertsUserEmailEvent += new ShowDLGEventHandler(m_DLGAlerts_ShowDLGAlertsUserEmailEvent);
            m_DLGAlertsAudio.ShowDLGAlertsEvent += new ShowDLGEventHandler(Show_DLGAlerts);

            // The print dialog is the hub for queue editing, job info, diagnostic builds, build
            // history (opened with a string) and build preview.
            m_DLGMainPrint.ShowDLGEditQueueEvent += new ShowDLGEventHandler(m_DLGMainPrint_ShowDLGEditQueueEvent);
            m_DLGMainPrint.ShowDLGJobInfoEvent += new ShowDLGEventHandler(Show_DLGJobInfo);
            m_DLGMainPrint.ShowDLGDiagnosticBuildEvent += new ShowDLGEventHandler(Show_DLGDiagnosticBuild);
            m_DLGMainPrint.ShowDLGBuildHistoryEvent += new ShowDLGStringEventHandler(m_DLGMainPrint_ShowDLGBuildHistoryEvent);
            m_DLGMainPrint.ShowDLGBuildPreviewEvent += new ShowDLGEventHandler(m_DLGMainPrint_ShowDLGBuildPreviewEvent);

            // Pages reached from the print hub lead back to it; job info can also return to the
            // status dialog.
            m_DLGPrintQueueEdit.ShowDLGMainPrintEvent += new ShowDLGEventHandler(Show_DLGMainPrint);
            m_DLGJobInfo.ShowDLGMainPrintEvent += new ShowDLGEventHandler(Show_DLGMainPrint);
            m_DLGJobInfo.ShowDLGBuildHistoryEvent += new ShowDLGStringEventHandler(m_DLGMainPrint_ShowDLGBuildHistoryEvent);
            m_DLGJobInfo.ShowDLGMainStatusEvent += new ShowDLGEventHandler(ShowDLGMainStatus);

            // The 5K material dialog and its cartridge info page link to each other in both
            // directions.
            m_DLGMaterial5K.ShowDLGMaterialCartridgeInfoEvent += new ShowDLGEventHandler(Show_DLGMaterialCartridgeInfo);
            m_DLGMaterialCartridgeInfo.ShowDLGMaterialEvent += new ShowDLGEventHandler(Show_DLGMaterial5K);

            m_DLGMainMaintenance.ShowDLGPrintDiagnosticsEvent += new ShowDLGEventHandler(Show_DLGDiagnosticBuild);
            m_DLGMainMaintenance.ShowDLGSystemStatusEvent += new ShowDLGEventHandler(ShowDLGSystemStatus);
            m_DLGMainMaintenance.ShowDLGSystemUsageEvent += new ShowDLGEventHandler(ShowDLGSystemUsage);
            m_DLGMainMaintenance.ShowDLGSystemShutdown += new ShowDLGEventHandler(m_DLGMainMaintenance_ShowDLGSystemShutdown);
            m_DLGMainMaintenance.ShowDLGMaterialChange += new ShowDLGEventHandler(m_DLGMainMaintenance_ShowDLGMaterialChange);
            m_DLGMainMaintenance.ShowDLGUpgrades += new ShowDLGEventHandler(m_DLGMainMaintenance_ShowDLGUpgrades);
            m_DLGMainMaintenance.ShowDLGToolsMaintenance += new ShowDLGEventHandler(m_DLGMainMaintenance_ShowDLGToolsMaintenance);

            m_DLGDiagnosticBuild.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGDiagnosticBuild.ShowDLGMainStatusEvent += new ShowDLGEventHandler(ShowDLGMainStatus);
            m_DLGSystemStatus.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGSystemUsage.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGMiscSysStat.ShowDLGMainStatusEvent += new ShowDLGEventHandler(ShowDLGMainStatus);
            m_DLGSystemShutdown.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGMaterialChange.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGUpgrades.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);
            m_DLGUpgrades.ShowDLGMainStatusEvent += new ShowDLGEventHandler(ShowDLGMainStatus);
            m_DLGToolsMaintenance.ShowDLGMainMaintenanceEvent += new ShowDLGEventHandler(ShowDLGMainMaintenance);

            m_DLGBuildHistory.ShowDLGMainPrintEvent += new ShowDLGEventHandler(Show_DLGMainPrint);
            m_DLGBuildHistory.ShowDLGBuildHistoryEvent += new ShowDLGStringEventHandler(m_DLGMainPrint_ShowDLGBuildHistoryEvent);
            m_DLGBuildHistory.ShowDLGJobInfoEvent += new ShowDLGEventHandler(Show_DLGJobInfo);
            m_DLGBuildPreview.ShowDLGMainPrintEvent += new ShowDLGEventHandler(Show_DLGMainPrint);

            // Job copy and delete requests raised by job info are forwarded to the print dialog,
            // which owns the queue.
            m_DLGMachine.FilterFanSpeedChange += new DLGButton_ClickEventHandler(DLGMachine_FilterFanSpeedChange);
            m_DLGMachine.MachineModeChange += new DLGButton_ClickEventHandler(DLGMachine_MachineModeChange);
            m_DLGJobInfo.DeleteJob += new ModifyJobQueueEventHandler(m_DLGJobInfo_DeleteJob);
            m_DLGJobInfo.CopyJob += new ModifyJobQueueEventHandler(m_DLGJobInfo_CopyJob);
            m_DLGNetwork.hostnameRecieved += new MessageRecievedDelegate(DLGNetwork_UpdateHostName);
            // Status reports from the status dialog drive the status light and the enabling of the
            // Materials button.
            m_DLGMainStatus.statusRecieved += new IntegerRecievedDelegate(DLGMainStatus_UpdateStatus);

            // Initial host name, replaced whenever the network dialog reports a new one.
            lblComputerName.Content = m_DLGNetwork.HostName;
            _settingsThread.fullversiontypeRecieved += new MessageRecievedDelegate(_settingsThread_fullversiontypeRecieved);
            // Initial model label built from the system status dialog, replaced once the settings
            // thread reports the full version type.
            lblModel.Content = m_DLGSystemStatus.MachineType + " " + m_DLGSystemStatus.SoftwareVersion;

            // One-second timer refreshing the date and time label; it is local, so only the
            // dispatcher keeps it running.
            DispatcherTimer clockTimer = new DispatcherTimer();
            clockTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            clockTimer.Interval = TimeSpan.FromSeconds(1);
            clockTimer.Start();

            // 500 ms flasher timer; one on/off blink of a two-icon status therefore takes one
            // second.
            _statusFlasher = new DispatcherTimer();
            _statusFlasher.Tick += new EventHandler(statusIcon_Flasher);
            _statusFlasher.Interval = TimeSpan.FromMilliseconds(500);
            _statusFlasher.Start();

            // The window is shown before the display thread starts, so screen change reports
            // arrive for a window that already exists.
            Show();
            _display.Run();
        }

        /// <summary>
        /// Builds a new array of every dialog field for the closing, hiding and repositioning
        /// loops; the keyboard dialog is not in it and is handled separately.
        /// </summary>
        private Window[] AllDialogs()
        {
            return new Window[]
            {
                m_DLGSystemStatus, m_DLGMainStatus, m_DLGMiscSysStat, m_DLGSystemUsage,
                m_DLGMainSettings, m_DLGPrinterSelect, m_DLGNetwork, m_DLGMachine,
                m_DLGUserInterface, m_DLGAlerts, m_DLGAlertsMachineEmail, m_DLGAlertsUserEmail,
                m_DLGAlertsUserInfo, m_DLGAlertsAudio, m_DLGMainPrint, m_DLGPrintQueueEdit,
                m_DLGJobInfo, m_DLGDiagnosticBuild, m_DLGMaterial, m_DLGMaterial5K,
                m_DLGMaterialCartridgeInfo, m_DLGBuildHistory, m_DLGBuildPreview, m_DLGMainMaintenance,
                m_DLGSystemShutdown, m_DLGMaterialChange, m_DLGUpgrades, m_DLGToolsMaintenance
            };
        }

        /// <summary>
        /// On load, starts from a clean state with only the status dialog open and its button
        /// highlighted, then installs WndProc on the window's HwndSource so the flick message can
        /// be seen.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HideAllDLGs();
            ShowDLGMainStatus(this, null);
            HighlightSelectedButton(btnStatus);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Forwards a copy request from the job info dialog to the print dialog, which owns the job
        /// queue.
        /// </summary>
        private void m_DLGJobInfo_CopyJob(object sender, JobRecord jobRecord)
        {
            m_DLGMainPrint.CopyJob(jobRecord);
        }

        /// <summary>
        /// Forwards a delete request from the job info dialog to the print dialog.
        /// </summary>
        private void m_DLGJobInfo_DeleteJob(object sender, JobRecord jobRecord)
        {
            m_DLGMainPrint.DeleteJob(jobRecord);
        }

        private void DLGMachine_FilterFanSpeedChange(object sender, RoutedEventArgs e)
        {
        }

        private void DLGMachine_MachineModeChange(object sender, RoutedEventArgs e)
        {
        }

        private void m_DLGAlerts_EMailAlertsOnStateChanged(object sender, bool OnState)
        {
        }

        private void m_DLGAlerts_AudioAlertsOnStateChanged(object sender, bool OnState)
        {
        }

        /// <summary>
        /// Shows the host name reported by the network dialog; unlike the other cross-thread
        /// handlers it writes to the label directly.
        /// </summary>
        private void DLGNetwork_UpdateHostName(object sender, StringEventArgs eventArgs)
        {
            lblComputerName.Content = eventArgs.Text;
        }

        /// <summary>
        /// Resizes the window for the screen reported by the display thread and, when calibration
        /// is requested, runs the touch tools and restarts the application.
        /// </summary>
        private void display_ScreenChanged(object sender, ScreenEventArgs eventArgs)
        {
            // Calls from the display thread are re-posted to the UI thread with the same
            // arguments, because window size and state may only be changed there.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ScreenUpdate_EventHandler(display_ScreenChanged), new object[] { sender, eventArgs });
                return;
            }

            // Pauses the display thread while the window is being changed.
            _display.Pause();

            // USB screen: the window takes the reported area's position and size and is then
            // maximized; other screens get a fixed 600 by 800 normal window.
            if (eventArgs.isUSB)
            {
                Left = eventArgs.Area.Left;
                Top = eventArgs.Area.Top;
                Width = eventArgs.Area.Width;
                Height = eventArgs.Area.Height;
                WindowState = WindowState.Maximized;
            }
            else
            {
                Width = 600;
                Height = 800;
                WindowState = WindowState.Normal;
            }

            // Layout is forced before UpdateLabelPanelWidth so the ActualWidth values it reads belong
            // to the new size, not the old one.
            InvalidateVisual();
            UpdateLayout();
            UpdateLabelPanelWidth();

            // Calibration runs only if the touch tools directory exists; the restart below happens
            // either way.
            if (eventArgs.isCal)
            {
                if (System.IO.Directory.Exists("C:\\Program Files\\eGalaxTouch"))
                {
                    // The mapping tool is run and awaited before calibration starts, so the two
                    // never run at the same time; a failure of one is logged and does not stop the
                    // other.
                    try
                    {
                        Process mapping = new Process();
                        mapping.StartInfo.FileName = "C:/Program Files/eGalaxTouch/MonitorMapping.exe";
                        mapping.Start();
                        mapping.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Failed to run MonitorMapping: '" + ex.Message + "'");
                    }

                    try
                    {
                        Process calibration = new Process();
                        calibration.StartInfo.FileName = "C:/Program Files/eGalaxTouch/xAuto4PtsCal.exe";
                        calibration.Start();
                        calibration.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Failed to run xAuto4PtsCal: '" + ex.Message + "'");
                    }
                }

                // Starts a new instance of the application and then kills this process so only the
                // new instance remains; if either call throws, the error is logged and the current
                // process keeps running.
                try
                {
                    System.Windows.Forms.Application.Restart();
                    Process.GetCurrentProcess().Kill();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Failed to run Application Restart: '" + ex.Message + "'");
                }
            }
        }

        /// <summary>
        /// Replaces the model label with the full version type text, first moving the call to the
        /// UI thread if needed.
        /// </summary>
        private void _settingsThread_fullversiontypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_fullversiontypeRecieved), new object[] { sender, eventArgs });
                return;
            }
            lblModel.Content = eventArgs.Text;
        }

        /// <summary>
        /// Maps the reported integer onto the modeler status enum and rebuilds the status light
        /// icons when it differs from the current status.
        /// </summary>
        private void DLGMainStatus_UpdateStatus(object sender, IntEventArgs eventArgs)
        {
            JalnoRiaEnums.MODELER_STATUS status = (JalnoRiaEnums.MODELER_STATUS)eventArgs.Value;
            if (_currentStatus != status)
            {
                _currentStatus = status;
                // The flasher is stopped while the icon set is cleared and refilled, and
                // restarting it begins the new set on a fresh 500 ms interval.
                _statusFlasher.Stop();
                _statusIcons.Clear();

                // Statuses with two entries (error, comm error, paused, build) blink between an on
                // and an off icon; statuses with one entry show a steady light. Unknown and
                // unlisted values fall to a steady red-off icon.
                switch (_currentStatus)
                {
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_ONLINE:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_ERROR:
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_COMM_ERROR:
                        _statusIcons.Add("pack://application:,,,/Icons/status_red_light_on.png", true);
                        _statusIcons.Add("pack://application:,,,/Icons/status_red_light_off.png", false);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_ABORTED:
                        _statusIcons.Add("pack://application:,,,/Icons/status_red_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_STANDBY:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_off.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_PAUSED:
                        _statusIcons.Add("pack://application:,,,/Icons/status_yellow_light_on.png", true);
                        _statusIcons.Add("pack://application:,,,/Icons/status_yellow_light_off.png", false);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_PRE_BUILD:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_REMOVE_PART:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_BUILD:
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_on.png", true);
                        _statusIcons.Add("pack://application:,,,/Icons/status_green_light_off.png", false);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_LOCKED:
                        _statusIcons.Add("pack://application:,,,/Icons/status_blue_light_on.png", true);
                        break;
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_UNKNOWN_STATE:
                    default:
                        _statusIcons.Add("pack://application:,,,/Icons/status_red_light_off.png", true);
                        break;
                }

                _statusFlasher.Start();
            }

            // Checked on every report, even when the status is unchanged: a machine type
            // containing "3000" disables the Materials button, and any other type enables it.
            if (m_DLGSystemStatus.MachineType.Contains("3000"))
            {
                btnMaterials.IsEnabled = false;
                return;
            }
            btnMaterials.IsEnabled = true;
        }

        /// <summary>
        /// The Show handlers below all open their target dialog with this window as owner; a few
        /// pass data from the event arguments along.
        /// </summary>
        private void ShowDLGSystemStatus(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGSystemStatus._Show(this);
        }

        private void ShowDLGMiscSysStat(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMiscSysStat._Show(this);
        }

        private void ShowDLGMainStatus(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMainStatus._Show(this);
        }

        private void ShowDLGSystemUsage(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGSystemUsage._Show(this);
        }

        private void m_DLGMainMaintenance_ShowDLGSystemShutdown(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGSystemShutdown._Show(this);
        }

        private void m_DLGMainMaintenance_ShowDLGMaterialChange(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMaterialChange._Show(this);
        }

        private void m_DLGMainMaintenance_ShowDLGUpgrades(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGUpgrades._Show(this);
        }

        private void m_DLGMainMaintenance_ShowDLGToolsMaintenance(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGToolsMaintenance._Show(this);
        }

        private void ShowDLGMainSettings(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMainSettings._Show(this);
        }

        private void ShowDLGMainMaintenance(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMainMaintenance._Show(this);
        }

        private void Show_DLGDiagnosticBuild(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGDiagnosticBuild._Show(this);
        }

        private void m_DLGMainSettings_ShowDLGPrinterSelectEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGPrinterSelect._Show(this);
        }

        private void Show_DLGNetwork(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGNetwork._Show(this);
        }

        private void Show_DLGMachine(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMachine._Show(this);
        }

        private void Show_DLGUserInterface(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGUserInterface._Show(this);
        }

        private void Show_DLGAlerts(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGAlerts._Show(this);
        }

        private void m_DLGAlerts_ShowDLGAlertsMachineEmailEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGAlertsMachineEmail._Show(this);
        }

        private void m_DLGAlerts_ShowDLGAlertsUserEmailEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGAlertsUserEmail._Show(this);
        }

        private void m_DLGAlerts_ShowDLGAlertsAudioEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGAlertsAudio._Show(this);
        }

        /// <summary>
        /// Shared by the alerts and user e-mail dialogs; the integer from the event is passed to
        /// the user info dialog.
        /// </summary>
        private void m_DLGAlertsUserEmail_ShowDLGAlertsUserInfoEvent(object sender, IntEventArgs Event_Args)
        {
            m_DLGAlertsUserInfo._Show(this, Event_Args.Value);
        }

        private void Show_DLGMainPrint(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMainPrint._Show(this);
        }

        private void m_DLGMainPrint_ShowDLGEditQueueEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGPrintQueueEdit._Show(this);
        }

        /// <summary>
        /// Passes the name and job record carried by the event to the job info dialog.
        /// </summary>
        private void Show_DLGJobInfo(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGJobInfo._Show(this, Event_Args._Name, Event_Args.Job_Record);
        }

        /// <summary>
        /// Handles requests from print, job info and build history alike, passing the event's text
        /// to the build history dialog.
        /// </summary>
        private void m_DLGMainPrint_ShowDLGBuildHistoryEvent(object sender, StringEventArgs Event_Args)
        {
            m_DLGBuildHistory._Show(this, Event_Args.Text);
        }

        private void m_DLGMainPrint_ShowDLGBuildPreviewEvent(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGBuildPreview._Show(this);
        }

        /// <summary>
        /// Called only from btnMaterials_Click for machine types that are not 5000, 5100 or 5500.
        /// </summary>
        private void Show_DLGMaterial(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMaterial._Show(this);
        }

        private void Show_DLGMaterial5K(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMaterial5K._Show(this);
        }

        /// <summary>
        /// Passes the event's material info to the cartridge info dialog.
        /// </summary>
        private void Show_DLGMaterialCartridgeInfo(object sender, ShowDLGEventArgs Event_Args)
        {
            m_DLGMaterialCartridgeInfo._Show(this, Event_Args._matInfo);
        }

        /// <summary>
        /// Formats the current local time with the format string held in preferences.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            lblDateTime.Content = now.ToString(_preferences.DateTimeFormatChar);
        }

        /// <summary>
        /// Each tick shows the icon whose flag is true, then inverts every flag. With a pair the
        /// first tick shows "on", then on becomes false and off becomes true, so the next tick
        /// shows "off". A single icon is shown on one tick and skipped on the next, so it stays
        /// visible without blinking.
        /// </summary>
        private void statusIcon_Flasher(object sender, EventArgs e)
        {
            try
            {
                foreach (KeyValuePair<string, bool> icon in _statusIcons)
                {
                    // In a pair exactly one flag is true at a time, so the dictionary's
                    // enumeration order does not affect which icon is shown.
                    if (icon.Value)
                    {
                        StatusIcon.Source = new BitmapImage(new Uri(icon.Key));
                    }
                }

                // Keys are copied to a list first because assigning through the indexer while
                // enumerating the dictionary itself would invalidate the enumerator.
                foreach (string key in _statusIcons.Keys.ToList())
                {
                    // The flags are inverted only while _flashCount is 0 or 1.
                    if (_flashCount == 0 || _flashCount == 1)
                    {
                        _statusIcons[key] = !_statusIcons[key];
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets the borderless window be dragged by pressing the left button anywhere that routes
        /// this handler.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// The close control only closes the window when Common exists and isLocal is false;
        /// otherwise the click does nothing.
        /// </summary>
        private void WindowClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_common != null && !_common.isLocal)
            {
                Close();
            }
        }

        /// <summary>
        /// The five navigation handlers share one pattern: highlight the button, hide every dialog,
        /// then show that section's top-level dialog.
        /// </summary>
        private void btnStatus_Click(object sender, RoutedEventArgs e)
        {
            HighlightSelectedButton(btnStatus);
            HideAllDLGs();
            ShowDLGMainStatus(this, null);
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            HighlightSelectedButton(btnSettings);
            HideAllDLGs();
            ShowDLGMainSettings(this, null);
        }

        private void btnPrints_Click(object sender, RoutedEventArgs e)
        {
            HighlightSelectedButton(btnPrints);
            HideAllDLGs();
            Show_DLGMainPrint(this, null);
        }

        /// <summary>
        /// Machine types containing 5000, 5100 or 5500 use the 5K material dialog; every other type
        /// uses the standard one.
        /// </summary>
        private void btnMaterials_Click(object sender, RoutedEventArgs e)
        {
            HighlightSelectedButton(btnMaterials);
            HideAllDLGs();

            string machineType = m_DLGSystemStatus.MachineType;
            if (machineType.Contains("5000") || machineType.Contains("5100") || machineType.Contains("5500"))
            {
                Show_DLGMaterial5K(this, null);
                return;
            }
            Show_DLGMaterial(this, null);
        }

        private void btnMaint_Click(object sender, RoutedEventArgs e)
        {
            HighlightSelectedButton(btnMaintenance);
            HideAllDLGs();
            ShowDLGMainMaintenance(this, null);
        }

        /// <summary>
        /// Builds the pack URI of a navigation icon, for example name "tools" with selected true
        /// gives ".../Icons/tools_ON.png".
        /// </summary>
        private static ImageSource ButtonIcon(string name, bool selected)
        {
            return new BitmapImage(new Uri("pack://application:,,,/Icons/" + name + (selected ? "_ON.png" : "_OFF.png")));
        }

        /// <summary>
        /// Resets all five navigation icons, so only the selected button shows its ON image;
        /// passing any other button leaves all five OFF.
        /// </summary>
        private void HighlightSelectedButton(Button Selected)
        {
            StatusButtonIcon.Source = ButtonIcon("status", Selected == btnStatus);
            SettingsButtonIcon.Source = ButtonIcon("settings", Selected == btnSettings);
            PrintsButtonIcon.Source = ButtonIcon("print", Selected == btnPrints);
            MaterialsButtonIcon.Source = ButtonIcon("materials", Selected == btnMaterials);
            MaintenanceButtonIcon.Source = ButtonIcon("tools", Selected == btnMaintenance);
        }

        /// <summary>
        /// Closes every dialog (the standard material dialog through its own _Close) and the
        /// keyboard if present, then stops the display thread and the main, job and settings
        /// singletons before ending the Windows Forms message loop.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            foreach (Window dialog in AllDialogs())
            {
                if (dialog == m_DLGMaterial)
                {
                    m_DLGMaterial._Close();
                }
                else
                {
                    dialog.Close();
                }
            }

            if (m_DLGKeyboard != null)
            {
                m_DLGKeyboard.Close();
            }

            _display.Stop();
            MainThread.Instance.Stop();
            JobThread.Instance.Stop();
            SettingsThread.Instance.Stop();
            System.Windows.Forms.Application.Exit();
        }

        private void HideAllDLGs()
        {
            // The job info, material and queue editor dialogs are hidden through their own _Hide; every other
            // dialog uses Window.Hide.
            foreach (Window dialog in AllDialogs())
            {
                if (dialog == m_DLGJobInfo)
                {
                    m_DLGJobInfo._Hide();
                }
                else if (dialog == m_DLGMaterial)
                {
                    m_DLGMaterial._Hide();
                }
                else if (dialog == m_DLGPrintQueueEdit)
                {
                    m_DLGPrintQueueEdit._Hide();
                }
                else
                {
                    dialog.Hide();
                }
            }
        }

        /// <summary>
        /// Keeps every dialog aligned with the window's left edge and just below the header row.
        /// For example, a window at Top 100 with a 120-pixel first grid row places the dialogs at
        /// Top 220.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            foreach (Window dialog in AllDialogs())
            {
                dialog.Left = Left;
                dialog.Top = Top + MainGrid.RowDefinitions[0].ActualHeight;
            }
            UpdateLabelPanelWidth();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLabelPanelWidth();
        }

        /// <summary>
        /// Gives the label panel the width left over after the status and icon panels and a
        /// 20-pixel margin; for example, Width 600 with panels of 150 and 100 leaves 330.
        /// </summary>
        private void UpdateLabelPanelWidth()
        {
            LabelPanelTop.Width = Width - StatusPanelTop.ActualWidth - 20 - IconPanelTop.ActualWidth;
        }

        /// <summary>
        /// Only the flick message is inspected: when the parser returns a flick the message is
        /// marked handled so WPF does no further processing of it, and every other message passes
        /// through untouched. The return value is always zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_TABLET_FLICK)
            {
                FlickLib.Flick flick = FlickLib.Flicks.ProcessMessage(lParam, wParam);
                if (flick != null)
                {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }
    }
}
