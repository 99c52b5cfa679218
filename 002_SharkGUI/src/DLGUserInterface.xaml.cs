/*
 * Dialog for user interface preferences. It shows and edits the date-time format stored in the
 * Preferences singleton, keeps the font size, language and colour scheme items disabled, and
 * launches the touchscreen calibration tools. DateFormat stores the name of a DATETIMEFORMAT
 * value, but its getter returns the current time rendered in that format, so the bound view shows
 * a live sample. Picking a format goes through a DLGComboBox whose result is cast back to the enum
 * and written through the DateFormat setter to Preferences. The settings list item hides this
 * window and raises an event for the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGUserInterface.xaml
    /// </summary>
    public partial class DLGUserInterface : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGMainSettingsEvent;
        private Preferences prefer;
        private Common _common;
        /// <summary>
        /// Holds an enum name as text. It starts as GeneralShortTime until the constructor loads
        /// the stored preference.
        /// </summary>
        private string _DateFormat = DATETIMEFORMAT.GeneralShortTime.ToString();
        public string DateFormat
        {
            get 
            {
                string output = "";
                // The name is parsed ignoring case, so "fulllongtime" matches FullLongTime, and a
                // name not in the enum makes Enum.Parse throw. Any enum value without its own case
                // falls back to the "f" pattern.
                switch ((DATETIMEFORMAT)Enum.Parse(typeof(DATETIMEFORMAT), _DateFormat, true))
                {
                    case DATETIMEFORMAT.FullLongTime:
                        output = DateTime.Now.ToString("F");
                        break;
                    case DATETIMEFORMAT.FullShortTime:
                        output = DateTime.Now.ToString("f");
                        break;
                    case DATETIMEFORMAT.GeneralLongTime:
                        output = DateTime.Now.ToString("G");
                        break;
                    case DATETIMEFORMAT.GeneralShortTime:
                        output = DateTime.Now.ToString("g");
                        break;
                    default:
                        output = DateTime.Now.ToString("f");
                        break;
                }
                return output;
            }
            set 
            {
                _DateFormat = value;
                // Each set is written straight back to Preferences, so the stored choice always
                // matches what the dialog shows.
                prefer.DateTimeFormat = _DateFormat;
                PropertyChanged(this, new PropertyChangedEventArgs("DateFormat"));
            }
        }

        private String m_FontSize = "Large";
        public String _FontSize
        {
            get { return m_FontSize; }
            set
            {
                m_FontSize = value;
                PropertyChanged(this, new PropertyChangedEventArgs("_FontSize"));
            }
        }

        private LANGUAGE m_Language;
        public LANGUAGE _Language
        {
            get { return m_Language; }
            set
            {
                m_Language = value;
                PropertyChanged(this, new PropertyChangedEventArgs("_Language"));
            }
        }

        private COLORSCHEME m_ColorScheme;
        public COLORSCHEME ColorScheme
        {
            get { return m_ColorScheme; }
            set
            {
                m_ColorScheme = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ColorScheme"));
            }
        }

        public DLGUserInterface()
        {
            InitializeComponent();
            prefer = Preferences.Instance;
            _common = Common.Instance;
            // This must follow the Preferences assignment above, because the DateFormat setter
            // writes to prefer. Loading through the setter also raises PropertyChanged for the
            // first display.
            DateFormat = prefer.DateTimeFormat;
        }

        public void _Show(MainWindow Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            // The middle title column takes whatever the two outer columns and a 10-unit margin
            // leave: an 800-wide main window with outer columns of 100 and 150 gives 540. It reads
            // Width.Value, so the outer columns are treated as fixed widths.
            this.TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (this.TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + this.TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));

            this.Show();
            // The calibration item stays visible when running locally. Otherwise it is hidden when
            // the calibration tools' folder is absent.
            if (!_common.isLocal)
                if (!Directory.Exists("C:\\Program Files\\eGalaxTouch"))
                    this.lbxItmCalTouch.Visibility = Visibility.Hidden;

            // These three items are disabled again every time the window is shown.
            enableListBox(lstboxFontSize, false);
            enableListBox(lstboxLanguage, false);
            enableListBox(lstboxColorScheme, false);
        }

        private void lbxItmSettings_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            ShowDLGMainSettingsEvent(this, null);
        }

        private void enableListBox(ListBoxItem box, bool en)
        {
            if (en)
            {
                box.IsEnabled = true;
            }
            else
            {
                box.IsEnabled = false;
            }
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DLGComboBox dlgCombo = new DLGComboBox();
            List<String> items = new List<String>();

            // Enum.GetValues returns values in order of their underlying numbers, so the samples
            // are listed in that order. Values without a sample format are listed by name.
            foreach (DATETIMEFORMAT val in Enum.GetValues(typeof(DATETIMEFORMAT)))
            {
                switch (val)
                {
                    case DATETIMEFORMAT.FullLongTime:
                        items.Add(DateTime.Now.ToString("F"));
                        break;
                    case DATETIMEFORMAT.FullShortTime:
                        items.Add(DateTime.Now.ToString("f"));
                        break;
                    case DATETIMEFORMAT.GeneralLongTime:
                        items.Add(DateTime.Now.ToString("G"));
                        break;
                    case DATETIMEFORMAT.GeneralShortTime:
                        items.Add(DateTime.Now.ToString("g"));
                        break;
                    default:
                        items.Add(val.ToString());
                        break;
                }
            }

            // The result of _ShowDialog is cast straight to DATETIMEFORMAT, so it has to line up
            // with the enum values in the order the list was built. The resulting enum name then
            // goes through the setter into Preferences.
            DateFormat = ((DATETIMEFORMAT)dlgCombo._ShowDialog((MainWindow)this.Owner, items)).ToString();
        }

        private void lstbxCalibrate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Calibrates the screen.
            try
            {
                // The mapping tool runs first and is waited on, so the four-point calibration
                // starts only after it closes. Both waits block this handler, and with it the UI
                // thread, until each tool exits.
                Process calMapping = new Process();
                calMapping.StartInfo.FileName = "C:/Program Files/eGalaxTouch/MonitorMapping.exe";
                calMapping.Start();
                calMapping.WaitForExit();
                calMapping.Dispose();
            }
            catch (Exception exp)
            {
                Debug.WriteLine("Failed to run MonitorMapping: '" + exp.Message + "'");
            }
            // This is kept in its own try, so a failure to start the mapping tool is logged and
            // the calibration tool is still attempted.
            try
            {
                Process calValues = new Process();
                calValues.StartInfo.FileName = "C:/Program Files/eGalaxTouch/xAuto4PtsCal.exe";
                calValues.Start();
                calValues.WaitForExit();
                calValues.Dispose();
            }
            catch (Exception exp)
            {
                Debug.WriteLine("Failed to run xAuto4PtsCal: '" + exp.Message + "'");
            }
        }

    }
}
