/*
 * Shows and edits the mail settings: SMTP server and port, primary and secondary DNS, account name
 * and password, and TLS. It keeps them in step with the `SettingsThread` singleton. Values arrive
 * as settings-thread events that may fire off the UI thread; each handler re-posts itself to the
 * dispatcher and then sets a property that raises `PropertyChanged`. Tapping a text or password
 * box pauses the settings thread and opens the on-screen keyboard, whose returned text replaces
 * the field. The Use button pushes the fields back through the thread's setters and finishes with
 * `Trigger`.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Net;
namespace SharkGUI
{
    public partial class DLGAlertsMachineEmail : Window, INotifyPropertyChanged
    {
    

        #region Events
        // create Event Hanlder
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGAlertsEvent;
        #endregion Events
        /// <summary>
        /// Holds the keyboard dialog only while an edit is under way; it is cleared as soon as the
        /// keyboard's `_Show` returns.
        /// </summary>
        private DLGKeyboard m_DLGKeyboard;
        /// <summary>
        /// The last text box or password box tapped, taken from the click's sender.
        /// </summary>
        private TextBox m_SelectedTextBox;
        private PasswordBox m_SelectedPasswordBox;
        #region PrivateMembers
        #region private member
        /// <summary>
        /// These defaults are shown until the settings thread reports real values. The port is kept
        /// as text and turned into a number only when it is sent.
        /// </summary>
        private string _SMTPServer = "10.10.10.10";
        private string _SMTPPort = "2000";
        private string _DNSServer = "10.10.10.10";
        private string _DNSSecServer = "10.10.10.10";
        private string _UserEmail = "User@Here.com";
        private string _UserName = "User";
        private string _UserPassword = "Password";
        #endregion private member
        /// <summary>
        /// The `SettingsThread.Instance` object: its events feed this window, and its setters and
        /// `Trigger` receive the edits.
        /// </summary>
        private SettingsThread    _settingsThread;
        #endregion PrivateMembers

        #region Constructor

        public DLGAlertsMachineEmail()
        {
            InitializeComponent();
            _settingsThread = SettingsThread.Instance; //Create the instance

            #region Register Event Handlers
            // Each setting has its own event. The SMTP port and TLS events carry an integer; the
            // others carry text.
            _settingsThread.dns1Recieved += new MessageRecievedDelegate(_settingsThread_dns1Recieved);
            _settingsThread.dns2Recieved += new MessageRecievedDelegate(_settingsThread_dns2Recieved);
            _settingsThread.smtpServerRecieved += new MessageRecievedDelegate(_settingsThread_smtpServerRecieved);
            _settingsThread.smtpPortRecieved += new IntegerRecievedDelegate(_settingsThread_smtpPortRecieved);
            _settingsThread.adminEmailRecieved += new MessageRecievedDelegate(_settingsThread_adminEmailRecieved);
            _settingsThread.adminUserRecieved += new MessageRecievedDelegate(_settingsThread_adminUserRecieved);
            _settingsThread.adminPasswordRecieved += new MessageRecievedDelegate(_settingsThread_adminPasswordRecieved);
            _settingsThread.smtpTLSRecieved += new IntegerRecievedDelegate(_settingsThread_smtpTLSRecieved);

            this.sldBtnUseTLSOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnUseTLSOn_ButtonOnStateChanged);

            #endregion Register Event Handlers
        }

        #endregion Constructor

        #region Window Slide Display and Fade out

        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;

            Top = Win.Top + (Win.MainGrid.RowDefinitions[0].ActualHeight);
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            // Re-assigning the stored password copies it into `txtPassword`, so the box shows the
            // current value every time the window opens.
            UserPassword = _UserPassword;

            Show();
        }
        #endregion Window Slide Display and Fade out

        #region public properites
        /// <summary>
        /// Each setter stores the value and raises `PropertyChanged` with the property's name. A
        /// binding refreshes only if that string matches the name it listens for.
        /// </summary>
        public string SMTPServer
        {
            get { return _SMTPServer; }
            set { _SMTPServer = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SMTPServer")); }
        }
        public string SMTPPort
        {
            get { return _SMTPPort; }
            set { _SMTPPort = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SMTPPort")); }
        }
        public string DNSServer
        {
            get { return _DNSServer; }
            set { _DNSServer = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("DNSServer")); }
        }
        public string DNSSecServer
        {
            get { return _DNSSecServer; }
            set { _DNSSecServer = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("DNSSecServer")); }
        }
        public string UserEmail
        {
            get { return _UserEmail; }
            set { _UserEmail = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserEmail")); }
        }
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserName")); }
        }
        public string UserPassword
        {
            get { return _UserPassword; }
            
            // Unlike the other setters, this one also writes `txtPassword` directly, because
            // `PasswordBox.Password` cannot be the target of a data binding.
            set { _UserPassword = value; txtPassword.Password = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserPassword")); }
        }

        /// <summary>
        /// There is no backing field and no `PropertyChanged` here: the flag is the TLS slider's
        /// state itself.
        /// </summary>
        public bool useTLS
        {
            get { return sldBtnUseTLSOn.OnState; }
            set { sldBtnUseTLSOn.OnState = value; }
        }
        #endregion public properites

        #region Event Handlers
        #region //Settings thread events
        /// <summary>
        /// When called off the UI thread, `CheckAccess` is false. `BeginInvoke` then queues this
        /// same handler with the same arguments on the window's dispatcher and returns, and the
        /// queued call passes the check and updates the property. The update is asynchronous, so
        /// the value appears after the sender has moved on.
        /// </summary>
        void _settingsThread_smtpServerRecieved(object sender, StringEventArgs eventArgs)
        {
            if (this.Dispatcher.CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_smtpServerRecieved), sender, eventArgs); return;
            }
            this.SMTPServer = eventArgs.Text;
        }

        void _settingsThread_smtpPortRecieved(object sender, IntEventArgs eventArgs)
        {
            if (this.Dispatcher.CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_smtpPortRecieved), sender, eventArgs); return;
            }
            // The integer is turned into decimal text, e.g. 25 becomes "25", to match the
            // text-typed `SMTPPort` property.
            this.SMTPPort = eventArgs.Value.ToString();
        }

        void _settingsThread_dns1Recieved(object sender, StringEventArgs eventArgs)
        {
            // The window's own `CheckAccess` checks the same dispatcher as
            // `this.Dispatcher.CheckAccess` above.
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_dns1Recieved), sender, eventArgs); return;
            }
            string DNSAddr = eventArgs.Text;
            IPAddress dns1;
            // Text that is not an address keeps the value shown before. A successful parse is
            // turned back into the normalised dotted string.
            if (IPAddress.TryParse(DNSAddr, out dns1))
                this.DNSServer = dns1.ToString();
        }

        void _settingsThread_dns2Recieved(object sender, StringEventArgs eventArgs)
        {
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_dns2Recieved), sender, eventArgs); return;
            }
            string DNSAddr = eventArgs.Text;
            IPAddress dns2;
            // Same handling as the primary DNS: text that does not parse as an address leaves
            // `DNSSecServer` unchanged.
            if (IPAddress.TryParse(DNSAddr, out dns2))
                this.DNSSecServer = dns2.ToString();
        }
        void _settingsThread_adminEmailRecieved(object sender, StringEventArgs eventArgs)
        {
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminEmailRecieved), sender, eventArgs); return;
            }
            // The address is stored as received, with no format check.
            this.UserEmail = eventArgs.Text;
        }

        void _settingsThread_adminUserRecieved(object sender, StringEventArgs eventArgs)
        {
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminUserRecieved), sender, eventArgs); return;
            }
            this.UserName = eventArgs.Text;
        }

        void _settingsThread_adminPasswordRecieved(object sender, StringEventArgs eventArgs)
        {
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminPasswordRecieved), sender, eventArgs); return;
            }
            // Going through the `UserPassword` property updates the field, the password box and
            // `PropertyChanged` together.
            this.UserPassword = eventArgs.Text;
        }


        void _settingsThread_smtpTLSRecieved(object sender, IntEventArgs eventArgs)
        {
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_smtpTLSRecieved), sender, eventArgs); return;
            }
            // Only the value 1 turns TLS on. 0 or any other number, such as 2 or -1, turns it off.
            if (eventArgs.Value == 1)
            {
                this.useTLS = true;
            }
            else
            {
                this.useTLS = false;
            }
        }
        #endregion //Settings event handlers
        #region //GUI event handlers
        private void lbxItmAlerts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window is hidden rather than closed so `_Show` can reopen it. The event is
            // raised without a null check, so it needs a subscriber.
            Hide();
            this.ShowDLGAlertsEvent(this, null);
        }

        /// <summary>
        /// Selected the Address Textbox for keyboard input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast expects a `TextBox` sender; any other sender type fails here with an
            // `InvalidCastException`.
            m_SelectedTextBox = ((TextBox)sender);
            // The settings thread is paused even when the window is not active and no keyboard
            // opens.
            _settingsThread.Pause();
            // Only a window that is currently active opens the keyboard.
            if (this.IsActive == true)
            {
                m_DLGKeyboard = new DLGKeyboard();

                // The keyboard receives the current text, and the string its `_Show` returns
                // replaces the box's `Text`.
                m_SelectedTextBox.Text = m_DLGKeyboard._Show(this, m_SelectedTextBox.Text);
                m_DLGKeyboard = null;
            }
        }
        /// <summary>
        /// Selected the txtPassword Textbox for keyboard input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_SelectedPasswordBox = ((PasswordBox)sender);
            _settingsThread.Pause();
            if (this.IsActive == true)
            {
                m_DLGKeyboard = new DLGKeyboard();
                // The keyboard starts from the box's current password. The result goes through
                // `UserPassword`, so the stored value and the box change together.
                UserPassword = m_DLGKeyboard._Show(this, m_SelectedPasswordBox.Password);
                m_DLGKeyboard = null;
            }
        }

        private void lstbxTestEmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            return;
        }

        private void sldBtnUseTLSOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        /// <summary>
        /// Sends every setting except the e-mail address to the settings thread and then triggers
        /// it to apply them. The secondary DNS value is sent as it was last stored.
        /// </summary>
        private void UseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _settingsThread.setSMTPServer(SMTPServer);
            // A port text that is not a whole number is not sent, so the printer keeps its port;
            // the later settings are still sent.
            int port;
            if (int.TryParse(SMTPPort, out port))
                _settingsThread.setSMTPPort(port);
            // Both DNS addresses go in one call, in primary-then-secondary order.
            _settingsThread.setDNSParams(DNSServer, DNSSecServer);
            // The TLS flag is read from the slider at the moment of the click.
            _settingsThread.setTLS(useTLS);
            _settingsThread.setAdminUserName(UserName);
            _settingsThread.setAdminUserPassword(UserPassword);
            // `Trigger` is called after every setter.
            _settingsThread.Trigger();

            return;
        }

        #endregion GUI Event Handlers

        #endregion Event Handlers
    }
}
