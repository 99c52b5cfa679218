/*
 * Shows machine usage statistics in a window laid over the main window's content row. The
 * constructor subscribes to the SettingsThread singleton's statistics message. Each message is
 * moved onto the UI thread and split into five space-separated fields. The fields are formatted
 * into bound string properties, whose setters raise PropertyChanged so the XAML view refreshes.
 * Two list items hide the window and raise events so the owner can show the status or maintenance
 * dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGSystemUsage.xaml
    /// </summary>
    public partial class DLGSystemUsage : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGMainStatusEvent;
        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent;
        private SettingsThread _settingsThread;

        /// <summary>
        /// The starting strings are shown only until the first statistics message with enough
        /// fields arrives.
        /// </summary>
        private string m_MachineHrs = "4 hrs 23 min";
        public string MachineHrs
        {
            get { return m_MachineHrs; }
            set
            {
                m_MachineHrs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MachineHrs"));
            }
        }

        private string m_BuildHrs = "2 hrs 54 min";
        public string BuildHrs
        {
            get { return m_BuildHrs; }
            set
            {
                m_BuildHrs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("BuildHrs"));
            }
        }

        private string m_LampCureHrs = "2 hrs 54 min";
        public string LampCureHrs
        {
            get { return m_LampCureHrs; }
            set
            {
                m_LampCureHrs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("LampCureHrs"));
            }
        }

        private string m_PartCart = "2 kg";
        public string PartCart
        {
            get { return m_PartCart; }
            set
            {
                m_PartCart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartCart"));
            }
        }

        private string m_SupCart = "0.7 kg";
        public string SupCart
        {
            get { return m_SupCart; }
            set
            {
                m_SupCart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SupCart"));
            }
        }

        public DLGSystemUsage()
        {
            InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            _settingsThread.statisticsRecieved += new MessageRecievedDelegate(_settingsThread_statisticsRecieved);
        }

        public void _Show(MainWindow Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            // The window sits below the main grid's first row and takes the height of its second
            // row, so it covers only the main window's content area. Both rows must already be
            // laid out, or ActualHeight is still zero.
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            this.Show();
        }

        private String convertTimespanToString(TimeSpan ts)
        {
            // Days are folded into the hour count so long durations do not wrap at 24: 90061
            // seconds is 1 day 1 h 1 min 1 s and prints as "25 Hrs, 01 Mins, 01 Secs".
            return String.Format("{0:D2} Hrs, {1:D2} Mins, {2:D2} Secs", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);
        }

        private void _settingsThread_statisticsRecieved(object sender, StringEventArgs eventArgs)
        {
            // Statistics arrive on the settings thread, and bound properties must change on the UI
            // thread. The handler therefore re-queues itself on the window's dispatcher and
            // returns.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_statisticsRecieved), new object[] { sender, eventArgs });
                return;
            }
            string[] statsStrings = eventArgs.Text.Split(' ');
            // Messages with fewer than five fields are ignored, and the previous values stay on
            // screen.
            if (statsStrings.Count() > 4)
            {
                // Fields 0 and 1 are fractional hours, parsed with the invariant culture so a dot
                // is always the decimal point, then truncated to whole seconds. For example, "1.5"
                // becomes 5400 s, shown as "01 Hrs, 30 Mins, 00 Secs". A non-numeric field makes
                // Convert throw.
                MachineHrs = convertTimespanToString(new TimeSpan(0, 0, (int)(Convert.ToDouble(statsStrings[0], System.Globalization.CultureInfo.InvariantCulture) * 3600)));
                BuildHrs = convertTimespanToString(new TimeSpan(0, 0, (int)(Convert.ToDouble(statsStrings[1], System.Globalization.CultureInfo.InvariantCulture) * 3600)));
                // Field 2 is already whole seconds and is parsed with the current culture. Fields
                // 3 and 4 are shown exactly as received.
                LampCureHrs = convertTimespanToString(new TimeSpan(0, 0, Convert.ToInt32(statsStrings[2])));
                PartCart = statsStrings[3];
                SupCart = statsStrings[4];
            }
        }

        private void lbxItmSystem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding rather than closing keeps this window instance, and its statistics
            // subscription, available to be shown again.
            this.Hide();
            ShowDLGMainStatusEvent(this, null);
        }

        private void lbxItmMaint_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            ShowDLGMainMaintenanceEvent(this, null);
        }

    }
}
