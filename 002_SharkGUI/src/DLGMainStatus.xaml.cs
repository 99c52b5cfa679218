/*
 * Shows the live state of the printer and its current job, and turns the operator's button presses
 * and alert answers into machine commands. The constructor subscribes handlers to events from the
 * shared MainThread and JobThread instances and then starts those threads. Each handler first
 * moves itself onto the window's dispatcher and then sets a property whose setter raises
 * PropertyChanged for the XAML bindings. The Status setter also copies the state into Common and
 * lays out the buttons through UpdateButtons, which also reads the two maintenance flags and the
 * material-change flag. Alert texts open modal DLGMessageBox dialogs, and the answers go back to
 * the machine through ButtonHandler.
 */
namespace SharkGUI {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using JalnoRia;
    using MODELER_STATUS = global::JalnoRia.JalnoRiaEnums.MODELER_STATUS;
    
    
    public partial class DLGMainStatus : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Sends every machine command from this window except the chamber light, which goes
        /// through _mainThread.pushLight.
        /// </summary>
        private ButtonHandler _buttonPush = new ButtonHandler();
        private MainThread _mainThread;
        private JobThread _jobThread;
        private SettingsThread _settingsThread;
        /// <summary>
        /// The alert dialog that is open right now, or null. The alert handlers test it so they
        /// don't open a second dialog, and so that a different alert can close the open one.
        /// </summary>
        private DLGMessageBox _CurrentMsgBx;
        private Common _common;
        private Preferences _preferences;
        private string m_BuildName = "";
        private string m_ClientHostName = "";
        private string m_BuildMode = "UHD";
        /// <summary>
        /// Starts as the text the PercentCompleteText setter would build for 0 with the default
        /// _ProgressMsg.
        /// </summary>
        private string m_ProgressPercentageText = "0" + "% Complete";
        private string m_Message = "Machine Idle";
        private double m_ProgressPercentage;
        private string m_BuildTimeStart;
        private string m_BuildTimeEnd;
        private string m_BuildTimeEstimate;
        private string m_BuildTimeElasped;
        private string m_BuildTimeRemaining;
        /// <summary>
        /// Starting in UNKNOWN_STATE lets the status handler spot the first real status from the
        /// machine.
        /// </summary>
        private JalnoRia.JalnoRiaEnums.MODELER_STATUS m_Status = JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_UNKNOWN_STATE;
        private string _PartTime;
        private string _SupportTime;
        /// <summary>
        /// Suffix used by the PercentCompleteText setter. Changing it shows only after the next
        /// percentage update.
        /// </summary>
        private string _ProgressMsg = "Complete";
        /// <summary>
        /// isMaint and isHMSMaint are set from the maintenance events. While either one is true,
        /// UpdateButtons shows only the stop button, and that button sends pushPHMaintDone.
        /// </summary>
        private bool isMaint;
        private bool isHMSMaint;
        /// <summary>
        /// The last general alert text already handled. It stops a repeated report of the same text
        /// from opening the same dialog again.
        /// </summary>
        private string _AlertMessage = "";
        /// <summary>
        /// The material-alert version of _AlertMessage. It is kept after its dialog closes, so the
        /// same text won't reopen the dialog until some other text has come in between.
        /// </summary>
        private string _AlertMessageMaterial = "";
        /// <summary>
        /// Set by the change-complete event and read only in the REMOVE_PART case of UpdateButtons.
        /// Changing it doesn't redraw the buttons, so the new value shows at the next status or
        /// maintenance update.
        /// </summary>
        private bool _MaterialChange;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raised after the window hides itself, so that another dialog can take over the area.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGSystemStatusEvent;
        
        public event ShowDLGEventHandler ShowDLGJobInfoEvent;
        
        /// <summary>
        /// Passes on each modeler status after this window has applied it, using the same event
        /// args.
        /// </summary>
        public event IntegerRecievedDelegate statusRecieved;
        
        public DLGMainStatus() {
            this.InitializeComponent();
            // Fields start null, so this block runs for each new window and adds its handlers to
            // the shared MainThread instance.
            if (_mainThread == null)
            {
                _mainThread = MainThread.Instance;
                _mainThread.MessageRecieved += new MessageRecievedDelegate(_mainThread_MessageRecieved);
                _mainThread.StatusRecieved += new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved);
                _mainThread.AlertMsgRecieved += new MessageRecievedDelegate(_mainThread_AlertMsgRecieved);
                _mainThread.AlertMaterialMsgRecieved += new MessageRecievedDelegate(_mainThread_MaterialAlertMsgRecieved);
                _mainThread.lightstatusRecieved += new IntegerRecievedDelegate(_mainThread_lightstatusRecieved);
                _mainThread.BuildProgressRecieved += new IntegerRecievedDelegate(_mainThread_BuildProgressRecieved);
                _mainThread.ProgressMsgRecieved += new MessageRecievedDelegate(_mainThread_ProgressMsgRecieved);
                _mainThread.BuildTimeElapsedRecieved += new IntegerRecievedDelegate(_mainThread_BuildTimeElapsedRecieved);
                _mainThread.BuildTimeRemainingRecieved += new IntegerRecievedDelegate(_mainThread_BuildTimeRemainingRecieved);
                _mainThread.ChangeCompleteRecieved += new IntegerRecievedDelegate(_mainThread_ChangeCompleteRecieved);
                _mainThread.PHMaintRecieved += new IntegerRecievedDelegate(_mainThread_PHMaintRecieved);
                _mainThread.HMSMaintRecieved += new IntegerRecievedDelegate(_mainThread_HMSMaintRecieved);
                // The handlers are attached before Start, so events raised once the thread runs
                // already reach them.
                _mainThread.Start();
            }

            if (_jobThread == null)
            {
                _jobThread = JobThread.Instance;
                _jobThread.BuildNameRecieved += new MessageRecievedDelegate(_jobThread_BuildNameRecieved);
                _jobThread.BuildTimeEstimateRecieved += new IntegerRecievedDelegate(_jobThread_BuildTimeEstimateRecieved);
                _jobThread.BuildModeRecieved += new MessageRecievedDelegate(_jobThread_BuildModeRecieved);
                _jobThread.BuildSubmitterRecieved += new MessageRecievedDelegate(_jobThread_BuildSubmitterRecieved);
                // The job thread is started here. It is resumed, together with the settings
                // thread, when the first real modeler status arrives.
                _jobThread.Start();
            }
 
            if (_settingsThread == null)
            {
                // The settings thread is only fetched here. The status handler resumes it.
                _settingsThread = SettingsThread.Instance;
            }

            // These must be set before the Status assignment below, because the Status setter
            // writes _common.Status. The time handlers read _preferences for the date format.
            _common = Common.Instance;
            _preferences = Preferences.Instance;
            // This goes through the setter so the buttons and Common start in the unknown-state layout.
            Status = MODELER_STATUS.MODELER_UNKNOWN_STATE;
            UpdateButtons();
        }
        
        /// <summary>
        /// Places the window over the second grid row of the main window. Left and width match the
        /// owner. Top is the owner's top plus the height of row 0, so with Win.Top 100 and row 0 at
        /// 80 px the window starts at 180 and is as tall as row 1.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;

            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            
            // The print-view button stays off after each show until a nonzero build-time estimate
            // arrives and turns it on.
            this.btnViewPrint.IsEnabled = false;
            this.Show();  
            // Lays out the buttons again for the current status now that the window is visible.
            UpdateButtons();
        }

        /// <summary>
        /// Works out every time field from an estimate, a start and the current time. With an
        /// estimate of 2 h, a start at 10:00 and now at 10:30: end 12:00, elapsed "00 Hrs, 30
        /// Mins", remaining "01 Hrs, 30 Mins" (the setter then wraps it as "About … Remaining"),
        /// and 1800/7200*100 = 25 percent.
        /// </summary>
        private void updateBuildTime(TimeSpan buildTimeEst, DateTime startTime, DateTime currTime)
        {
            BuildTimeEstimate = convertTimespanToString(buildTimeEst);
            BuildTimeStart = startTime.ToString(_preferences.DateTimeFormatChar);
            BuildTimeEnd = startTime.Add(buildTimeEst).ToString(_preferences.DateTimeFormatChar);
            TimeSpan buildTimeElasped = currTime - startTime;
            BuildTimeElasped = convertTimespanToString(buildTimeElasped);
            BuildTimeRemaining = convertTimespanToString(buildTimeEst - buildTimeElasped);
            PercentComplete = (buildTimeElasped.TotalSeconds / buildTimeEst.TotalSeconds) * 100;
        }

        /// <summary>
        /// Adds whole days into the hour count and drops the seconds: 1 day 2 h 5 min 40 s gives
        /// "26 Hrs, 05 Mins". Negative parts keep their minus sign, so -30 minutes gives "00 Hrs,
        /// -30 Mins".
        /// </summary>
        public string convertTimespanToString(TimeSpan ts)
        {
            return String.Format("{0:D2} Hrs, {1:D2} Mins", ts.Hours + ts.Days * 24, ts.Minutes);
        }
        // Delegate function for Text Recieved Event 
        void _mainThread_MessageRecieved(object sender, StringEventArgs eventArgs)
        {
            // Events come from the worker thread. If this isn't the UI thread, the same handler is
            // queued on the dispatcher with the same arguments and the call returns. The queued
            // call then passes this check and sets the bound property. Every handler below uses
            // this pattern.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_mainThread_MessageRecieved), new object[]{sender,eventArgs});
                return;
            }
            this.Message = eventArgs.Text;
        }

        void _mainThread_MaterialAlertMsgRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_mainThread_MaterialAlertMsgRecieved), new object[] { sender, eventArgs });
                return;
            }
            string txt = eventArgs.Text;
            // A dialog opens only when no other dialog is open, the text is new and it asks for a
            // material change. Only an OK button is offered, and nothing is sent to the machine.
            if (_CurrentMsgBx == null && txt != _AlertMessageMaterial && txt.Contains("Material change required"))
            {
                _AlertMessageMaterial = txt;
                _CurrentMsgBx = new DLGMessageBox(MessageBoxButton.OK);
                _CurrentMsgBx._ShowDialog((MainWindow)this.Owner, txt);
                // _CurrentMsgBx stays set while _ShowDialog runs, so an alert handled during that
                // time sees a dialog as open.
                _CurrentMsgBx = null;
            }
            else if (txt != _AlertMessageMaterial && _CurrentMsgBx != null)
            {
                _AlertMessageMaterial = "";
            }
            else 
            {
                // Repeated text, or any other text with no dialog open, is only remembered.
                _AlertMessageMaterial = txt;
            }
        }

        /// <summary>
        /// Sorts alert text into three kinds by case-sensitive substring: yes/no prompts,
        /// acknowledge-only notices, and OK/Cancel prompts. The tests run in that order, so text
        /// holding both "YES" and "ALERT!" is treated as a yes/no prompt.
        /// </summary>
        void _mainThread_AlertMsgRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_mainThread_AlertMsgRecieved), new object[] { sender, eventArgs });
                return;
            }
            string txt = eventArgs.Text;
            if (_CurrentMsgBx == null && txt != _AlertMessage && (txt.Contains("Y/N") || txt.Contains("Press Yes") || txt.Contains("YES"))) // Alert Msg With Yes/No
            {
                _AlertMessage = txt;
                _CurrentMsgBx = new DLGMessageBox();
                MessageBoxResult msgResult = _CurrentMsgBx._ShowDialog((MainWindow)this.Owner, txt);
                _CurrentMsgBx = null;
                if (msgResult == MessageBoxResult.Yes)
                {
                    _buttonPush.pushYes();
                }
                else if (msgResult == MessageBoxResult.No)
                {
                    // For the waste prompt, No sends abort instead of no.
                    if (txt.Contains("WHEN WASTE IS EMPTY"))
                    {
                        _buttonPush.pushAbort();
                    }
                    else
                    {
                        _buttonPush.pushNo();
                    }
                }
                // The remembered text is cleared once the dialog has been answered, so the same
                // prompt opens a new dialog if the machine reports it again.
                _AlertMessage = "";
            }
            else if (_CurrentMsgBx == null && txt != _AlertMessage && (txt.Contains("REMOVE PRINT") || txt.Contains("ALERT!"))) // Alert Msg with just Acknowledge
            {
                _AlertMessage = txt;
                _CurrentMsgBx = new DLGMessageBox(MessageBoxButton.OK);
                _CurrentMsgBx._ShowDialog((MainWindow)this.Owner, txt);
                _CurrentMsgBx = null;
                // An acknowledge notice always answers yes once its dialog closes.
                _buttonPush.pushYes();
                _AlertMessage = "";
            }
            else if (_CurrentMsgBx == null && txt != _AlertMessage && (txt.Contains("INSTALL PLATFORM") || txt.Contains("PLEASE EMPTY WASTE") || txt.Contains("CLOSE CHAMBER DOOR")))
            {
                _AlertMessage = txt;
                _CurrentMsgBx = new DLGMessageBox(MessageBoxButton.OKCancel);
                MessageBoxResult msgResult = _CurrentMsgBx._ShowDialog((MainWindow)this.Owner, txt);
                _CurrentMsgBx = null;
                // OK sends nothing. Only Cancel sends abort.
                if (msgResult == MessageBoxResult.Cancel)
                {
                    _buttonPush.pushAbort();
                }
                
                _AlertMessage = "";
            }
            else if(txt != _AlertMessage && _CurrentMsgBx != null)
            {
                _CurrentMsgBx.Close();
                _CurrentMsgBx = null;
                _AlertMessage = "";
            }
            else 
            {
                // Repeated text, or text that matches no kind while no dialog is open, is only
                // remembered.
                _AlertMessage = txt;
            }
        }

        
        void _mainThread_modelerStatusRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved), new object[] { sender, eventArgs });
                return;
            }
            // The first real status after UNKNOWN_STATE resumes the settings and job threads, so job
            // data is only fetched once the machine has answered. Later changes between valid
            // states don't resume them again.
            if (this.Status == MODELER_STATUS.MODELER_UNKNOWN_STATE && this.Status != (MODELER_STATUS)eventArgs.Value)
            {
                _settingsThread.Resume();
                _jobThread.Resume();
            }
            // The value is cast straight to the enum. The setter then updates Common, the buttons
            // and the bindings before the event is passed on below.
            this.Status = (MODELER_STATUS)eventArgs.Value;
        	this.statusRecieved(this, eventArgs);
           
        }

        void _mainThread_PHMaintRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_PHMaintRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Any positive value turns maintenance mode on. Zero or a negative value turns it off,
            // and the buttons are laid out again at once.
            isMaint = eventArgs.Value > 0;
            UpdateButtons();
        }

        void _mainThread_HMSMaintRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_HMSMaintRecieved), new object[] { sender, eventArgs });
                return;
            }
            isHMSMaint = eventArgs.Value > 0;
            UpdateButtons();
        }

        void _mainThread_ChangeCompleteRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_ChangeCompleteRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Only the value 1 counts as a material change. Every other value clears it.
            if (eventArgs.Value == 1)
            {
                _MaterialChange = true;
            }
            else
            {
                _MaterialChange = false;
            }
        }

        void _mainThread_lightstatusRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_lightstatusRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Setting IsChecked from code doesn't raise the button's Click event, so this machine
            // report is not sent back through pushLight. Value 1 means on and any other value
            // means off.
            btnChamberLight.IsChecked = eventArgs.Value == 1;
            Uri resourceUri;
            if (btnChamberLight.IsChecked == true)
            {
                resourceUri = new Uri("pack://application:,,,/Icons/light_on.png");
            }
            else
            {
                resourceUri = new Uri("pack://application:,,,/Icons/light_off.png");
            }
            ((Image)btnChamberLight.Content).Source = new System.Windows.Media.Imaging.BitmapImage(resourceUri);
        }

        void _jobThread_BuildNameRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_jobThread_BuildNameRecieved), new object[] { sender, eventArgs });
                return;
            }

            BuildName = eventArgs.Text;
        }

        void _jobThread_BuildTimeEstimateRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_jobThread_BuildTimeEstimateRecieved), new object[] { sender, eventArgs });
                return;
            }

            // An estimate of zero turns the print-view button off, and any other value turns it
            // on.
            if (eventArgs.Value == 0)
            {
                btnViewPrint.IsEnabled = false;
            }
            else
            {
                btnViewPrint.IsEnabled = true;
            }

            // The value is in seconds: 7500 gives "02 Hrs, 05 Mins".
            TimeSpan tempbuildest = TimeSpan.FromSeconds(eventArgs.Value);

            BuildTimeEstimate = convertTimespanToString(tempbuildest);
        }

        void _jobThread_BuildModeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_jobThread_BuildModeRecieved), new object[] { sender, eventArgs });
                return;
            }
            BuildMode = eventArgs.Text;
        }

        void _jobThread_BuildSubmitterRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_jobThread_BuildSubmitterRecieved), new object[] { sender, eventArgs });
                return;
            }
            this.ClientHostName = eventArgs.Text;
        }

        void _mainThread_BuildProgressRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_BuildProgressRecieved), new object[] { sender, eventArgs });
                return;
            }
            // The setter keeps the value within 0 to 100.
            PercentComplete = eventArgs.Value;
        }

        void _mainThread_ProgressMsgRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_mainThread_ProgressMsgRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Only stored. It shows in the progress text at the next percentage update.
            _ProgressMsg = eventArgs.Text;
        }

       void _mainThread_BuildTimeElapsedRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_BuildTimeElapsedRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Zero clears both the elapsed text and the start time.
            if (eventArgs.Value == 0)
            {
                BuildTimeElasped = "";
                BuildTimeStart = "";
                return;
            }
            TimeSpan Elasped = new TimeSpan(0, 0, eventArgs.Value);
            BuildTimeElasped = convertTimespanToString(Elasped);

            DateTime Now = System.DateTime.Now;
            // The start time is worked out backwards from the local clock. 5400 s reported at
            // 14:00 gives a start of 13:30 minus another hour, 12:30, and "01 Hrs, 30 Mins
            // Completed".
            BuildTimeStart = Now.Subtract(Elasped).ToString(_preferences.DateTimeFormatChar);
        }

        void _mainThread_BuildTimeRemainingRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_BuildTimeRemainingRecieved), new object[] { sender, eventArgs });
                return;
            }
            // Zero clears both the remaining text and the end time.
            if (eventArgs.Value == 0)
            {
                BuildTimeRemaining = "";
                BuildTimeEnd = "";
                return;
            }
            TimeSpan remaining = new TimeSpan(0, 0, eventArgs.Value);
            BuildTimeRemaining = convertTimespanToString(remaining);

            DateTime Now = System.DateTime.Now;
            // The end time is the local clock plus the remaining time, so it can move a little
            // with each report.
            BuildTimeEnd = Now.Add(remaining).ToString(_preferences.DateTimeFormatChar);
        }
        
        //INotifyProperty Interface is used to signal value changes to UI
        
        public JalnoRia.JalnoRiaEnums.MODELER_STATUS Status {
            get {
                return m_Status;
            }
            // The order matters: the field first, then Common, then the button layout that reads
            // Status, then the binding update.
            set {
                this.m_Status = value;
                _common.Status  = value;
                UpdateButtons();
                PropertyChanged(this, new PropertyChangedEventArgs("Status"));
            }
        }
        
        public string BuildName {
            get {
                return m_BuildName;
            }
            set {
                m_BuildName = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildName"));
            }
        }
        
        public string BuildMode {
            get {
                return m_BuildMode;
            }
            set {
                m_BuildMode = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildMode"));
            }
        }
        
        public double PercentComplete {
            get {
                return m_ProgressPercentage;
            }
            set {
                // Keeps the value within 0 to 100: 120 becomes 100 and -5 becomes 0. The int cast
                // cuts off the fraction, so 42.7 shows as "42% Complete".
                m_ProgressPercentage = Math.Min(Math.Max(value,0),100);
                PercentCompleteText = ((int)m_ProgressPercentage).ToString();
                PropertyChanged(this, new PropertyChangedEventArgs("PercentComplete"));
            }
        }

        public string PercentCompleteText {
            get {
                return m_ProgressPercentageText;
            }

            set
            {
                // Takes the bare number and adds "% " and the current _ProgressMsg. The getter
                // returns the finished text, so that text must not be passed back in.
                m_ProgressPercentageText = value + "% " +_ProgressMsg;
                PropertyChanged(this, new PropertyChangedEventArgs("PercentCompleteText"));
            }
        }
        
        public string Message {
            get {
                return m_Message;
            }
            set
            {
                m_Message = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Message"));
            }
        }

        public string ClientHostName {
            get {
                return m_ClientHostName;
            }
            set
            {
                m_ClientHostName = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ClientHostName"));
            }
        }

        public string BuildTimeStart {
            get {
                return m_BuildTimeStart;
            }
            set
            {
                m_BuildTimeStart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildTimeStart"));
            }
        }
        public string BuildTimeEnd {
            get {
                return m_BuildTimeEnd;
            }
            set
            {
                m_BuildTimeEnd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildTimeEnd"));
            }
        }
        public string BuildTimeEstimate {
            get {
                return m_BuildTimeEstimate;
            }
            set
            {
                m_BuildTimeEstimate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildTimeEstimate"));
            }
        }
        public string BuildTimeElasped {
            get {
                return m_BuildTimeElasped;
            }
            set
            {
                // The getter returns the decorated text, so assigning it back would add "
                // Completed" a second time. An empty value stays empty.
                m_BuildTimeElasped = value == "" ? value : value + " Completed";
                PropertyChanged(this, new PropertyChangedEventArgs("BuildTimeElasped"));
            }
        }
        public string BuildTimeRemaining {
            get {
                return m_BuildTimeRemaining;
            }
            set
            {
                // The value is wrapped as "About <value> Remaining". As with the elapsed time,
                // don't feed the getter back into the setter, and an empty value stays empty.
                m_BuildTimeRemaining = value == "" ? value : "About " + value + " Remaining";
                PropertyChanged(this, new PropertyChangedEventArgs("BuildTimeRemaining"));
            }
        }
        public string PartTimeRemaining {
            get
            {
                return _PartTime;
            }
            set
            {
                _PartTime = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartTimeRemaining"));
            }
        }
        public string SupportTimeRemaining {
            get
            {
                return _SupportTime;
            }
            set
            {
                _SupportTime = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SupportTimeRemaining"));
            }
        }
        
        /// <summary>
        /// Hides this window and raises the system-status event with null arguments.
        /// </summary>
        private void lbxItmStatus_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            this.ShowDLGSystemStatusEvent(this,null);
        }
        
        private void btnStartPrint_Click(object sender, RoutedEventArgs e)
        {
            // When paused the start button resumes the build. In every other state it puts the
            // machine online.
            if (Status == MODELER_STATUS.MODELER_PAUSED)
            {
                _buttonPush.pushResume();
            }
            else
            {
                _buttonPush.pushOnline();
            }
        }

        private void btnPausePrint_Click(object sender, RoutedEventArgs e)
        {
            _buttonPush.pushPause();
        }

        private void btnStopPrint_Click(object sender, RoutedEventArgs e)
        {
            // Maintenance takes priority: it is ended first. Otherwise an online machine goes
            // offline, and every other state sends abort, including a running build.
            if (isMaint || isHMSMaint)
            {
                _buttonPush.pushPHMaintDone();
            }
            else if (Status == MODELER_STATUS.MODELER_ONLINE)
            {
                _buttonPush.pushOffline();
            }
            else
            {
                _buttonPush.pushAbort();
            }
        }
        private void btnWarmup_Click(object sender, RoutedEventArgs e)
        {
            _buttonPush.pushWarmup();
        }
        
        private void btnChamberLight_Click(object sender, RoutedEventArgs e)
        {
            Uri resourceUri;
            // Click has already flipped IsChecked, so this reads the new wanted state. The
            // machine's later light report sets the same state again.
            if (btnChamberLight.IsChecked == true)
            {
                resourceUri = new Uri("pack://application:,,,/Icons/light_on.png");
            }
            else
            {
                resourceUri = new Uri("pack://application:,,,/Icons/light_off.png");
            }
            _mainThread.pushLight((bool)btnChamberLight.IsChecked);
            ((Image)((System.Windows.Controls.Primitives.ToggleButton)sender).Content).Source = new System.Windows.Media.Imaging.BitmapImage(resourceUri);
        }

        private void btnBuildPreview_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current job record to the job-info dialog with the tag "Status", then
            // hides this window.
            JobRecord tmpJob = _jobThread.CurrentJob;
            ShowDLGEventArgs args = new ShowDLGEventArgs("Status", tmpJob);
            this.Hide();
            this.ShowDLGJobInfoEvent(this, args);
        }

        private void ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            ProgressBar p = sender as ProgressBar;
            // Applies the progress bar's template as soon as it loads, so its template parts are
            // built before it is first drawn.
            p.ApplyTemplate();
        }

        private void UpdateButtons()
        {
            // Maintenance overrides the layout for any status and returns before the status
            // switch.
            if (isMaint || isHMSMaint)
            {
                btnStartPrint.Visibility = Visibility.Hidden;
                btnPausePrint.Visibility = Visibility.Hidden;
                btnStopPrint.Visibility = Visibility.Visible;
                btnWarmup.Visibility = Visibility.Hidden;
                btnStartPrint.IsEnabled = false;
                btnPausePrint.IsEnabled = false;
                btnStopPrint.IsEnabled = true;
                return;
            }
            // A case sets only some IsEnabled flags, and any flag it skips keeps the value an
            // earlier call gave it. The warm-up button is visible only in the ERROR state.
            switch (Status)
            {
                case MODELER_STATUS.MODELER_BUILD:
                    btnStartPrint.Visibility = Visibility.Hidden;
                    btnPausePrint.Visibility = Visibility.Visible;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnPausePrint.IsEnabled = true;
                    btnStopPrint.IsEnabled = true;
                    break;
                case MODELER_STATUS.MODELER_OFFLINE:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = false;
                    break;
                case MODELER_STATUS.MODELER_LOCKED:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = false;
                    break;
                case MODELER_STATUS.MODELER_COOLING:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = false;
                    break;
                case MODELER_STATUS.MODELER_REMOVE_PART:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    // In REMOVE_PART, exactly one of start and stop is enabled, chosen by the
                    // material-change flag.
                    btnStartPrint.IsEnabled = !_MaterialChange;
                    btnStopPrint.IsEnabled = _MaterialChange;
                    break;
                case MODELER_STATUS.MODELER_ONLINE:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = true;
                    break;
                case MODELER_STATUS.MODELER_PAUSED:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnPausePrint.IsEnabled = true;
                    btnStartPrint.IsEnabled = true;
                    btnStopPrint.IsEnabled = true;
                    break;
                case MODELER_STATUS.MODELER_PRE_BUILD:
                    btnStartPrint.Visibility = Visibility.Hidden;
                    btnPausePrint.Visibility = Visibility.Visible;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnPausePrint.IsEnabled = false;
                    btnPausePrint.IsEnabled = true;
                    btnStopPrint.IsEnabled = true;
                    break;
                case MODELER_STATUS.MODELER_POST_BUILD:
                    btnStartPrint.Visibility = Visibility.Hidden;
                    btnPausePrint.Visibility = Visibility.Visible;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnPausePrint.IsEnabled = false;
                    btnStartPrint.IsEnabled = true;
                    btnStopPrint.IsEnabled = true;
                    break;
                 case MODELER_STATUS.MODELER_DOOR_OPEN:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = false;
                    break;
                 // In ERROR, the warm-up button replaces stop, and start is enabled.
                 case MODELER_STATUS.MODELER_ERROR:
                     btnStartPrint.Visibility = Visibility.Visible;
                     btnPausePrint.Visibility = Visibility.Hidden;
                     btnStopPrint.Visibility = Visibility.Hidden;
                     btnWarmup.Visibility = Visibility.Visible;
                     btnStartPrint.IsEnabled = true;
                     btnStopPrint.IsEnabled = false;
                     break;
                // Unknown or unlisted statuses show start and stop, both disabled.
                case MODELER_STATUS.MODELER_UNKNOWN_STATE:
                default:
                    btnStartPrint.Visibility = Visibility.Visible;
                    btnPausePrint.Visibility = Visibility.Hidden;
                    btnStopPrint.Visibility = Visibility.Visible;
                    btnWarmup.Visibility = Visibility.Hidden;
                    btnStartPrint.IsEnabled = false;
                    btnStopPrint.IsEnabled = false;
                    break;
            }
            
            return;
        }
    }
}
