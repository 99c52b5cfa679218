/*
 * Runs a diagnostics menu window that starts printer test jobs (test print, demo, drop mass,
 * verification, nose wipe, tag test) and lets the user change the build mode. Each test handler
 * checks that the printer status is offline. It then asks for any choices through combo-box
 * dialogs, sends those choices to the settings thread, triggers the job through the button
 * handler, hides itself and raises the status event. Two settings-thread callbacks keep state
 * current between clicks: one rebuilds the build-style menu from a text list, the other sets a
 * machine flag. That flag removes the material-location prompt.
 */
using System.Linq;

namespace SharkGUI {
    
    
    public partial class DLGDiagnosticBuild : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private MACHINEMODE m_MachineMode = MACHINEMODE.UHD;
        private string _MachineMode = "HD";
        /// <summary>
        /// Maps each build style to the label shown in the chooser. It starts as HD and UHD and is
        /// replaced whenever the settings thread reports a build-style list. selectBuildStyle turns
        /// a chosen index back into a key through this map.
        /// </summary>
        private System.Collections.Generic.Dictionary<JalnoRia.JalnoRiaEnums.BUILD_STYLE, string> _AvailableModes = new System.Collections.Generic.Dictionary<JalnoRia.JalnoRiaEnums.BUILD_STYLE, string>();
        
        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent;

        public event ShowDLGEventHandler ShowDLGMainStatusEvent;

        /// <summary>
        /// The position of each entry is the index the chooser returns, so 0 means Part and 1 means
        /// Support; the handlers branch on those numbers.
        /// </summary>
        private string[] _MaterialTypes = new string [2] {"Part", "Support"};
        /// <summary>
        /// Index 0 is Upper and 1 is Lower; callers add one to get material select 1 or 2.
        /// </summary>
        private string[] _MaterialLocation = new string[2] {"Upper", "Lower"};
        private JalnoRia.JalnoRiaEnums.BUILD_STYLE _CurrentBuildStyle;
        /// <summary>
        /// Set only by the machine-type callback; when true, selectMaterialLocation answers Upper
        /// without showing a dialog.
        /// </summary>
        private bool is3500 = false;

        private ButtonHandler _buttonPush = new ButtonHandler();

        private Common _common = Common.Instance;
        private SettingsThread _settingsThread;
        public DLGDiagnosticBuild()
        {
            InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            // These events may be raised off the UI thread, so both handlers re-dispatch
            // themselves before touching window state.
            _settingsThread.buildstyleRecieved += _settingsThread_buildstyleRecieved;
            _settingsThread.machinetypeRecieved += _settingsThread_machinetypeRecieved;
            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HD, "HD");
            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD, "UHD");
        }

        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // The title's middle column takes the width left after the two outer columns and a
            // 10-unit allowance, e.g. 800 wide with columns of 100 and 150 gives 540.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new System.Windows.GridLength((Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10 )));
            Show();
        }

        void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Queues the same call on the UI thread with the original arguments and returns,
                // so the body below runs only on the dispatcher thread.
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), new object[] { sender, eventArgs });
                return;
            }
            string Machine = eventArgs.Text;
            // The match is by substring: a name must contain "BriviVia" and one of the listed model
            // numbers, otherwise the flag is cleared.
            if (Machine.Contains("BriviVia"))
            {
                if (Machine.Contains("3510") || Machine.Contains("3500") || Machine.Contains("3000") || Machine.Contains("CPX"))
                {
                    is3500 = true;
                    return;
                }
            }
            is3500 = false;

        }
        private void selectBuildStyle()
        {
            DLGComboBox BuildStyle = new DLGComboBox();
            var choices = new System.Collections.Generic.List<string>();
            int choice;
            // With no build style on offer there is nothing to choose or send, and the printer keeps
            // its current mode.
            if (_AvailableModes.Count == 0)
                return;
            if (_AvailableModes.Count > 1)
            {
                foreach (var cb in _AvailableModes)
                {
                    choices.Add(cb.Value);
                }
                // The labels were added in the dictionary's enumeration order, so the returned
                // index selects the matching key from Keys below, e.g. choices ["HD","UHD"] and
                // answer 1 give BUILD_UHD.
                choice = BuildStyle._ShowDialog((MainWindow)Owner, choices);
                _CurrentBuildStyle = _AvailableModes.Keys.ElementAt(choice);
            }
            else
            {
                // A single mode is used without showing a dialog.
                _CurrentBuildStyle = _AvailableModes.Keys.ElementAt(0);
            }
            // The chosen style is sent on every call, even when it matches the current one.
            _settingsThread.setBuildMode(_CurrentBuildStyle);


        }
        private int selectMaterialType()
        {
            DLGComboBox MaterialType = new DLGComboBox();
            var choices = new System.Collections.Generic.List<string>();

            foreach (var cb in _MaterialTypes)
            {
                choices.Add(cb);
            }

            return MaterialType._ShowDialog((MainWindow)Owner, choices);
        }
        private int selectMaterialLocation()
        {
            // Returns Upper as if it had been picked, and no dialog is shown.
            if (is3500)
                return 0;
            DLGComboBox MaterialLocation = new DLGComboBox();
            var choices = new System.Collections.Generic.List<string>();

            foreach (var cb in _MaterialLocation)
            {
                choices.Add(cb);
            }

            return MaterialLocation._ShowDialog((MainWindow)Owner, choices);
        }
        public string MachineMode
        {
            get
            {
                return _MachineMode;
            }
            set
            {
                _MachineMode = value;
            }
        }  

        private void lbxItmMaint_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            // Hiding first leaves the maintenance window as the visible dialog.
            ShowDLGMainMaintenanceEvent(this, null);
        }

        

        private void lbxItmTestPrint_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each test entry point begins with this same status check, and the job starts only
            // when the printer reports offline.
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            // The build mode is sent before the start command, so the job runs in the mode just
            // chosen.
            selectBuildStyle();
            _buttonPush.pushStartTestPrint();
            Hide();
            // The window is hidden and the status view is raised through the event, so progress
            // shows there.
            ShowDLGMainStatusEvent(this, null);
        }

        private void lbxItmDemo_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            selectBuildStyle();
            _buttonPush.pushStartDemoPrint();
            Hide();
            ShowDLGMainStatusEvent(this, null);
        }

        private void lbxItmMode_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Changes only the build mode; no job is started and the window stays open.
            selectBuildStyle();
        }

        

        private void lbxItmDropMass_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            selectBuildStyle();
            int location = selectMaterialLocation();
            // Upper maps to material select 1 and the first drop-mass command; Lower maps to 2 and
            // the second command.
            if(location ==0)
            {
                _settingsThread.setMaterialSelect(1);
                _buttonPush.pushStartDropMass();
            }
            else if(location ==1)
            {
                _settingsThread.setMaterialSelect(2);
                _buttonPush.pushStartDropMass2();
            }
            // Any other index starts no job, but the window still hides and the status view opens.
            Hide();
            ShowDLGMainStatusEvent(this, null);
        }

        private void lbxItmVerification_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            // Verification skips the build-mode and location prompts; only Part versus Support
            // chooses the command.
            if (selectMaterialType() == 0)
            {
                _buttonPush.pushStartPartVerification();
            }
            else
            {
                _buttonPush.pushStartSupportVerification();
            }
            
            Hide();
            ShowDLGMainStatusEvent(this, null);
        }

        private void lbxItmNoseWipe_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            // No prompt is shown; the wipe starts at once.
            _buttonPush.pushStartNoseWipe();
            Hide();
            ShowDLGMainStatusEvent(this, null);			 
        }

        void _settingsThread_buildstyleRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_buildstyleRecieved), new object[] { sender, eventArgs });
                return;
            }
            try
            {
                // Expects one build style per line, with the mode name before the first '-', e.g.
                // "UHD\t- ..." yields "UHD".
                string[] buildstyles = eventArgs.Text.Split('\n');
                // The default modes are cleared before parsing, so the menu holds only what this
                // message lists.
                _AvailableModes.Clear();
                foreach (string Mode in buildstyles)
                {
                    // A line with no '-' makes IndexOf return -1 and Substring throw. The catch at
                    // the end then stops parsing, and modes from earlier lines stay in the map.
                    string amode = Mode.Substring(0, Mode.IndexOf('-'));
                    amode = amode.TrimEnd('\t').Trim();
                    if (amode.Equals("HDS"))
                    {
                        _AvailableModes[JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDS] = "HDS";
                    }
                    else if (amode.Equals("UHD"))
                    {
                        // UHD takes precedence over UHDS: an earlier UHDS entry is dropped, and a
                        // later UHDS is not added while UHD is present. An earlier XHD keeps its
                        // combined "UHD/XHD" entry.
                        if (_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHDS))
                        {
                            _AvailableModes.Remove(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHDS);
                        }
                        if (!_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD))
                            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD, "UHD");
                    }
                    else if (amode.Equals("XHD"))
                    {
                        if (_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD))
                        {
                            _AvailableModes.Remove(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD);
                        }
                        // XHD shares the BUILD_UHD key, so any plain UHD entry is replaced by the
                        // combined "UHD/XHD" label.
                        _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD, "UHD/XHD");

                    }
                    else if (amode.Equals("UHDS"))
                    {
                        // UHDS is listed only while no UHD entry (plain or combined) exists.
                        if (!_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHD))
                        {
                            _AvailableModes[JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHDS] = "UHDS";
                        }
                    }
                    else if (amode.Equals("HD"))
                    {
                        _AvailableModes[JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HD] = "HD";
                    }
                    else if (amode.Equals("HDS"))
                    {
                        _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDS, "HDS");
                    }
                    else if (amode.Equals("UHDS"))
                    {
                        _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_UHDS, "UHDS");
                    }
                    else if (amode.Equals("HDX"))
                    {
                        // HDX and HDP merge under the BUILD_HDX key whichever arrives second, e.g.
                        // "HDP" then "HDX" removes HDP and adds "HDX/HDP"; HDX alone is added
                        // once.
                        if (_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDP))
                        {
                            _AvailableModes.Remove(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDP);
                            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX, "HDX/HDP");
                        }
                        else if (!_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX))
                        {
                            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX, "HDX");
                        }
                    }
                    else if (amode.Equals("HDP"))
                    {
                        // If HDX is already present, its entry is re-added as "HDX/HDP"; otherwise
                        // HDP gets its own key.
                        if (_AvailableModes.ContainsKey(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX))
                        {
                            _AvailableModes.Remove(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX);
                            _AvailableModes.Add(JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDX, "HDX/HDP");
                        }
                        else
                        {
                            _AvailableModes[JalnoRia.JalnoRiaEnums.BUILD_STYLE.BUILD_HDP] = "HDP";
                        }

                    }
                }

            }
            catch { }
        }

        private void lbxItmTagTest_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_common.Status != JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE)
            {
                DLGMessageBox Msg = new DLGMessageBox();
                Msg._ShowDialog((MainWindow)Owner, "Printer must be Offline to preform a test!");
                return;
            }
            if (selectMaterialType() == 0)
            {
                // Location index 0 or 1 becomes material select 1 or 2, and that value is sent
                // before the part tag test starts. Support skips the location prompt.
                _settingsThread.setMaterialSelect(selectMaterialLocation()+1);
                _buttonPush.pushStartPartTagTest();

            }
            else
            {
                _buttonPush.pushStartSupportTagTest();
            }
            
            Hide();
            ShowDLGMainStatusEvent(this, null);
        }
    }
}
