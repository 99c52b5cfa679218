/*
 * Shows and edits the alert email settings: one address plus four on/off alerts for build start,
 * build complete, build abort and low material. The shared SettingsThread sends values through
 * events, and each handler re-queues itself on the dispatcher thread before writing a property.
 * The options integer is split across four slider buttons, which alone hold those flags. The Use
 * button packs the buttons back into an integer, sends it with the address, then calls Trigger.
 * Touching a slider or an input box first calls Pause on the settings thread, and text is entered
 * through a DLGKeyboard whose returned string replaces the value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JalnoRia;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGAlertsUserInfo.xaml
    /// </summary>
    public partial class DLGAlertsUserInfo : Window, INotifyPropertyChanged  
    {
        public event ShowDLGEventHandler ShowDLGAlertsEvent;
        public event ShowDLGEventHandler ShowDLGAlertsUserEmailEvent;
        public event ShowDLGIntEventHandler ShowDLGAlertsUserInfoEvent;
        public event PropertyChangedEventHandler PropertyChanged;
        public event SliderButtonEventHandler ToggleOnStateChanged;
        /// <summary>
        /// There is no backing field: the getter returns the slider button's current OnState and
        /// the setter moves the button. The other three alert flags below work the same way.
        /// </summary>
        public bool PrintStartEmail
        {
            get
            {
                return sldBtnPrintStartEmailOn.OnState;
            }
            set
            {
                sldBtnPrintStartEmailOn.OnState = value;
            }
        }
        public bool PrintCompleteEmail
        {
            get
            {
                return sldBtnPrintCompleteEmailOn.OnState;
            }
            set
            {
                sldBtnPrintCompleteEmailOn.OnState = value;
            }
        }
        public bool PrintAbortEmail
        {
            get
            {
                return sldBtnPrintAbortEmailOn.OnState;
            }
            set
            {
                sldBtnPrintAbortEmailOn.OnState = value;
            }
        }
        public bool LowMaterialEmail
        {
            get
            {
                return sldBtnLowMaterialEmailOn.OnState;
            }
            set
            {
                sldBtnLowMaterialEmailOn.OnState = value;
            }
        }

        private ObservableCollection<UserListBoxItem> _LstBxItem = new ObservableCollection<UserListBoxItem>();

        /// <summary>
        /// A keyboard is created on each tap and the reference is cleared right after use, so no
        /// keyboard instance is carried from one tap to the next.
        /// </summary>
        private DLGKeyboard m_DLGKeyboard;
        private TextBox m_SelectedTextBox;
        private PasswordBox m_SelectedPasswordBox;

        private SettingsThread _settingsThread;

        private string _Name;
        private string _Email;
        /// <summary>
        /// Starting value handed to the keyboard as its initial text, until a keyboard edit or a
        /// received password replaces it.
        /// </summary>
        private string _UserPassword = "Password";

        /// <summary>
        /// Subscribes to the settings singleton for the address and the options integer, and to
        /// each fixed slider button so that a user toggle pauses the settings thread.
        /// </summary>
        public DLGAlertsUserInfo()
        {
            InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            _settingsThread.adminEmailRecieved += this._settingsThread_adminEmailRecieved;
            _settingsThread.emailOptionsRecieved += new IntegerRecievedDelegate(_settingsThread_emailOptionsRecieved);
            sldBtnPrintStartEmailOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintStartEmailOn_ButtonOnStateChanged);
            sldBtnPrintCompleteEmailOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintCompleteEmailOn_ButtonOnStateChanged);
            sldBtnPrintAbortEmailOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintAbortEmailOn_ButtonOnStateChanged);
            sldBtnLowMaterialEmailOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnLowMaterialEmailOn_ButtonOnStateChanged);
        }

        /// <summary>
        /// Places the window over the owner's second grid row: same left edge and width as the
        /// owner, top just below row 0, and the height of row 1. For an owner at Top 100 with rows
        /// 60 and 500 high, the window sits at Top 160 and is 500 high.
        /// </summary>
        public void _Show(MainWindow Win, UserData user)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            Show();
        }

        /// <summary>
        /// Same placement as the UserData overload, driven only by the owner's position and grid
        /// row heights.
        /// </summary>
        public void _Show(MainWindow Win, int index)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            Show();
        }

        private void lbxItmAlertsUserEmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides rather than closes, so the same instance can be shown again. It then raises
            // ShowDLGAlertsEvent with null arguments; the event is invoked without a null check,
            // so it needs a subscriber.
            Hide();
            ShowDLGAlertsEvent(this, null);
        }

        /// <summary>
        /// Pauses the settings thread, then writes the button's reported state back through the
        /// property onto the same button. The three handlers below follow the same pattern for
        /// their own buttons.
        /// </summary>
        void sldBtnPrintStartEmailOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            _settingsThread.Pause();
            PrintStartEmail = OnState;
        }

        void sldBtnPrintCompleteEmailOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            _settingsThread.Pause();
            PrintCompleteEmail = OnState;
        }

        void sldBtnPrintAbortEmailOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            _settingsThread.Pause();
            PrintAbortEmail = OnState;
        }

        void sldBtnLowMaterialEmailOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            _settingsThread.Pause();
            LowMaterialEmail = OnState;
        }

        public string userName
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
                // PropertyChanged is invoked directly, so at least one subscriber must exist
                // whenever any of these three setters runs. The name passed matches the property,
                // so bindings on it refresh.
                PropertyChanged(this, new PropertyChangedEventArgs("userName"));
         
            }
        }

        public string userEmail
        {
            get
            {
                return _Email;
            }

            set
            {
                _Email = value;
                PropertyChanged(this, new PropertyChangedEventArgs("userEmail"));

            }
        }

        public string UserPassword
        {
            get
            {
                return _UserPassword;
            }

            set
            {
                _UserPassword = value;
                PropertyChanged(this, new PropertyChangedEventArgs("UserPassword"));

            }
        }

        /// <summary>
        /// Builds one list row for an alert. The template is picked by the row's position, and the
        /// grid has a 0-wide spacer column, a 340-wide description label and a 100-wide slider
        /// button whose start state comes from the user's flag for that alert.
        /// </summary>
        UserListBoxItem createListBoxItem(LISTLOCATION loc, UserData user, AlertsEnum alert)
        {
            UserListBoxItem item = new UserListBoxItem();
            item.Alert = alert;
            switch (loc)
            {
                case LISTLOCATION.FIRST:
                    item.Template = (ControlTemplate)FindResource("TopListBoxItemTemplate");
                    break;
                case LISTLOCATION.LAST:
                    item.Template = (ControlTemplate)FindResource("BottomListBoxItemTemplate");
                    break;
                case LISTLOCATION.MIDDLE:
                    item.Template = (ControlTemplate)FindResource("MiddleListBoxItemTemplate");
                    break;
                // Any other location keeps the item's default template.
                default:
                    break;
            }
            
            var grid = new Grid();
            grid.Height = 50;
            var c1 = new ColumnDefinition();
            c1.Width = new GridLength(0);
            var c2 = new ColumnDefinition();
            c2.Width = new GridLength(340);
            var c3 = new ColumnDefinition();
            c3.Width = new GridLength(100);
            grid.ColumnDefinitions.Add(c1);
            grid.ColumnDefinitions.Add(c2);
            grid.ColumnDefinitions.Add(c3);

            var lbl = new Label();
            lbl.VerticalAlignment = VerticalAlignment.Center;
            lbl.HorizontalAlignment = HorizontalAlignment.Left;
            lbl.FontStyle = FontStyles.Italic;
            lbl.FontSize = 18;
            Thickness m = lbl.Margin;
            m.Left = 10;
            lbl.Margin = m;
            // Shows the enum's DescriptionAttribute text, or the member name when the member has
            // none.
            lbl.Content = alert.Description();
            Grid.SetColumn(lbl, 1);
            grid.Children.Add(lbl);

            var btn = new SliderButton();
            btn.Name = "sldBtn" + alert.ToString();
            btn.VerticalAlignment = VerticalAlignment.Center;
            // getAlert reads a dictionary that UserData fills with every declared AlertsEnum
            // member, so a declared alert is always found.
            btn.OnState = user.getAlert(alert);
            // Tag points back at the row, so Toggle_ButtonOnStateChanged can recover the alert
            // from the sender.
            btn.Tag = item;
            btn.ButtonOnStateChanged += new SliderButtonEventHandler(Toggle_ButtonOnStateChanged);
            item.SliderButton = btn;
            Grid.SetColumn(btn, 2);
            grid.Children.Add(btn);

            item.Content = grid;
            return item;
        }

        void UserEmail_UpdateInfo(object sender)
        {
            // When called off the dispatcher thread, it queues itself with the same argument
            // through BeginInvoke, which returns without waiting, and then stops.
            if(false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new UpdateQueueEventHandler(UserEmail_UpdateInfo), new object[] { sender});
                return;
            }
        }

        /// <summary>
        /// Remembers the tapped box and pauses the settings thread. Only while this window is
        /// active does it open a fresh DLGKeyboard seeded with the box text and put the returned
        /// string into the box.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_SelectedTextBox = (TextBox)sender;
            _settingsThread.Pause();
            if (IsActive)
            {
                if (null == m_DLGKeyboard)
                {
                    m_DLGKeyboard = new DLGKeyboard();
                }

                m_SelectedTextBox.Text = m_DLGKeyboard._Show(this, m_SelectedTextBox.Text);

                // Dropping the reference makes the next tap build a new keyboard.
                m_DLGKeyboard = null;
            }
        }

        void Toggle_ButtonOnStateChanged(object sender, bool OnState)
        {
            _settingsThread.Pause();
            // Maps the sender back to its alert through the Tag set in createListBoxItem; a sender
            // without that Tag would fail the casts.
            AlertsEnum alert = ((UserListBoxItem)((SliderButton)sender).Tag).Alert;
        }

        void _settingsThread_adminEmailRecieved(object sender, StringEventArgs eventArgs)
        {
            // Events come from the settings thread. Off the dispatcher thread, the handler
            // re-queues itself with the same sender and arguments and returns, so the property is
            // only written on the UI thread, where its PropertyChanged can update bindings.
            if (false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminEmailRecieved), new object[] { sender, eventArgs });
                return;
            }

            userEmail = eventArgs.Text;
        }

        /// <summary>
        /// Same dispatcher hand-off as the email handler, writing the name.
        /// </summary>
        void _settingsThread_adminUserRecieved(object sender, StringEventArgs eventArgs)
        {
            if (false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminUserRecieved), new object[] { sender, eventArgs });
                return;
            }

            userName = eventArgs.Text;
        }

        /// <summary>
        /// Same hand-off, writing the password value that PasswordBox_PreviewMouseLeftButtonDown
        /// later gives the keyboard as its initial text.
        /// </summary>
        void _settingsThread_adminPasswordRecieved(object sender, StringEventArgs eventArgs)
        {
            if (false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_adminPasswordRecieved), new object[] { sender, eventArgs });
                return;
            }

            UserPassword = eventArgs.Text;
        }

        void _settingsThread_emailOptionsRecieved(object sender, IntEventArgs eventArgs)
        {
            if (false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_settingsThread_emailOptionsRecieved), new object[] { sender, eventArgs });
                return;
            }

            // Each alert is on when its flag bit is set. For options equal to BUILD_START combined
            // with LOW_CARTRIDGE, start and low material turn on while complete and abort turn
            // off.
            int options = eventArgs.Value;
            PrintStartEmail =       (options & (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_START) > 0;
            PrintCompleteEmail =    (options & (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_COMPLETE) > 0;
            PrintAbortEmail =       (options & (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_ABORT) > 0;
            LowMaterialEmail =      (options & (int)JalnoRiaEnums.EMAIL_OPTIONS.LOW_CARTRIDGE) > 0;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnAddUser_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sends the address, then the options, and only then calls Trigger, so both values are
            // in place before the settings thread is triggered.
            _settingsThread.setAdminEmail(userEmail);
            // Reverses the decoding in _settingsThread_emailOptionsRecieved. With only complete
            // and abort on, options becomes BUILD_COMPLETE | BUILD_ABORT; a received value
            // round-trips with only these four bits kept.
            int options = 0;
            if (PrintStartEmail)
            {
                options |= (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_START;
            }
            if (PrintCompleteEmail)
            {
                options |= (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_COMPLETE;
            }
            if (PrintAbortEmail)
            {
                options |= (int)JalnoRiaEnums.EMAIL_OPTIONS.BUILD_ABORT;
            }
            if (LowMaterialEmail)
            {
                options |= (int)JalnoRiaEnums.EMAIL_OPTIONS.LOW_CARTRIDGE;
            }
            _settingsThread.setEmailOptions(options);
            _settingsThread.Trigger();
        }

        /// <summary>
        /// Same keyboard flow as the text box, but the result goes to UserPassword rather than into
        /// the box itself.
        /// </summary>
        private void PasswordBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_SelectedPasswordBox = (PasswordBox)sender;
            _settingsThread.Pause();
            if (IsActive)
            {
                if (null == m_DLGKeyboard)
                {
                    m_DLGKeyboard = new DLGKeyboard();
                }

                UserPassword = m_DLGKeyboard._Show(this, UserPassword);

                m_DLGKeyboard = null;
            }
        }

        /// <summary>
        /// Sends a test email and reports the outcome: a status above zero counts as success, zero
        /// or below as failure. Owner is cast to MainWindow, so the window must have been shown
        /// through _Show.
        /// </summary>
        private void lstbxTestEmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ButtonHandler buttonHandler = new ButtonHandler();
            int status = buttonHandler.pushSendTestEmail();
            var dlg = new DLGMessageBox((MessageBoxButton.OK));
            if (status > 0)
            {
                dlg._ShowDialog((MainWindow)Owner, "Email succesfully sent!");
            }
            else
            {
                dlg._ShowDialog((MainWindow)Owner, "Email failed to send!");
            }
        }
    }
}
