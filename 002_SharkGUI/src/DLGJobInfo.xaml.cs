/*
 * A WPF window that shows one JobRecord's details, plus a converter that turns fractional hours
 * into text. The bindable properties raise PropertyChanged on every set. Both _Show overloads copy
 * and round the record's values into those properties and size the window over the main window's
 * content row. The three-argument overload also chooses the visible buttons from the calling
 * page's name, stores that name in BackButtonLabel and loads a preview image. The back handler
 * reads that label to decide which page event to raise. Delete and copy each ask for confirmation
 * in a modal box, raise their event on Yes, and then return to the print page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGJobInfo.xaml
    /// </summary>
    public partial class DLGJobInfo : Window, INotifyPropertyChanged
    {
        public event ModifyJobQueueEventHandler CopyJob;
        public event ModifyJobQueueEventHandler DeleteJob;
        public event PropertyChangedEventHandler PropertyChanged;

        public event ShowDLGEventHandler ShowDLGMainStatusEvent;
        public event ShowDLGEventHandler ShowDLGMainPrintEvent;
        public event ShowDLGStringEventHandler ShowDLGBuildHistoryEvent;

        /// <summary>
        /// Defaults to "Back". The three-argument _Show replaces it with the source page name, and
        /// back navigation matches against this text.
        /// </summary>
        private String _BackButtonLabel = "Back";

        public String BackButtonLabel
        {
            get
            { return _BackButtonLabel; }
            set
            { _BackButtonLabel = value; PropertyChanged(this, new PropertyChangedEventArgs("BackButtonLabel")); }
        }
        
        private String m_BTE = "";
        public String JobName
        {
            get
            { return m_JobName; }
            set
            { m_JobName = value; PropertyChanged(this, new PropertyChangedEventArgs("JobName")); }
        }

        private String _JobMode = "";

        public String BuildMode
        {
            get
            { return _JobMode; }
            set
            { _JobMode = value; PropertyChanged(this, new PropertyChangedEventArgs("BuildMode")); }
        }

        public String BTE
        {
            get
            { return m_BTE; }
            set
            { m_BTE = value; PropertyChanged(this, new PropertyChangedEventArgs("BTE")); }
        }

        private String m_JobName = "";

        private Double m_SupportMaterialUse;

        public Double SupportMaterialUse
        {
            get
            { return m_SupportMaterialUse; }
            set
            { m_SupportMaterialUse = value; PropertyChanged(this, new PropertyChangedEventArgs("SupportMaterialUse")); }
        }

        private Double m_PartMaterialUse;

        public Double PartMaterialUse
        {
            get
            { return m_PartMaterialUse; }
            set
            { m_PartMaterialUse = value; PropertyChanged(this, new PropertyChangedEventArgs("PartMaterialUse")); }
        }

        private Double _xextent;
        private Double _yextent;
        private Double _zextent;

        public Double XExtent
        {
            get
            { return _xextent; }
            set
            { _xextent = value; PropertyChanged(this, new PropertyChangedEventArgs("XExtent")); }
        }
        public Double YExtent
        {
            get
            { return _yextent; }
            set
            { _yextent = value; PropertyChanged(this, new PropertyChangedEventArgs("YExtent")); }
        }
        public Double ZExtent
        {
            get
            { return _zextent; }
            set
            { _zextent = value; PropertyChanged(this, new PropertyChangedEventArgs("ZExtent")); }
        }
        public DLGJobInfo()
        {
            InitializeComponent();
        }

        JobRecord m_CurrentJobRecord;

        public void _Show(MainWindow Win, JobRecord Job_Record)
        {
            Owner = Win;
            m_CurrentJobRecord = Job_Record;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            JobName = m_CurrentJobRecord.JobName;
            BuildMode = m_CurrentJobRecord.BuildMode;
            // BTE is cast to int, so it is truncated to whole seconds before formatting. For
            // example, 3725.9 becomes 3725 s, or 1 h 2 min 5 s.
            BTE = Common.convertTimespanToString(new TimeSpan(0, 0, (int)m_CurrentJobRecord.BTE));
            // Material use is rounded to 4 decimal places and the extents below to 3, before
            // binding.
            SupportMaterialUse = Math.Round(m_CurrentJobRecord.SupportMaterialUse, 4);
            PartMaterialUse = Math.Round(m_CurrentJobRecord.PartMaterialUse, 4);
            XExtent = Math.Round(m_CurrentJobRecord.XExtent, 3);
            YExtent = Math.Round(m_CurrentJobRecord.YExtent, 3);
            ZExtent = Math.Round(m_CurrentJobRecord.ZExtent, 3);
            // The title's middle column gets whatever width is left: the window width minus the
            // Value of columns 0 and 2 minus 10. For example, 800 - (100 + 120 + 10) = 570.
            // Columns 0 and 2 are read as plain pixel values.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            Show();
        }

        /// <summary>
        /// Resets the preview to the placeholder before hiding. The two-argument _Show never sets
        /// Preview, so after this it shows the placeholder.
        /// </summary>
        public void _Hide()
        {
            Preview.Source = new BitmapImage(new Uri("pack://application:,,,/Images/icons/No-preview.png"));
            Hide();
        }

        public void _Show(MainWindow Win, String name, JobRecord Job_Record)
        {
            Owner = Win;
            m_CurrentJobRecord = Job_Record;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            JobName = m_CurrentJobRecord.JobName;
            BuildMode = m_CurrentJobRecord.BuildMode;
            BTE = Common.convertTimespanToString(new TimeSpan(0, 0, (int)m_CurrentJobRecord.BTE));
            SupportMaterialUse = Math.Round(m_CurrentJobRecord.SupportMaterialUse, 4);
            PartMaterialUse = Math.Round(m_CurrentJobRecord.PartMaterialUse, 4);
            XExtent = Math.Round(m_CurrentJobRecord.XExtent, 3);
            YExtent = Math.Round(m_CurrentJobRecord.YExtent, 3);
            ZExtent = Math.Round(m_CurrentJobRecord.ZExtent, 3);
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));

            // The comparison is exact and case-sensitive. Any other caller name hides delete and
            // copy, while Print stays hidden in both branches.
            if (!name.Equals("Print Queue"))
            {
                btnDelete.Visibility = Visibility.Hidden;
                btnCopy.Visibility = Visibility.Hidden;
                btnPrint.Visibility = Visibility.Hidden;
            }
            else
            {
                btnDelete.Visibility = Visibility.Visible;
                btnCopy.Visibility = Visibility.Visible;
                btnPrint.Visibility = Visibility.Hidden;
            }

            // Six spaces of padding are appended. Because the back handler matches with Contains,
            // the padding does not stop "Print Queue" or "Status" from matching.
            BackButtonLabel = name + "      ";

            if (m_CurrentJobRecord.JobPreview != null)
            {
                // JobThread.JobPreview turns the record's preview value into a path string, which
                // is then parsed as a URI.
                JobThread _Thread = JobThread.Instance;
                String Path = _Thread.JobPreview(m_CurrentJobRecord.JobPreview);

                // An invalid URI or an unreadable image file lands in the catch block, which falls
                // back to the placeholder.
                try
                {
                    Uri fileUri = new Uri(Path);

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole image during EndInit. Load errors therefore surface
                    // inside this try block, and the file is not kept open afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = fileUri;
                    // With both decode dimensions set, the image is decoded to exactly 260x260
                    // whatever its aspect ratio.
                    bitmap.DecodePixelHeight = 260;// the desired height
                    bitmap.DecodePixelWidth = 260;//the desired width
                    bitmap.EndInit();

                    Preview.Source = bitmap;
                }
                catch (Exception)
                {
                    Preview.Source = new BitmapImage(new Uri("pack://application:,,,/Images/icons/No-preview.png"));
                }
            }
            else
            {
                Preview.Source = new BitmapImage(new Uri("pack://application:,,,/Images/icons/No-preview.png"));
            }
            Show();
        }

        /// <summary>
        /// The checks run in order: print queue first, then status. Any other label, such as a
        /// build-history name, goes to the build-history event with the padded label.
        /// </summary>
        private void lbxItmPrintQueue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _Hide();
            if (BackButtonLabel.Contains("Print Queue"))
            {
                ShowDLGMainPrintEvent(this, null);
            }
            else if (BackButtonLabel.Contains("Status"))
            {
                ShowDLGMainStatusEvent(this, null);
            }
            else
            {
                ShowDLGBuildHistoryEvent(this, new StringEventArgs(BackButtonLabel));
            }

        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires Owner to be a MainWindow, which both _Show overloads set.
            DLGMessageBox MessageBox = new DLGMessageBox();
            // Shown modally; 13 is the message font size.
            MessageBoxResult result = MessageBox._ShowDialog((MainWindow)Owner, "Delete job:\r\"" + m_CurrentJobRecord.JobName + "\"", 13);

            // Only Yes raises DeleteJob. The window hides and the print page is shown whatever the
            // answer.
            if (result == MessageBoxResult.Yes)
            {
                DeleteJob(this, m_CurrentJobRecord);
            }
            Hide();
            ShowDLGMainPrintEvent(this, null);    
        }

        private void btnCopyJob_Click(object sender, RoutedEventArgs e)
        {
            DLGMessageBox MessageBox = new DLGMessageBox();
            // "\r" splits the prompt from the quoted job name. The same Yes-only rule and return
            // to the print page apply as for delete.
            MessageBoxResult result = MessageBox._ShowDialog((MainWindow)Owner, "Copy job to print queue:\r\"" + m_CurrentJobRecord.JobName + "\"", 13);

            if (result == MessageBoxResult.Yes)
            {
                CopyJob(this, m_CurrentJobRecord);
            }
            Hide();
            ShowDLGMainPrintEvent(this, null);    

        }

        private void btnPrintJob_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

    }

    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToTimeConverter : IValueConverter
    {

        /// <summary>
        /// The value must be a boxed double, since the unboxing cast throws for anything else.
        /// Hours are the truncated integer part, and minutes the truncated fraction times 60. For
        /// example, 2.75 gives "2h 45min" and 1.999 gives "1h 59min". Negative input keeps both
        /// signs, so -1.5 gives "-1h -30min".
        /// </summary>
        public object Convert(object value, Type typeTarget,
            object param, CultureInfo culture)
        {
            double val = (double)value;

            int hours = (int)val;
            int minutes = (int)(60 * (val - (int)(val)));
            return (hours.ToString() + "h " + minutes.ToString() + "min");
        }

        public object ConvertBack(object value, Type typeTarget,
            object param, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched, so the binding works only from source
            // to target.
            return Binding.DoNothing;
        }
    }
}
