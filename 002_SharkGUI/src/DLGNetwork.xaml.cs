/*
 * Shows and edits the device's network settings: host name, IP address, subnet, gateway, two DNS
 * servers and whether addressing is dynamic or static. Values arrive as events from the shared
 * SettingsThread instance. Each handler moves onto the UI thread and stores the value in a
 * dependency property, or in Configuration, which raises PropertyChanged. Touching a text box
 * pauses the settings thread and opens an on-screen keyboard. The Use button sends the edited
 * values back, pushes a restart and calls Trigger; leaving for the main settings dialog also calls
 * Trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.ComponentModel;
using System.Windows.Input;


namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGNetwork.xaml
    /// </summary>
    public partial class DLGNetwork : Window, INotifyPropertyChanged
    {
        #region private variables
        /// <summary>
        /// Reference to the SettingsThread singleton, the same instance the system status dialog
        /// subscribes to.
        /// </summary>
        private SettingsThread _settingsThread;
        /// <summary>
        /// Created for a single edit and set back to null once that edit returns, so
        /// Window_IsVisibleChanged only closes a keyboard that is still referenced.
        /// </summary>
        private DLGKeyboard m_DLGKeyboard;
        /// <summary>
        /// Text box whose text is replaced by the keyboard's result.
        /// </summary>
        TextBox m_SelectedTextBox;
        #endregion

        #region public variables

        #region event hanlding declarations
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised with null event args right after this window hides itself, so handlers must not
        /// read the args.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainSettingsEvent;
        /// <summary>
        /// Raised on the UI thread after HostName is updated, passing the stored name on to
        /// subscribers.
        /// </summary>
        public event MessageRecievedDelegate hostnameRecieved;
        #endregion

        #region dependancy properties
        /// <summary>
        /// The default is read from the COMPUTERNAME environment variable once, when the property
        /// is registered, and stays in place until the settings thread reports a name.
        /// </summary>
        public static DependencyProperty _HostNameProperty = DependencyProperty.Register("HostName",
                                                                        typeof(string),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(Environment.GetEnvironmentVariable("COMPUTERNAME")));
        public string HostName
        {
            get { return (string)GetValue(_HostNameProperty); }
            set { SetValue(_HostNameProperty, value); }

        }

        /// <summary>
        /// Registered under the name "_IPAddress", matching the CLR wrapper, so bindings must use
        /// that exact name. The default is a fixed address shown until the device reports one.
        /// </summary>
        public static DependencyProperty _IPAddressProperty = DependencyProperty.Register("_IPAddress",
                                                                        typeof(IPAddress),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(new IPAddress(new byte[]{10, 2, 0, 111})));
        public IPAddress _IPAddress
        {
            get { return (IPAddress)GetValue(_IPAddressProperty); }
            set { SetValue(_IPAddressProperty, value); }
        }

        public static DependencyProperty SubnetProperty = DependencyProperty.Register("Subnet",
                                                                        typeof(IPAddress),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(new IPAddress(new byte[]{255, 255, 0, 0})));
        public IPAddress Subnet
        {
            get { return (IPAddress)GetValue(SubnetProperty); }
            set { SetValue(SubnetProperty, value); }
        }

        public static DependencyProperty GatewayProperty = DependencyProperty.Register("Gateway",
                                                                        typeof(IPAddress),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(new IPAddress(new byte[] {10, 2, 0, 1})));
        public IPAddress Gateway
        {
            get { return (IPAddress)GetValue(GatewayProperty); }
            set { SetValue(GatewayProperty, value); }
        }

        /// <summary>
        /// The field is named DNS_ServerProperty but registers as "PrimaryDNS", and bindings use
        /// the registered name.
        /// </summary>
        public static DependencyProperty DNS_ServerProperty = DependencyProperty.Register("PrimaryDNS",
                                                                        typeof(IPAddress),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(new IPAddress(new byte[] {208, 67, 220, 220})));
        public IPAddress PrimaryDNS
        {
            get { return (IPAddress)GetValue(DNS_ServerProperty); }
            set { SetValue(DNS_ServerProperty, value); }
        }

        public static DependencyProperty SecondaryDNSProperty = DependencyProperty.Register("SecondaryDNS",
                                                                        typeof(IPAddress),
                                                                        typeof(DLGNetwork),
                                                                        new PropertyMetadata(new IPAddress(new byte[]{208, 67, 220, 220})));
        public IPAddress SecondaryDNS
        {
            get { return (IPAddress)GetValue(SecondaryDNSProperty); }
            set { SetValue(SecondaryDNSProperty, value); }
        }
        #endregion

        NETWORKCONFIG m_Config;
        /// <summary>
        /// Set by the DHCP event and the mode picker. The Use button reads it to choose between
        /// sending static parameters and enabling DHCP.
        /// </summary>
        public NETWORKCONFIG Configuration
        {
            get
            {
                return m_Config;
            }
            set
            {
                m_Config = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Configuration"));
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to seven settings-thread events and then starts the thread; the handlers can
        /// fire off the UI thread, which is why each one checks the dispatcher.
        /// </summary>
        public DLGNetwork()
        {
            InitializeComponent();

            if (_settingsThread == null)
            {
                _settingsThread = SettingsThread.Instance;
                _settingsThread.dhcpRecieved += _settingsThread_dhcpRecieved;
                _settingsThread.hostnameRecieved += _settingsThread_HostNameRecieved;
                _settingsThread.ipRecieved += _settingsThread_IPAddressRecieved;
                _settingsThread.subnetRecieved += _settingsThread_SubnetRecieved;
                _settingsThread.gatewayRecieved += _settingsThread_GatewayRecieved;
                _settingsThread.dns1Recieved += _settingsThread_dns1Recieved;
                _settingsThread.dns2Recieved += _settingsThread_dns2Recieved;

                _settingsThread.Start();
            }
        }

        #region public methods

        /// <summary>
        /// Positions this window below the main window's first grid row, sized to the second row
        /// and to the main window's width, so it covers that content area.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            (TitleGrid.ColumnDefinitions.ElementAt(1)).Width = new GridLength(Win.ActualWidth - ((TitleGrid.ColumnDefinitions.ElementAt(0)).Width.Value + (TitleGrid.ColumnDefinitions.ElementAt(2)).Width.Value + 10));
            Show();
        }
        public void _Hide()
        {
            Hide();
        }
        #endregion

        #region register event handlers
        private void _settingsThread_dhcpRecieved(object sender, IntEventArgs eventArgs)
        {
            // Settings-thread events arrive on another thread. BeginInvoke posts the same handler
            // to the UI thread without blocking the sender, and the early return stops the body
            // from running twice.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_dhcpRecieved), sender, eventArgs);
                return;
            }
            // A value of 1 selects Dynamic. Any other value selects Static and also hides
            // lbxItmConfig. Both branches enable all five setting lists.
            if (eventArgs.Value == 1)
            {
                Configuration = NETWORKCONFIG.Dynamic;
                lstboxIPAddress.IsEnabled = true;
                lstboxSubnet.IsEnabled = true;
                lstboxGateway.IsEnabled = true;
                lstboxDNSServer.IsEnabled = true;
                lstboxSecDNSServer.IsEnabled = true;
            }
            else
            {
                lbxItmConfig.Visibility = Visibility.Hidden;
                Configuration = NETWORKCONFIG.Static;
                lstboxIPAddress.IsEnabled = true;
                lstboxSubnet.IsEnabled = true;
                lstboxGateway.IsEnabled = true;
                lstboxDNSServer.IsEnabled = true;
                lstboxSecDNSServer.IsEnabled = true;
            }
        }

        private void _settingsThread_HostNameRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_HostNameRecieved), sender, eventArgs);
                return;
            }

            // HostName is stored first, so the event below carries the value now held by the
            // dependency property.
            this.HostName = eventArgs.Text;

            hostnameRecieved(this, new StringEventArgs(HostName));
        }
        private void _settingsThread_IPAddressRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_IPAddressRecieved), sender, eventArgs);
                return;
            }

            string ipString = eventArgs.Text;

            // IPAddress.Parse throws FormatException for text that is not an address. The
            // exception is thrown on the UI thread through the dispatcher, not in the settings
            // thread. The subnet, gateway and DNS handlers below behave the same way.
            _IPAddress = IPAddress.Parse(ipString);
        }

        private void _settingsThread_SubnetRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_SubnetRecieved), sender, eventArgs);
                return;
            }

            string ipString = eventArgs.Text;

            Subnet = IPAddress.Parse(ipString);
        }

        private void _settingsThread_GatewayRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_GatewayRecieved), sender, eventArgs);
                return;
            }

            string ipString = eventArgs.Text;

            Gateway = IPAddress.Parse(ipString);
        }

        private void _settingsThread_dns1Recieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_dns1Recieved), sender, eventArgs);
                return;
            }

            string ipString = eventArgs.Text;

            PrimaryDNS = IPAddress.Parse(ipString);
        }

        private void _settingsThread_dns2Recieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_dns2Recieved), sender, eventArgs);
                return;
            }

            string ipString = eventArgs.Text;

            SecondaryDNS = IPAddress.Parse(ipString);
        }
        #endregion

        #region GUI events

        /// <summary>
        /// The order is: Trigger the settings thread, hide this window, then ask the subscriber to
        /// show the main settings dialog.
        /// </summary>
        private void lbxItmSettings_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _settingsThread.Trigger();
            Hide();
            ShowDLGMainSettingsEvent(this, null);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Text selection and mouse-down both run the same edit flow below.
        /// </summary>
        private void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The thread is paused even when the window is inactive and no keyboard opens. In this
            // window, the only later settings-thread calls after a pause are the Trigger calls on
            // leaving and on Use.
            _settingsThread.Pause();
            m_SelectedTextBox = (TextBox)sender;
            if (this.IsActive)
            {
                if (null == m_DLGKeyboard)
                {
                    m_DLGKeyboard = new DLGKeyboard();
                }
                // The keyboard's returned string replaces the text box text. The reference is then
                // cleared, so every edit gets a new keyboard.
                m_SelectedTextBox.Text = m_DLGKeyboard._Show(this, m_SelectedTextBox.Text);
                m_DLGKeyboard = null;
            }
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _settingsThread.Pause();
            m_SelectedTextBox = (TextBox)sender;
            if (this.IsActive)
            {
                if (null == m_DLGKeyboard)
                {
                    m_DLGKeyboard = new DLGKeyboard();
                }
                m_SelectedTextBox.Text = m_DLGKeyboard._Show(this, m_SelectedTextBox.Text);
                m_DLGKeyboard = null;
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a keyboard that is still referenced is closed, and only when this window
            // becomes hidden.
            if ((this.Visibility == Visibility.Hidden) && (null != m_DLGKeyboard))
            {
                m_DLGKeyboard.Close();
                m_DLGKeyboard = null;
            }
        }

        private void lbxItmConfig_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _settingsThread.Pause();
            DLGComboBox comboBox = new DLGComboBox();

            List<string> _list = new List<string>();
            _list.Add("Dynamic");
            _list.Add("Static");

            // The list order sets the mapping: index 0 gives Dynamic, 1 gives Static, and any
            // other result gives Unknown.
            int e_pick = comboBox._ShowDialog((MainWindow)this.Owner, _list);
            if(e_pick == 0)
            {
                Configuration = NETWORKCONFIG.Dynamic;
            }
            else if(e_pick == 1)
            {
                Configuration = NETWORKCONFIG.Static;
            }
            else
            {
                Configuration = NETWORKCONFIG.Unknown;
            }
        }

        private void UseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only Static sends explicit addresses. Every other value, Unknown included, takes the
            // DHCP branch. Either branch then pushes a restart and calls Trigger.
            if (Configuration == NETWORKCONFIG.Static)
            {
                // IPAddress.ToString gives the dotted form for IPv4 addresses, so the settings
                // thread receives plain address strings.
                _settingsThread.setNetworkParams(_IPAddress.ToString(),Subnet.ToString(),Gateway.ToString());
                _settingsThread.setDNSParams(PrimaryDNS.ToString(),SecondaryDNS.ToString());
                _settingsThread.setHostName(HostName);
            }
            else // DHCP
            {
                _settingsThread.setDHCP(true);
                _settingsThread.setHostName(HostName);
            }
            ButtonHandler btn = new ButtonHandler();
            btn.pushRestart();
            _settingsThread.Trigger();
        }
        #endregion
    }
}
