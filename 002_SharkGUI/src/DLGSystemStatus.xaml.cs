/*
 * Shows read-only system information. The firmware version, machine type and MAC address arrive as
 * events from the shared SettingsThread instance, and the UI version comes from
 * Common.fileVersion. Each handler moves onto the UI thread and assigns a property that raises
 * PropertyChanged for binding. Clicking the maintenance item hides this window and hands control
 * to the subscriber of ShowDLGMainMaintenanceEvent.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGSystemStatus.xaml
    /// </summary>
    public partial class DLGSystemStatus : Window, INotifyPropertyChanged
    {

        #region private variables
        private SettingsThread _settingsThread;

        private string m_SoftwareVersion = "";
        private string m_UIVersion = Common.fileVersion();
        /// <summary>
        /// Shown until the machine-type event arrives, so this text stays while nothing has been
        /// received.
        /// </summary>
        private string m_MachineType = "No Connection";
        private string m_MacAddress = "";
        #endregion

        #region public variables

        #region event handling declarations
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent;
        #endregion

        public string SoftwareVersion
        {
            get
            {
                return m_SoftwareVersion;
            }
            set
            {
                m_SoftwareVersion = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SoftwareVersion"));
            }
        }
        public string UIVersion
        {
            get
            {
                return m_UIVersion;
            }
            set
            {
                m_UIVersion = value;
                PropertyChanged(this, new PropertyChangedEventArgs("UIVersion"));
            }
        }
        public string MachineType
        {
            get
            {
                return m_MachineType;
            }
            set
            {
                m_MachineType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MachineType"));
            }
        }
        public string MacAddress
        {
            get
            {
                return m_MacAddress;
            }
            set
            {
                m_MacAddress = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MacAddress"));
            }
        }
        #endregion

        public DLGSystemStatus()
        {
            InitializeComponent();

            // Uses the same singleton as the network dialog and calls Start on it too, so each
            // dialog constructed calls Start once.
            _settingsThread = SettingsThread.Instance;
            _settingsThread.versionRecieved += _settingsThread_versionRecieved;
            _settingsThread.machinetypeRecieved += _settingsThread_machinetypeRecieved;
            _settingsThread.macRecieved += _settingsThread_macRecieved;

            _settingsThread.Start();
        }

        #region public methods

        /// <summary>
        /// Same placement as the network dialog: below the main grid's first row and sized to its
        /// second row. This window has no title column adjustment.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            Show();
        }

        #endregion

        #region register event handlers
        private void _settingsThread_versionRecieved(object sender, StringEventArgs eventArgs)
        {
            // Events come from the settings thread. BeginInvoke re-runs this handler on the UI
            // thread without blocking the sender, and the return prevents a second assignment.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_versionRecieved), sender, eventArgs);
                return;
            }
            SoftwareVersion = eventArgs.Text;
        }
        private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), sender, eventArgs);
                return;
            }
            MachineType = eventArgs.Text;
        }
        private void _settingsThread_macRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_macRecieved), sender, eventArgs);
                return;
            }
            MacAddress = eventArgs.Text;
        }
        #endregion
        private void lbxItmMaint_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window is hidden, not closed, so its event subscriptions and current values
            // remain for the next _Show.
            Hide();
            ShowDLGMainMaintenanceEvent(this, null);
        }
    }
}
