/*
 * Lists the e-mail alert recipients held by the `UserEmail` singleton and opens a per-user info
 * dialog when one is tapped. The constructor subscribes to `UpdateUsers` before calling
 * `Initialize(true)`, so an update raised during initialization still reaches the handler. Every
 * update clears and rebuilds the whole list on the UI thread through `DisplayUsers`. Each row is a
 * `UserListBoxItem` that records its own position; tapping it hides this window and raises
 * `ShowDLGAlertsUserInfoEvent` with that position.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

namespace SharkGUI
{
    #region UserListBoxItem Class

    /// <summary>
    /// A list row that also carries per-row data: its position, an alert kind, and references to
    /// its icons and slider, so handlers can reach them from the row. `Index` stays -1 until the
    /// row is placed in the list.
    /// </summary>
    class UserListBoxItem : ListBoxItem
    {
        int _Index = -1;
        AlertsEnum _Alert = AlertsEnum.ALERT_BUILD_ABORT;

        Image _StatusIcon;
        Image _ControlIcon;
        SliderButton _SliderButton;

        public int Index { get { return _Index; } set { _Index = value; } }
        public AlertsEnum Alert { get { return _Alert; } set { _Alert = value; } }
        public Image StatusIcon { get { return _StatusIcon; } set { _StatusIcon = value; } }
        public Image ControlIcon { get { return _ControlIcon; } set { _ControlIcon = value; } }
        public SliderButton SliderButton { get { return _SliderButton; } set { _SliderButton = value; } }
    }

    #endregion UserListBoxItem Class


    public partial class DLGAlertsUserEmail : Window
    {
        #region Events
        public event ShowDLGEventHandler ShowDLGAlertsEvent;
        public event ShowDLGIntEventHandler ShowDLGAlertsUserInfoEvent;
        #endregion


        #region private Properties

        #endregion private Properties

        #region Private Data
        UserEmail _UserEmail;
        /// <summary>
        /// The collection is the list box's `ItemsSource`, so `Clear` and `Add` notify the view
        /// directly. Like any bound `ObservableCollection`, it must only be changed on the UI
        /// thread.
        /// </summary>
        private ObservableCollection<UserListBoxItem> _LstBxItem = new ObservableCollection<UserListBoxItem>();

        #endregion Private Members


        #region Constructor

        public DLGAlertsUserEmail()
        {
            InitializeComponent();

            _UserEmail = UserEmail.Instance; //Create the instance
            _UserEmail.UpdateUsers += new UpdateUserEmailEventHandler(UserEmail_UpdateQueue);
            // The handler is already attached at this point, so any `UpdateUsers` raised by
            // `Initialize` rebuilds `_LstBxItem`.
            _UserEmail.Initialize(true);

            // The same collection object is bound, so rows added before this line also appear.
            lstbxMenu.ItemsSource = _LstBxItem;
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
            Show();
        }
        #endregion Window Slide Display and Fade out
        #region private functional members
        /// <summary>
        /// The rebuild picks a template by position: the first row gets the top template, the last
        /// gets the bottom, and the rest get the middle. With 3 users the rows are FIRST, MIDDLE,
        /// LAST; with 2, FIRST and LAST. With 1 user, that user matches the first branch and gets
        /// FIRST, even though it is also last.
        /// </summary>
        private void DisplayUsers()
        {
            _LstBxItem.Clear(); //Wipe the old list

            int cnt = 0;
            foreach (UserData user in _UserEmail)
            {
                // add each item to the listbox
                if (cnt == 0)
                {
                    _LstBxItem.Add(createListBoxItem(LISTLOCATION.FIRST, user));
                }
                else if (cnt == (_UserEmail.Count - 1))
                {
                    _LstBxItem.Add(createListBoxItem(LISTLOCATION.LAST, user));
                }
                else
                {
                    _LstBxItem.Add(createListBoxItem(LISTLOCATION.MIDDLE, user));
                }

                // The list is cleared and each row is appended, so `IndexOf` returns `cnt`. The
                // row's `Index` therefore matches the user's position in `_UserEmail`'s
                // enumeration order.
                _LstBxItem.Last().Index = _LstBxItem.IndexOf(_LstBxItem.Last());
                cnt++;
            }
        }

        /// <summary>
        /// Builds a row: a template chosen by location, a 400-wide grid holding a left-aligned
        /// panel with the status icon and the user's name, and a right-aligned arrow. Both images
        /// are tagged with the row so it can be found from either image. The default case leaves
        /// the template unset.
        /// </summary>
        private UserListBoxItem createListBoxItem(LISTLOCATION loc, UserData user)
        {
            UserListBoxItem lstbx = new UserListBoxItem();
            Image imgIcon;
            Uri imgIconSource;
            switch (loc)
            {
                case LISTLOCATION.FIRST:
                    // `FindResource` throws when the key is not found in this window's or the
                    // application's resources, so all three template keys must exist.
                    lstbx.Template = (ControlTemplate)this.FindResource("TopSelectListBoxItemTemplate");
                    break;
                case LISTLOCATION.LAST:
                    lstbx.Template = (ControlTemplate)this.FindResource("BottomSelectListBoxItemTemplate");
                    break;
                case LISTLOCATION.MIDDLE:
                    lstbx.Template = (ControlTemplate)this.FindResource("MiddleSelectListBoxItemTemplate");
                    break;
                default:
                    break;
            }
            // Every row gets the same handler, which finds its user through the row's `Index`.
            lstbx.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(NextMenu_MouseLeftButtonDown);

            Grid buttonGrid = new Grid();
            buttonGrid.Width = 400;
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            // status Icon
            imgIcon = new Image();
            // A pack URI loads an image compiled into the application. Every row starts with the
            // same status icon.
            imgIconSource = new Uri("pack://application:,,,/Images/status/PreBuild.png");
            imgIcon.Source = new BitmapImage(imgIconSource);
            imgIcon.Height = 20;
            imgIcon.Tag = lstbx;
            imgIcon.HorizontalAlignment = HorizontalAlignment.Left;
            imgIcon.Margin = new Thickness { Left = 5 };
            panel.Children.Add(imgIcon);
            lstbx.StatusIcon = imgIcon;
            /* Name of Email Recipent */
            Label lbl = new Label();
            lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            lbl.FontStyle = FontStyles.Italic;
            lbl.FontSize = 18;
            lbl.Content = user.Name;
            panel.Children.Add(lbl);

            // The panel and the arrow share one grid cell; only their left and right alignment
            // keeps them apart.
            buttonGrid.Children.Add(panel);
            // the next image
            imgIcon = new Image();
            imgIconSource = new Uri("pack://application:,,,/Images/arrowRight2.png");
            imgIcon.Source = new BitmapImage(imgIconSource);
            imgIcon.Height = 45;
            imgIcon.Tag = lstbx;
            imgIcon.HorizontalAlignment = HorizontalAlignment.Right;
            imgIcon.Margin = new Thickness { Right = 5 };
            buttonGrid.Children.Add(imgIcon);
            lstbx.ControlIcon = imgIcon;
            // add the panel to the List Box Item
            lstbx.Content = buttonGrid;

            return lstbx;

        }

        #endregion private methods


        #region Delegate

        #endregion

        #region Callbacks
        #endregion Callbacks


        #region GUI Event Handlers

        private void lbxItmAlerts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            // The window is hidden rather than closed so `_Show` can reopen it. The event needs a
            // subscriber, since it is raised without a null check.
            ShowDLGAlertsEvent(this, null);
        }

        #endregion GUI Event Handlers

        #region private Event Handlers
        private void UserEmail_UpdateQueue(object sender)
        {
            // An off-thread update re-queues this handler on the dispatcher, because the rebuild
            // changes the bound collection.
            if (CheckAccess() != true)
            {
                this.Dispatcher.BeginInvoke(new UpdateQueueEventHandler(UserEmail_UpdateQueue), sender); return;
            }

            // we have to update the user list here.
            DisplayUsers();


        }
        /// <summary>
        /// This method handles a mouse click on a user entry.
        /// Hides this dialog and shows the user info dialog for the selected user.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the tapped row, since this handler is attached only to
            // `UserListBoxItem` rows in `createListBoxItem`.
            int index = ((UserListBoxItem)sender).Index;
            _UserEmail.GetUserData(index);

            // The row index is passed on in `IntEventArgs`, and the window is hidden before the
            // info dialog's event is raised.
            IntEventArgs args = new IntEventArgs(index);
            Hide();
            ShowDLGAlertsUserInfoEvent(this, args);
        }
        #endregion private Event Handlers

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnAddUser_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
