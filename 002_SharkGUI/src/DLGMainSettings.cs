/*
 * A WPF menu window lists settings pages and opens over the main window's content row. It
 * subscribes to the shared SettingsThread singleton for hostname and machine-type messages, moves
 * each onto the UI thread, and updates the Connection text and the Machine item's visibility. The
 * shared Common singleton supplies isLocal and caches MachineType between openings. Clicking a
 * list item hides this window and raises the matching ShowDLG event so a subscriber can open that
 * page. Callers construct the window once, then call _Show each time it should appear.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGMainSettings.xaml
    /// </summary>
    public partial class DLGMainSettings : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGNetworkEvent;
        public event ShowDLGEventHandler ShowDLGMachineEvent;
        public event ShowDLGEventHandler ShowDLGUserInterfaceEvent;
        public event ShowDLGEventHandler ShowDLGAlertsEvent;
        public event ShowDLGEventHandler ShowDLGPrinterSelectEvent;

        private SettingsThread _settingsThread;
        private Common _common;

        private string _connection;

        public DLGMainSettings()
        {
            this.InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            _settingsThread.hostnameRecieved += new MessageRecievedDelegate(_settingsThread_hostnameRecieved);
            _settingsThread.machinetypeRecieved += new MessageRecievedDelegate(_settingsThread_machinetypeRecieved);
            _common = Common.Instance;
            // Going through the setter rather than the field means local mode shows "Local" and
            // disables Printer Select from the start.
            Connection = "None";        // For initializationand safety
        }

        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;
            // Skipping the first grid row places the window over the second row only. For example,
            // with Win.Top 50 and a 60-pixel first row, the window's top is at 110.
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            // MachineType must be non-null here, because Contains is called on it directly.
            string machinetype = _common.MachineType;
            // Same rule as the machine-type handler, re-applied to the cached type: the listed
            // models hide Machine and every other name shows it.
            if (!(machinetype.Contains("BriviVia 3510") || machinetype.Contains("BriviVia 3500") || machinetype.Contains("BriviVia 3000") ||
                machinetype.Contains("BriviVia CPX") || machinetype.Contains("BriviVia CP") || machinetype.Contains("BriviVia MP") || machinetype.Contains("BriviVia DP") ||
                machinetype.Contains("BriviVia SD")))
            {
                lbxItmMachine.Visibility = Visibility.Visible;
            }
            else
            {
                lbxItmMachine.Visibility = Visibility.Hidden;
            }
            // The middle title column takes whatever width the two outer columns and a 10-pixel
            // margin leave. For example, an 800-wide window with outer columns of 100 and 150
            // gives 540.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value +
                TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            
            Show();
        }

        public string Connection
        {
            get { return _connection; }
            set
            {
                // In local mode the incoming hostname is discarded, so Connection always reads
                // "Local" whatever the settings thread reports.
                if (_common.isLocal)
                {
                    _connection = "Local";
                    lbxItmPrinterSelect.IsEnabled = false;
                }
                else
                {
                    _connection = value;
                    lbxItmPrinterSelect.IsEnabled = true;
                }
                // The constructor sets Connection before any binding exists, so PropertyChanged
                // may still be null at that point.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Connection"));
            }
        }

        private void _settingsThread_hostnameRecieved(object sender, StringEventArgs eventArgs)
        {
            // Settings messages arrive off the UI thread. The handler re-posts itself with the
            // same arguments to the dispatcher and returns, so controls are only touched on the UI
            // thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_hostnameRecieved), new Object[] { sender, eventArgs });
                return;
            }

            Connection = eventArgs.Text;
        }

        private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), new Object[] { sender, eventArgs });
                return;
            }
            string machinetype = eventArgs.Text;
            // Caching the type lets _Show re-apply the visibility rule each time the window
            // reopens.
            _common.MachineType = machinetype;
            // Matching is by substring, so a reported name such as "BriviVia 3500 Plus" also hides
            // the Machine item.
            if (machinetype.Contains("BriviVia 3510") || machinetype.Contains("BriviVia 3500") || machinetype.Contains("BriviVia 3000") ||
                machinetype.Contains("BriviVia CPX") || machinetype.Contains("BriviVia CP") || machinetype.Contains("BriviVia MP") || machinetype.Contains("BriviVia DP") ||
                machinetype.Contains("BriviVia SD"))
            {
                lbxItmMachine.Visibility = Visibility.Hidden;
            }
            else
            {
                lbxItmMachine.Visibility = Visibility.Visible;
            }
        }

        private void lbxItmNetwork_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding rather than closing keeps the window and its subscriptions alive, so _Show
            // can display it again. A handler must be attached to the event before the click,
            // because the event is raised without a null check.
            Hide();
            ShowDLGNetworkEvent(this, null);
        }

        private void lbxItmMachine_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGMachineEvent(this, null);
        }

        private void lbxItmUserInterface_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGUserInterfaceEvent(this, null);
        }

        private void lbxItmAlerts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGAlertsEvent(this, null);
        }

        private void lbxItmPrinterSelect_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGPrinterSelectEvent(this, null);
        }
    }
}
