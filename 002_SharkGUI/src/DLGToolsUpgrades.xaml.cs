/*
 * Code-entry window for the Plus, Max and Pro upgrades. It listens to the shared SettingsThread
 * for the raw MAC, each upgrade's status and the machine type, and marshals each update onto the
 * UI thread. There it sets the key and code properties, enables or disables the matching input
 * boxes and shows or hides the upgrade list boxes. Clicking an input box pauses the settings
 * thread and fills the box from an on-screen keyboard, marking that upgrade as entered. The Use
 * button then submits one entered code to the settings thread and offers a service restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGToolsUpgrades.xaml
    /// </summary>
    public partial class DLGToolsUpgrades : Window
    {
        /// <summary>
        /// Used only after an accepted code, to ask for a service restart.
        /// </summary>
        private ButtonHandler _buttonPush = new ButtonHandler();
        /// <summary>
        /// Each property is registered under the same name as its CLR wrapper below. The key starts
        /// as an empty string and each code as "DISABLED" until a status event replaces it with
        /// "ENABLED" or "AVAILABLE".
        /// </summary>
        public static DependencyProperty _KeyProperty = DependencyProperty.Register("UpgradeKey", typeof(string), typeof(DLGToolsUpgrades), new PropertyMetadata(""));
        public static DependencyProperty _PlusCodeProperty = DependencyProperty.Register("PlusUpgradeCode", typeof(string), typeof(DLGToolsUpgrades), new PropertyMetadata("DISABLED"));
        public static DependencyProperty _MaxCodeProperty = DependencyProperty.Register("MaxUpgradeCode", typeof(string), typeof(DLGToolsUpgrades), new PropertyMetadata("DISABLED"));
        public static DependencyProperty _ProCodeProperty = DependencyProperty.Register("ProUpgradeCode", typeof(string), typeof(DLGToolsUpgrades), new PropertyMetadata("DISABLED"));

        private ShowDLGEventHandler _showDLGMainMaintenance = null;
        /// <summary>
        /// Raised with a null argument when the tools list item is clicked. The custom accessors
        /// swap the backing delegate without a lock, using compare-and-exchange.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent
        {
            add
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = _showDLGMainMaintenance;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Combine(assumed, value);
                    // If another thread changed the field since it was read, the exchange fails,
                    // the returned value differs from assumed, and the loop retries with the
                    // newer delegate.
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref _showDLGMainMaintenance, value2, assumed);
                }
                while (handler != assumed);
            }
            // Same retry loop as add, with Delegate.Remove building the new invocation list.
            remove
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = _showDLGMainMaintenance;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref _showDLGMainMaintenance, value2, assumed);
                }
                while (handler != assumed);
            }

        }

        private ShowDLGEventHandler _showDLGMainStatus = null;
        /// <summary>
        /// Raised after the user accepts a service restart, so the owner can switch to its status
        /// view. It uses the same lock-free add/remove pattern as the maintenance event.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainStatusEvent
        {
            add
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = _showDLGMainStatus;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref _showDLGMainStatus, value2, assumed);
                }
                while (handler != assumed);
            }
            remove
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = _showDLGMainStatus;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref _showDLGMainStatus, value2, assumed);
                }
                while (handler != assumed);
            }
        }

        /// <summary>
        /// Created on demand for one keyboard entry and dropped right after, so each click gets a
        /// new keyboard.
        /// </summary>
        private DLGKeyboard m_DLGKeyboard = null;
        private SettingsThread _settingsThread = null;
        private TextBox m_SelectedTextBox = null;
        /// <summary>
        /// The Avail flags mean a non-empty code was typed into that box since the last Show or
        /// Use. The Allowed flags come from the machine type string.
        /// </summary>
        private bool _maxAvail;
        private bool _plusAvail;
        private bool _proAvail;
        private bool _maxAllowed;
        private bool _proAllowed;

        /// <summary>
        /// Subscriptions are made once per instance on the singleton settings thread. Status can
        /// therefore arrive at any time, including while the window is hidden.
        /// </summary>
        public DLGToolsUpgrades()
        {
            this.InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            _settingsThread.macRawRecieved += new MessageRecievedDelegate(_settingsThread_macRecieved);
            _settingsThread.upgradePlusRecieved += new IntegerRecievedDelegate(_settingsThread_upgradePlusRecieved);
            _settingsThread.upgradeMaxRecieved += new IntegerRecievedDelegate(_settingsThread_upgradeMaxRecieved);
            _settingsThread.upgradeProRecieved += new IntegerRecievedDelegate(_settingsThread_upgradeProRecieved);
            _settingsThread.machinetypeRecieved += new MessageRecievedDelegate(_settingsThread_machinetypeRecieved);
        }

        /// <summary>
        /// Lays the window over the main window's second grid row, matching its width. It then
        /// resets every flag before showing it non-modally.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // The middle title column takes the width the outer columns leave, minus 10. Example:
            // an 800-wide owner with columns of 100 and 150 gives 800 - (100 + 150 + 10) = 540.
            this.TitleGrid.ColumnDefinitions.ElementAt(1).Width = new System.Windows.GridLength(((Win.ActualWidth) - ((this.TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value) + (this.TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value) + 10)));

            // _maxAllowed is cleared here too. Until a machine-type event arrives, a Plus status
            // of 1 will not reveal MaxListBox.
            _maxAvail = false;
            _plusAvail = false;
            _proAvail = false;
            _maxAllowed = false;
            _proAllowed = false;
            this.Show();
        }

        public string UpgradeKey
        {
            get { return (string)GetValue(_KeyProperty); }
            set { SetValue(_KeyProperty, value); }
        }

        public string PlusUpgradeCode
        {
            get { return (string)GetValue(_PlusCodeProperty); }
            set { SetValue(_PlusCodeProperty, value); }
        }

        public string MaxUpgradeCode
        {
            get { return (string)GetValue(_MaxCodeProperty); }
            set { SetValue(_MaxCodeProperty, value); }
        }

        public string ProUpgradeCode
        {
            get { return (string)GetValue(_ProCodeProperty); }
            set { SetValue(_ProCodeProperty, value); }
        }

        /// <summary>
        /// Each status handler first checks for a worker-thread call and re-posts itself to the
        /// dispatcher with the same arguments. On the second pass CheckAccess succeeds and the body
        /// runs.
        /// </summary>
        private void _settingsThread_macRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_macRecieved), sender, eventArgs);
                return;
            }

            // Lowercased before it is stored, so the displayed key never contains uppercase
            // letters.
            UpgradeKey = eventArgs.Text.ToLower();
        }

        private void _settingsThread_upgradePlusRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_upgradePlusRecieved), sender, eventArgs);
                return;
            }

            // Only a value of exactly 1 counts as enabled; 0, 2 or any other value is treated as
            // available.
            if (eventArgs.Value == 1)
            {
                PlusUpgradeCode = "ENABLED";
                PlusInput.IsEnabled = false;
                // MaxListBox appears only when the machine type allowed Max. Otherwise it keeps
                // its current visibility.
                if (_maxAllowed)
                    MaxListBox.Visibility = Visibility.Visible;
            }
            else
            {
                PlusUpgradeCode = "AVAILABLE";
                MaxListBox.Visibility = Visibility.Hidden;
                PlusInput.IsEnabled = true;
            }
        }

        private void _settingsThread_upgradeMaxRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_upgradeMaxRecieved), sender, eventArgs);
                return;
            }

            // An enabled Max also marks Plus enabled and locks both inputs. MaxListBox is shown
            // here without checking _maxAllowed.
            if (eventArgs.Value == 1)
            {
                MaxUpgradeCode = "ENABLED";
                PlusUpgradeCode = "ENABLED";
                MaxInput.IsEnabled = false;
                PlusInput.IsEnabled = false;
                MaxListBox.Visibility = Visibility.Visible;
            }
            else
            {
                // Only the Max fields change here; the Plus state is left as the Plus event set
                // it.
                MaxUpgradeCode = "AVAILABLE";
                MaxInput.IsEnabled = true;
            }
        }

        private void _settingsThread_upgradeProRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_upgradeProRecieved), sender, eventArgs);
                return;
            }

            // An enabled Pro locks all three inputs and swaps PlusListBox for ProListBox.
            // MaxUpgradeCode and PlusUpgradeCode are left unchanged.
            if (eventArgs.Value == 1)
            {
                ProUpgradeCode = "ENABLED";
                ProInput.IsEnabled = false;
                MaxInput.IsEnabled = false;
                PlusInput.IsEnabled = false;
                PlusListBox.Visibility = Visibility.Hidden;
                ProListBox.Visibility = Visibility.Visible;
            }
            else
            {
                ProUpgradeCode = "AVAILABLE";
                ProInput.IsEnabled = true;
            }
        }

        private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), sender, eventArgs);
                return;
            }

            // Matching is by substring. "3510" is tested first, so a string holding both "3510"
            // and "3500" takes the 3510 branch. Example: "3510MP" sets _proAllowed, hides
            // PlusListBox and shows ProListBox; "3510" alone allows Max but not Pro.
            string machineType = eventArgs.Text;
            if (machineType.Contains("3510"))
            {
                // In the MP and DP cases _maxAllowed is not assigned, so it keeps whatever value
                // it already had.
                if (machineType.Contains("MP"))
                {
                    _proAllowed = true;
                    PlusListBox.Visibility = Visibility.Hidden;
                    ProListBox.Visibility = Visibility.Visible;
                }
                else if (machineType.Contains("DP"))
                {
                    _proAllowed = true;
                    ProListBox.Visibility = Visibility.Visible;
                }
                else
                {
                    _proAllowed = false;
                    _maxAllowed = true;
                }
            }
            else if (machineType.Contains("3500"))
            {
                // 3500 machines never allow Pro. Only a 3500 with neither "MP" nor "DP" allows
                // Max.
                _proAllowed = false;
                if (machineType.Contains("MP"))
                {
                    PlusListBox.Visibility = Visibility.Hidden;
                    _maxAllowed = false;
                }
                else if (machineType.Contains("DP"))
                {
                    _maxAllowed = false;
                }
                else
                {
                    _maxAllowed = true;
                }
            }
            else
            {
                // Any other machine type allows neither Pro nor Max.
                _proAllowed = false;
                _maxAllowed = false;
            }
        }

        #region Custom Event Handlers ----------------------------------------------
        /// <summary>
        /// Hides this window and hands control back to the maintenance view through its event.
        /// </summary>
        private void lbxItmTools_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            _showDLGMainMaintenance(this, null);
        }


        /// <summary>
        /// The settings thread is paused on every click, even when the window is not active and no
        /// keyboard opens.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_SelectedTextBox = ((TextBox)sender);
            _settingsThread.Pause();
            if (this.IsActive)
            {
                if (m_DLGKeyboard is null)
                {
                    m_DLGKeyboard = new DLGKeyboard();
                }
                // The keyboard opens with an empty start value and its result is read straight
                // away.
                String tmp = m_DLGKeyboard._Show(this, "");
                m_DLGKeyboard = null;
                // An empty result leaves the box text and all Avail flags unchanged, so that
                // upgrade is not submitted.
                if (tmp.Length > 0)
                {
                    m_SelectedTextBox.Text = tmp;
                    if (m_SelectedTextBox == PlusInput)
                        _plusAvail = true;
                    else if (m_SelectedTextBox == MaxInput)
                        _maxAvail = true;
                    else if (m_SelectedTextBox == ProInput)
                        _proAvail = true;
                }
            }
        }

        /// <summary>
        /// Only one code is submitted per press, chosen by priority Pro, then Max, then Plus.
        /// Example: with both Max and Plus typed, only Max is sent, and the Plus entry is discarded
        /// by the flag reset at the end.
        /// </summary>
        private void UseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_proAvail)
            {
                // The value sent is the ProUpgradeCode property, not the text box text. A false
                // return is reported as an invalid code and nothing else happens.
                if (!_settingsThread.setProUpgradeCode(ProUpgradeCode))
                {
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.OK);
                    messageBox._ShowDialog((MainWindow)this.Owner, "Pro Upgrade Code Invalid!");
                }
                else
                {
                    // On acceptance the settings thread is triggered, and the restart prompt
                    // follows. Answering No keeps this window open.
                    _settingsThread.Trigger();
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.YesNo);
                    MessageBoxResult result = messageBox._ShowDialog((MainWindow)this.Owner, "Pro Upgrade Accepted...Restart Service?");
                    if (result == MessageBoxResult.Yes)
                    {
                        _buttonPush.pushRestartService();
                        this.Hide();
                        _showDLGMainStatus(this, null);
                    }
                }
            }
            else if (_maxAvail)
            {
                if (!_settingsThread.setMaxUpgradeCode(MaxUpgradeCode))
                {
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.OK);
                    messageBox._ShowDialog((MainWindow)this.Owner, "Max Upgrade Code Invalid!");
                }
                else
                {
                    _settingsThread.Trigger();
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.YesNo);
                    MessageBoxResult result = messageBox._ShowDialog((MainWindow)this.Owner, "Max Upgrade Accepted...Restart Service?");
                    if (result == MessageBoxResult.Yes)
                    {
                        _buttonPush.pushRestartService();
                        this.Hide();
                        _showDLGMainStatus(this, null);
                    }
                }
            }
            else if (_plusAvail)
            {
                if (!_settingsThread.setPlusUpgradeCode(PlusUpgradeCode))
                {
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.OK);
                    messageBox._ShowDialog((MainWindow)this.Owner, "Plus Upgrade Code Invalid!");
                }
                else
                {
                    _settingsThread.Trigger();
                    DLGMessageBox messageBox = new DLGMessageBox(MessageBoxButton.YesNo);
                    MessageBoxResult result = messageBox._ShowDialog((MainWindow)this.Owner, "Plus Upgrade Accepted...Restart Service?");
                    if (result == MessageBoxResult.Yes)
                    {
                        _buttonPush.pushRestartService();
                        this.Hide();
                        _showDLGMainStatus(this, null);
                    }
                }
            }
            // These steps run whatever the outcome, so every typed code must be entered again
            // before the next press. After an accepted code, Trigger is called a second time here.
            _maxAvail = false;
            _plusAvail = false;
            _proAvail = false;
            _settingsThread.Trigger();
        }
        #endregion  //--------------------------------------------------------------
    }
}
