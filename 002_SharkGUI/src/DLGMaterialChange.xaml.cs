/*
 * Drives a material-change window that mirrors stage progress reported by the machine. The
 * constructor subscribes to the singleton MainThread stage and completion events and to the
 * SettingsThread machine-type event. Each handler re-posts itself onto the UI dispatcher and then
 * writes a StageNProgress property, which clamps the value, derives a status text and raises
 * PropertyChanged for bindings. ChangeEnable switches between idle and running: it toggles the
 * abort button and the stage rows, resets all five bars to zero, and enables the start row only
 * when idle. The is5500 flag comes from the machine-type text and picks whether stage 4 or stage 5
 * is shown and whether the user is asked for an upper or lower location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalnoRia;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SharkGUI
{
    public partial class DLGMaterialChange : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for ShowDLGMainMaintenanceEvent, invoked when the user clicks the tools
        /// row to go back to the maintenance view.
        /// </summary>
        private ShowDLGEventHandler _ShowDLGMainMaintenanceEvent;

        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent
        {
            // Lock-free subscribe: combines the new handler with a snapshot of the field and
            // publishes the result with CompareExchange, retrying if another thread changed the
            // field between the read and the swap, so concurrent subscriptions are not lost.
            add
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = this._ShowDLGMainMaintenanceEvent;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref this._ShowDLGMainMaintenanceEvent, value2, assumed);
                }
                while ((object)handler != (object)assumed);
            }
            // Same retry loop as add, but with Delegate.Remove; removing a handler that was never
            // added leaves the list unchanged.
            remove
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = this._ShowDLGMainMaintenanceEvent;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref this._ShowDLGMainMaintenanceEvent, value2, assumed);
                }
                while ((object)handler != (object)assumed);
            }
        }

        private MainThread _mainThread;
        private SettingsThread _settingsThread;
        private ButtonHandler _buttonPush = new ButtonHandler();
        private Common _common;
        /// <summary>
        /// Percent per stage, index 0 for Stage1 through 4 for Stage5; the StageNProgress setters
        /// keep each value within 0..100.
        /// </summary>
        private double[] _StageProgress = new double[] { 0, 0, 0, 0, 0 };
        /// <summary>
        /// Status text per stage, indexed like _StageProgress and exposed through the
        /// StageNProgressText properties.
        /// </summary>
        private string[] _StageProgressText = new string[] { "", "", "", "", "" };
        /// <summary>
        /// Set only by the machine-type handler; true when the reported type contains "5500", which
        /// shows stage 4 instead of stage 5 and adds the upper/lower location prompt.
        /// </summary>
        private bool is5500 = false;

        /// <summary>
        /// Order matters: the index returned by selectMaterialLocation maps 0 to the upper change
        /// and 1 to the lower change.
        /// </summary>
        string[] _MaterialLocation = new string[] { "Upper", "Lower" };


        #region Constructors
        /// <summary>
        /// Subscribes to the shared singletons once per instance, so events raised after
        /// construction are handled even while the window is hidden.
        /// </summary>
        public DLGMaterialChange()
        {
            InitializeComponent();

            _common = Common.Instance;

            _mainThread = MainThread.Instance;
            _mainThread.Stage1Recieved += _mainThread_Stage1Recieved;
            _mainThread.Stage2Recieved += _mainThread_Stage2Recieved;
            _mainThread.Stage3Recieved += _mainThread_Stage3Recieved;
            _mainThread.Stage4Recieved += _mainThread_Stage4Recieved;
            _mainThread.Stage5Recieved += _mainThread_Stage5Recieved;
            _mainThread.ChangeCompleteRecieved += _mainThread_ChangeCompleteRecieved;

            _settingsThread = SettingsThread.Instance;
            _settingsThread.machinetypeRecieved += _settingsThread_machinetypeRecieved;

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Places the window over the second row of the owner's main grid, directly below row 0, at
        /// the owner's full width, then shows it modelessly.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            
            // Stretches the title's middle column to the width left after the two fixed outer
            // columns and a 10-unit margin; for example, an 800-wide owner with outer columns of
            // 100 and 150 gives 800-(100+150+10)=540.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value +10));

            // Start is offered only at the change-material prompt status and only while no change
            // is running (abort disabled); otherwise it stays disabled.
            if (_common.Status == JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_CHANGEMATERIAL_PROMPT)
            {
                lstboxStartChange.IsEnabled = !btnAbort.IsEnabled;
            }
            else
            {
                lstboxStartChange.IsEnabled = false;
            }

            // Re-applies the stage 4/5 choice on every show but only hides a row; only the
            // machine-type handler makes a row visible again.
            if (is5500)
            {
                lstboxStage5.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                lstboxStage4.Visibility = System.Windows.Visibility.Hidden;
            }

            this.Show();
        }

        /// <summary>
        /// Opens a modal combo-box dialog over the owner and returns the chosen index; the caller
        /// treats any value other than 0 or 1 as a plain change. Owner must be a MainWindow, which
        /// _Show sets.
        /// </summary>
        private int selectMaterialLocation()
        {
            DLGComboBox _myDlg = new DLGComboBox();
            List<string> buildList = new List<string>();
            foreach (string s in _MaterialLocation) buildList.Add(s);
            return _myDlg._ShowDialog((MainWindow)Owner, buildList);
        }
        #endregion


        #region Stage 1
        /// <summary>
        /// Clamps to 0..100 before storing, so 130 becomes 100 and -5 becomes 0, then derives the
        /// text: 100 gives "Completed", 0 gives "Waiting..." while a change runs (abort enabled) or
        /// empty when idle, and 42 gives "42% Complete". The text setter raises its own
        /// notification before this one is raised.
        /// </summary>
        public double Stage1Progress
        {
            get { return _StageProgress[0]; }
            set
            {
                _StageProgress[0] = Math.Min(Math.Max(value, 0), 100);
                if (_StageProgress[0] == 100)
                {
                    Stage1ProgressText = "Completed";
                }
                else if (_StageProgress[0] == 0)
                {
                    if (btnAbort.IsEnabled)
                        Stage1ProgressText = "Waiting...";
                    else
                        Stage1ProgressText = "";
                }
                else
                    Stage1ProgressText = _StageProgress[0] + "% Complete";

                PropertyChanged(this, new PropertyChangedEventArgs("Stage1Progress"));
            }
        }
        /// <summary>
        /// Stores the text in slot 0 and notifies bindings; the Stage1Progress setter also sets it.
        /// </summary>
        public string Stage1ProgressText
        {
            get { return _StageProgressText[0]; }
            set
            {
                _StageProgressText[0] = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Stage1ProgressText"));
            }
        }
        #endregion

        #region Stage 2
        /// <summary>
        /// Same clamping and text rules as Stage1Progress, using index 1.
        /// </summary>
        public double Stage2Progress
        {
            get { return _StageProgress[1]; }
            set
            {
                _StageProgress[1] = Math.Min(Math.Max(value, 0), 100);
                if (_StageProgress[1] == 100)
                {
                    Stage2ProgressText = "Completed";
                }
                else if (_StageProgress[1] == 0)
                {
                    if (btnAbort.IsEnabled)
                        Stage2ProgressText = "Waiting...";
                    else
                        Stage2ProgressText = "";
                }
                else
                    Stage2ProgressText = _StageProgress[1] + "% Complete";

                PropertyChanged(this, new PropertyChangedEventArgs("Stage2Progress"));
            }
        }
        public string Stage2ProgressText
        {
            get { return _StageProgressText[1]; }
            set
            {
                _StageProgressText[1] = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Stage2ProgressText"));
            }
        }
        #endregion

        #region Stage 3
        /// <summary>
        /// Same clamping and text rules as Stage1Progress, using index 2.
        /// </summary>
        public double Stage3Progress
        {
            get { return _StageProgress[2]; }
            set
            {
                _StageProgress[2] = Math.Min(Math.Max(value, 0), 100);
                if (_StageProgress[2] == 100)
                {
                    Stage3ProgressText = "Completed";
                }
                else if (_StageProgress[2] == 0)
                {
                    if (btnAbort.IsEnabled)
                        Stage3ProgressText = "Waiting...";
                    else
                        Stage3ProgressText = "";
                }
                else
                    Stage3ProgressText = _StageProgress[2] + "% Complete";

                PropertyChanged(this, new PropertyChangedEventArgs("Stage3Progress"));
            }
        }
        public string Stage3ProgressText
        {
            get { return _StageProgressText[2]; }
            set
            {
                _StageProgressText[2] = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Stage3ProgressText"));
            }
        }
        #endregion

        #region Stage 4
        /// <summary>
        /// Same clamping and text rules as Stage1Progress, using index 3.
        /// </summary>
        public double Stage4Progress
        {
            get { return _StageProgress[3]; }
            set
            {
                _StageProgress[3] = Math.Min(Math.Max(value, 0), 100);
                if (_StageProgress[3] == 100)
                {
                    Stage4ProgressText = "Completed";
                }
                else if (_StageProgress[3] == 0)
                {
                    if (btnAbort.IsEnabled)
                        Stage4ProgressText = "Waiting...";
                    else
                        Stage4ProgressText = "";
                }
                else
                    Stage4ProgressText = _StageProgress[3] + "% Complete";

                PropertyChanged(this, new PropertyChangedEventArgs("Stage4Progress"));
            }
        }
        public string Stage4ProgressText
        {
            get { return _StageProgressText[3]; }
            set
            {
                _StageProgressText[3] = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Stage4ProgressText"));
            }
        }
        #endregion


        #region Stage 5
        /// <summary>
        /// Same clamping and text rules as Stage1Progress, using index 4.
        /// </summary>
        public double Stage5Progress
        {
            get { return _StageProgress[4]; }
            set
            {
                _StageProgress[4] = Math.Min(Math.Max(value, 0), 100);
                if (_StageProgress[4] == 100)
                {
                    Stage5ProgressText = "Completed";
                }
                else if (_StageProgress[4] == 0)
                {
                    if (btnAbort.IsEnabled)
                        Stage5ProgressText = "Waiting...";
                    else
                        Stage5ProgressText = "";
                }
                else
                    Stage5ProgressText = _StageProgress[4] + "% Complete";

                PropertyChanged(this, new PropertyChangedEventArgs("Stage5Progress"));
            }
        }
        public string Stage5ProgressText
        {
            get { return _StageProgressText[4]; }
            set
            {
                _StageProgressText[4] = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Stage5ProgressText"));
            }
        }
        #endregion

        /// <summary>
        /// True means running and false means idle. btnAbort is set before the bars are zeroed
        /// because the progress setters read it: true makes every stage show "Waiting...", false
        /// clears every stage text. The start row is always the opposite of abort.
        /// </summary>
        private void ChangeEnable(bool en)
        {
            btnAbort.IsEnabled = en;

            lstboxStage1.IsEnabled = en;
            Stage1Progress = 0;

            lstboxStage2.IsEnabled = en;
            Stage2Progress = 0;

            lstboxStage3.IsEnabled = en;
            Stage3Progress = 0;

            lstboxStage4.IsEnabled = en;
            Stage4Progress = 0;

            lstboxStage5.IsEnabled = en;
            Stage5Progress = 0;

            lstboxStartChange.IsEnabled = !en;
        }

        #region Parameter handlers
        /// <summary>
        /// When called off the UI thread, the handler queues itself on the dispatcher with the same
        /// arguments and returns, so the property and its bound controls are only touched on the
        /// dispatcher thread.
        /// </summary>
        private void _mainThread_Stage1Recieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_Stage1Recieved), sender, eventArgs);
                return;
            }

            Stage1Progress = eventArgs.Value;
        }
        /// <summary>
        /// Same dispatcher hand-off as stage 1, feeding Stage2Progress.
        /// </summary>
        private void _mainThread_Stage2Recieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_Stage2Recieved), sender, eventArgs);
                return;
            }

            Stage2Progress = eventArgs.Value;
        }
        /// <summary>
        /// Same dispatcher hand-off, feeding Stage3Progress.
        /// </summary>
        private void _mainThread_Stage3Recieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_Stage3Recieved), sender, eventArgs);
                return;
            }

            Stage3Progress = eventArgs.Value;
        }
        /// <summary>
        /// Same dispatcher hand-off, feeding Stage4Progress.
        /// </summary>
        private void _mainThread_Stage4Recieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_Stage4Recieved), sender, eventArgs);
                return;
            }

            Stage4Progress = eventArgs.Value;
        }
        /// <summary>
        /// Same dispatcher hand-off, feeding Stage5Progress.
        /// </summary>
        private void _mainThread_Stage5Recieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_Stage5Recieved), sender, eventArgs);
                return;
            }

            Stage5Progress = eventArgs.Value;
        }

        /// <summary>
        /// A value of 1 enters the running state; any other value returns to idle. Both paths zero
        /// every bar.
        /// </summary>
        private void _mainThread_ChangeCompleteRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_ChangeCompleteRecieved), sender, eventArgs);
                return;
            }

            if (eventArgs.Value == 1)
                ChangeEnable(true);
            else
                ChangeEnable(false);
        }
        #endregion

        #region Settings Handler
        /// <summary>
        /// After moving to the UI thread, any type text containing "5500" shows stage 4, hides
        /// stage 5 and turns on the location prompt; any other text shows stage 5 instead.
        /// </summary>
        private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), sender, eventArgs);
                return;
            }

            string mode = eventArgs.Text;
            if (mode.Contains("5500"))
            {
                lstboxStage5.Visibility = System.Windows.Visibility.Hidden;
                lstboxStage4.Visibility = System.Windows.Visibility.Visible;
                is5500 = true;
            }
            else
            {
                lstboxStage4.Visibility = System.Windows.Visibility.Hidden;
                lstboxStage5.Visibility = System.Windows.Visibility.Visible;
                is5500 = false;
            }
        }
        #endregion


        #region Control Events
        /// <summary>
        /// Hides the window rather than closing it, then raises ShowDLGMainMaintenanceEvent with
        /// null arguments so the subscriber can show the maintenance view.
        /// </summary>
        private void lbxItmTools_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            _ShowDLGMainMaintenanceEvent(this, null);
        }

        /// <summary>
        /// After a Yes, the window enters the running state before the request is sent. On the 5500
        /// model the location dialog picks upper (0) or lower (1), and any other index falls back
        /// to the generic change. Answering No sends nothing.
        /// </summary>
        private void lstbxItemStart_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DLGMessageBox _myDlg = new DLGMessageBox(MessageBoxButton.YesNo);
            if (_myDlg._ShowDialog((MainWindow)Owner, "Commence Material Change?") == MessageBoxResult.Yes)
            {
                ChangeEnable(true);
                if (is5500)
                {
                    int selected = selectMaterialLocation();
                    if (selected == 0)
                        _buttonPush.pushMaterialUpperChange();
                    else if (selected == 1)
                        _buttonPush.pushMaterialLowerChange();
                    else
                        _buttonPush.pushMaterialChange();
                }
                else
                    _buttonPush.pushMaterialChange();
            }
        }

        /// <summary>
        /// Sends the abort request and returns to idle at once, zeroing every bar and clearing its
        /// text without waiting for a completion event.
        /// </summary>
        private void btnAbort_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _buttonPush.pushAbort();
            ChangeEnable(false);
        }

        private void ProgressBar_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var pbar = (System.Windows.Controls.ProgressBar)sender;
            pbar.ApplyTemplate();
        }


        #endregion

        /// <summary>
        /// Raised directly by every progress and text setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
