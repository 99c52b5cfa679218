/*
 * Shows a window that lists printers found by a broadcast over the stored printer connection and
 * lets the user pick one by tapping it or by typing an address on an on-screen keyboard. _Show
 * places the window over the main window's content row, reloads the saved connection and rebuilds
 * the list before showing it. Clicking an entry copies its IP into CurrentConnection. The button
 * tests that address and, only when the test returns text, saves it to Preferences and triggers
 * the settings thread. SelectListBoxItem is the list entry type and carries the IP, full version
 * string and label of one printer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Input;
using System.Linq;
using JalnoRia;


/// <summary>
/// Interaction logic for DLGSettingsPrinterSelect.xaml
/// </summary>
/// 
namespace SharkGUI
{
    /////////////////////////////////////////////////////////////////////////////////////
    //
    //  DLGSettingsPrinterSelect Class
    //
    /////////////////////////////////////////////////////////////////////////////////////
    public partial class DLGSettingsPrinterSelect : Window, INotifyPropertyChanged
    {
        public event ShowDLGEventHandler ShowDLGMainSettingsEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing collection for lstbxMenu2; it is cleared and refilled on every updatePrintList
        /// call.
        /// </summary>
        private ObservableCollection<SelectListBoxItem> _LstBxItem = new ObservableCollection<SelectListBoxItem>();

        /// <summary>
        /// Minimum major version; only the first dot-separated component of a printer's version is
        /// compared against it.
        /// </summary>
        private static int _AllowedMajor = 5;
        private static int _AllowedMinor = 0;
        private static int _AllowedBuild = 0;




        private Preferences preferences;
        public DLGSettingsPrinterSelect()
        {
            InitializeComponent();
            // Shared preferences object; PrinterConnection is read here and on every _Show, and
            // written only after a successful connection test.
            preferences = Preferences.Instance;
            CurrentConnection = preferences.PrinterConnection;

            lstbxMenu2.ItemsSource = _LstBxItem;
        }

        public void _Show(MainWindow Win)
        {
            this.Owner = Win;

            this.Left = Win.Left;
            this.Width = Win.ActualWidth;

            // Sits directly below the main grid's first row and takes the height of its second
            // row, covering only the content area.
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            // The middle title column gets the full window width minus both side columns and a 10
            // pixel margin.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + (TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value)+10));

            // Reloads the saved value so an address picked or typed earlier but never confirmed is
            // discarded.
            CurrentConnection = preferences.PrinterConnection;
            updatePrintList();
            this.Show();
        }

        private void lbxItmMainSettings_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides rather than closes, so the same instance can be shown again by _Show.
            Hide();
            ShowDLGMainSettingsEvent(this, null);
        }

        /// <summary>
        /// Address that the test button checks; raises PropertyChanged on every assignment so
        /// anything bound to it refreshes.
        /// </summary>
        public string CurrentConnection
        {
            get
            {
                return _Connection;
            }
            set
            {
                _Connection = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("CurrentConnection"));
            }
        }
        
        private string _Connection;
        
        private void updatePrintList()
        {
            // The broadcast is sent through the currently saved connection, not through
            // CurrentConnection.
            BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
            List<JalnoRiaEnums.MachineBroadcastData> search_data = comm.SendRecvMachineBroadcast();

            int index = 0;
            LISTLOCATION itempos = LISTLOCATION.SINGLE;
            _LstBxItem.Clear();
            foreach (var itm in search_data)
            {
                // With one result itempos stays SINGLE. index counts only accepted printers, so
                // with three results and the first rejected, the second gets FIRST and the third
                // MIDDLE, since index 1 never equals Count-1 = 2.
                if (search_data.Count > 1)
                {
                    if (index == 0) itempos = LISTLOCATION.FIRST;
                    else if (index == search_data.Count - 1) itempos = LISTLOCATION.LAST;
                    else itempos = LISTLOCATION.MIDDLE;
                }
                
                try
                {
                    // The version's last space marks where the number starts. For "ABC 5.0.1", the
                    // substring " 5.0.1" splits to " 5", "0", "1", and " 5" parses as 5, which
                    // passes the check. A version without a space gives start -1, so Substring
                    // throws and the printer is skipped by the catch.
                    int start = itm.version.LastIndexOf(" ");
                    int length = itm.version.Length;
                    string[] TempVersion = itm.version.Substring(start, length - start).Split(new char[] { '.' });
                    if (Convert.ToInt32(TempVersion[0]) >= _AllowedMajor)
                    {
                        SelectListBoxItem item = CreateListBoxItem(itm.name, itm.version, itm.ip, itempos);
                        _LstBxItem.Add(item);
                        // The new item is the last in the collection, so both sides refer to the
                        // same object and Index becomes Count-1.
                        item.Index = _LstBxItem.Last().Index = _LstBxItem.IndexOf(_LstBxItem.Last());
                        index++;
                    }
                }
                catch (Exception e)
                {
                    // Printers whose version cannot be parsed are left out of the list rather than
                    // stopping the refresh.
                    Debug.WriteLine("Version check failed(updatePrintList): '" + e.Message + "'");
                }
            
             }
            // Printers left out above shift the end of the list, so the last listed item gets the
            // bottom template, or the single-item one when it is alone.
            if (_LstBxItem.Count > 0)
            {
                _LstBxItem.Last().Template = (ControlTemplate)this.FindResource(_LstBxItem.Count > 1 ? "BottomSelectListBoxItemTemplate" : "ListBoxItemTemplate");
            }
        }

        /// <summary>
        /// Builds one list entry with a position-dependent template, a click handler and a 400
        /// pixel label, and stores the IP and full version on it.
        /// </summary>
        private SelectListBoxItem CreateListBoxItem(string txt, string Ver, string ip, LISTLOCATION loc)
        {
            SelectListBoxItem itm = new SelectListBoxItem();
            //Set the Template from the current project
            //Each option is for the ends of the lists or the middle

            switch (loc)
            {
                case LISTLOCATION.FIRST:
                    {
                        itm.Template = (ControlTemplate)this.FindResource("TopSelectListBoxItemTemplate");
                        break;
                    }
                case LISTLOCATION.LAST:
                    {
                        itm.Template = (ControlTemplate)this.FindResource("BottomSelectListBoxItemTemplate");
                        break;
                    }
                case LISTLOCATION.MIDDLE:
                    {
                        itm.Template = (ControlTemplate)this.FindResource("MiddleSelectListBoxItemTemplate");
                        break;
                    }
                default:
                    {
                        itm.Template = (ControlTemplate)this.FindResource("ListBoxItemTemplate");
                        break;
                    }
            }
            // Selecting an entry only sets CurrentConnection; nothing is saved until the button is
            // pressed.
            itm.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(lbxItmSelect_MouseLeftButtonDown);

            Grid _grd = new Grid();
            _grd.Width = 400;

            Label _lblMenu = new Label();
            _lblMenu.VerticalAlignment = VerticalAlignment.Center;
            _lblMenu.VerticalContentAlignment = VerticalAlignment.Center;
            _lblMenu.HorizontalAlignment = HorizontalAlignment.Left;

            _lblMenu.Width = 400;
            _lblMenu.Foreground = (Brush)this.FindResource("FontColor");
            _lblMenu.FontSize = 18;
            // Shows the name plus the version text before its last space, dropping the number, so
            // "ABC 5.0.1" appears as "ABC".
            _lblMenu.Content = txt + "-" + Ver.Substring(0,Ver.LastIndexOf(' '));
            
            itm.lblLabelName = _lblMenu;
            itm.IP = ip;
            itm.Version = Ver;
            itm.Content = _lblMenu;
            return itm;
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tbx = (TextBox)sender;
            // Only opens the keyboard while this window is active.
            if (this.IsActive == true)
            {
                DLGKeyboard _dlg = new DLGKeyboard();

                // Assigns the field directly, so no PropertyChanged is raised; the text box is
                // updated by hand on the next line.
                _Connection = _dlg._Show(this, tbx.Text);
                tbx.Text = _Connection;
            }
        }

        private void lbxItmSelect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CurrentConnection = ((SelectListBoxItem)sender).IP;
        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SettingsThread setthr = SettingsThread.Instance;
            // An empty result means the test failed; any other text is shown to the user as the
            // success message.
            string connectionresult = setthr.testConnection(this.CurrentConnection);
            if (connectionresult == "")
            {
                DLGMessageBox _dlgMessageBox1 = new DLGMessageBox(MessageBoxButton.OK);
                _dlgMessageBox1._ShowDialog((MainWindow)this.Owner, "Connection Failed!");
            }
            else
            {
                // The address is stored only after it passed the test, and the settings thread is
                // triggered after the new value is in place.
                preferences.PrinterConnection = CurrentConnection;
                setthr.Trigger();
                DLGMessageBox _dlgMessageBox2 = new DLGMessageBox(MessageBoxButton.OK);
                _dlgMessageBox2._ShowDialog((MainWindow)this.Owner, connectionresult);
            }

        }


    }/////////////////////////////////End of DLGSettingsPrinterSelect Class///////////////////////




    /////////////////////////////////////////////////////////////////////////////////////    
    //
    //  SelectListBoxItem Class
    //
    /////////////////////////////////////////////////////////////////////////////////////
    internal class SelectListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Stays -1 until updatePrintList sets it to the entry's position in the list.
        /// </summary>
        private int m_Index = -1;

        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        private Label m_lblLabelName;

        public Label lblLabelName
        {
            get { return m_lblLabelName; }
            set { m_lblLabelName = value; }
        }

        /// <summary>
        /// Reads and writes the label's Content, so lblLabelName must be set first;
        /// CreateListBoxItem always sets it.
        /// </summary>
        public string LabelName
        {
            get { return (string)m_lblLabelName.Content; }
            set { m_lblLabelName.Content = value; }
        }
        private string _version = "";
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        private string _ip = "";
        /// <summary>
        /// Address that becomes CurrentConnection when this entry is clicked.
        /// </summary>
        public string IP
        {
            get { return _ip; }
            set { _ip = value; }
        }
    }
}/////////////////////////////////End of SelectListBoxItem Class///////////////////////
