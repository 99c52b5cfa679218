/*
 * Lists print jobs from the shared JobQueue singleton in two lists, completed (BUILD_LOG or
 * BUILD_LAST status) and aborted (BUILD_LAST only), and shows one of them according to the screen
 * type chosen when the window is opened. The constructor subscribes to the queue's UpdateQueue
 * event, and every update rebuilds both lists, moving to the UI thread first when needed. Each row
 * is built in code with a first, middle or last template, a job name label, an optional action
 * icon and an arrow icon whose Tag points back to the row. Moving to another screen means hiding
 * this window and raising an event for the owner, carrying a screen type name or a job record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SharkGUI
{
    public partial class DLGBuildHistory : Window, INotifyPropertyChanged
    {
        private const bool _testQueue = false;

        /// <summary>
        /// Backing collections for the list boxes; because they are ObservableCollections, the
        /// Clear and Add calls in DisplayJobQueue update any bound list without reassigning
        /// ItemsSource.
        /// </summary>
        ObservableCollection<JobListBoxItem> _CompletedLstBxItem = new ObservableCollection<JobListBoxItem>();
        ObservableCollection<JobListBoxItem> _AbortedLstBxItem   = new ObservableCollection<JobListBoxItem>();
        ObservableCollection<JobListBoxItem> _DeletedLstBxItem   = new ObservableCollection<JobListBoxItem>();
        /// <summary>
        /// Set only by the two-argument _Show, and read by DisplayJobQueue to choose which
        /// collection lstbxCompletedMenu shows.
        /// </summary>
        SCREENTYPE                           _ScreenType;
        JobQueue                             m_JobQueue;

        public DLGBuildHistory()
        {
            this.InitializeComponent();
            m_JobQueue = JobQueue.Instance;
            // The handler stays attached to the singleton for the window's lifetime, so the lists
            // keep being rebuilt while the window is hidden.
            m_JobQueue.UpdateQueue += new UpdateQueueEventHandler(m_JobQueue_UpdateHistoryQueue);

            // lstbxLastBuild is always bound to the aborted collection, while lstbxCompletedMenu
            // is rebound at the end of every DisplayJobQueue.
            lstbxLastBuild.ItemsSource = _AbortedLstBxItem;
            lstbxCompletedMenu.ItemsSource = _CompletedLstBxItem;
        }

        public event PropertyChangedEventHandler   PropertyChanged;
        public event ShowDLGEventHandler           ShowDLGJobInfoEvent;   //Move from this screen to a DLGJobInfo screen
        public event ShowDLGEventHandler           ShowDLGMainPrintEvent; //Move from this screen to main DLG print screen
        public event ShowDLGStringEventHandler     ShowDLGBuildHistoryEvent; //Show a history screen of the given type
        public event ShowDLGStringEventHandler     ShowDLGBuildHistory;

        /// <summary>
        /// Places the window over the owner's content row, with the same left edge and width, its
        /// top below row 0 and its height equal to row 1. It does not change _ScreenType or rebuild
        /// the lists, so it shows whatever was last built.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            this.Owner  =   Win;
            this.Left   =   Win.Left;
            this.Width  =   Win.ActualWidth;
            this.Top    =   Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height =   Win.MainGrid.RowDefinitions[1].ActualHeight;
            // The middle title column gets the width left after columns 0 and 2 plus a 10 pixel
            // margin, reading their Width.Value as pixels; for example, an 800 wide owner with
            // side columns of 100 and 150 gives 800 - (100 + 150 + 10) = 540.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth 
                                                                           - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value 
                                                                           + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            Show();
        }

        /// <summary>
        /// Same placement as the one-argument overload, but it also picks the screen type,
        /// highlights its tab, sets the title and rebuilds the lists before showing.
        /// </summary>
        public void _Show(MainWindow Win, string type)
        {
            this.Owner  = Win;
            this.Left   = Win.Left;
            this.Width  = Win.ActualWidth;
            this.Top    = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // A type holding a screen's display title (as Job Info passes it back) maps to that
            // screen. Any other type is parsed as a SCREENTYPE name, ignoring case. A null type
            // throws before the parse.
            if(type.Contains("Print History"))
                _ScreenType = SCREENTYPE.History;
            else if(type.Contains("Last Print"))
                _ScreenType = SCREENTYPE.Aborted;
            else if(type.Contains("Deleted Prints"))
                _ScreenType = SCREENTYPE.Deleted;
            else if(type.Contains("Diagnostic Prints"))
                _ScreenType = SCREENTYPE.Test;
            else
                _ScreenType = (SCREENTYPE)Enum.Parse(typeof(SCREENTYPE), type, true);

            // Resets every tab border first, so only the tab chosen below keeps the ButtonBarBrush
            // highlight.
            ClearAllBarLabels();
            switch(_ScreenType)
            {
                case SCREENTYPE.History: 
                    TitleBarLabel.Content = "Print History";
                    completeBorder.Background = (LinearGradientBrush)this.FindResource("ButtonBarBrush");
                    break;
                case SCREENTYPE.Aborted:
                // Last shares Aborted's title and highlight, but DisplayJobQueue tests only
                // History and Aborted, so Last and Test screens are bound to the deleted
                // collection.
                case SCREENTYPE.Last:
                    TitleBarLabel.Content = "Last Print";
                    abortedBorder.Background = (LinearGradientBrush)this.FindResource("ButtonBarBrush");
                    break;
                case SCREENTYPE.Deleted:
                    TitleBarLabel.Content = "Deleted Prints";
                    deletedBorder.Background = (LinearGradientBrush)this.FindResource("ButtonBarBrush");
                    break;
                case SCREENTYPE.Test:
                    TitleBarLabel.Content = "Diagnostic Prints";
                    diagBorder.Background = (LinearGradientBrush)this.FindResource("ButtonBarBrush");
                    break;
            }
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth 
                                                                           - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value 
                                                                           + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            // Rebuilding before Show means the window appears with current data instead of the
            // previous screen's list.
            DisplayJobQueue();
            Show();
        }

        /// <summary>
        /// Each "Transparent" resource is cast to LinearGradientBrush, so that resource must be of
        /// that type or the cast throws.
        /// </summary>
        private void ClearAllBarLabels()
        {
            completeBorder.Background = (LinearGradientBrush)this.FindResource("Transparent");
            abortedBorder.Background = (LinearGradientBrush)this.FindResource("Transparent");
            deletedBorder.Background = (LinearGradientBrush)this.FindResource("Transparent");
            diagBorder.Background = (LinearGradientBrush)this.FindResource("Transparent");
        }
        /// <summary>
        /// Runs on the UI thread only: it is called from _Show or through the dispatcher in
        /// m_JobQueue_UpdateHistoryQueue.
        /// </summary>
        private void DisplayJobQueue()
        {
            #region COMPLETED TARGET AREA 
            // All three collections are cleared on every update; the completed and aborted ones
            // are refilled from the whole queue and the deleted one stays empty. Clearing them
            // first keeps jobs from being listed twice.
            _CompletedLstBxItem.Clear();
            _AbortedLstBxItem.Clear();
            _DeletedLstBxItem.Clear();
            int i = 0;
            ObservableCollection<JobListBoxItem> LstBxItem;
            // i counts only matching jobs, so the first match gets the top template, the match
            // whose position equals the matching count minus one gets the bottom one, and the rest
            // get the middle one. With three matches that gives FIRST, MIDDLE, LAST; a single
            // match gets FIRST because the i == 0 test comes first.
            foreach(JobRecord Job in m_JobQueue)
            {
                if(Job.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LOG 
                    || Job.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LAST)
                {
                    LstBxItem = _CompletedLstBxItem;
                    if (i == 0)
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.FIRST, Job, SCREENTYPE.History));
                    else if (i == m_JobQueue.Count(j => j.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LOG
                        || j.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LAST) - 1)
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.LAST, Job, SCREENTYPE.History))  ;
                    else
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.MIDDLE, Job, SCREENTYPE.History));
                    // Right after Add, the new row is the last element, so Index equals its
                    // zero-based position in the collection.
                    LstBxItem.Last().Index = LstBxItem.IndexOf(LstBxItem.Last());
                    ++i;
                }
            }

            //Check for Aborted Jobs
            i = 0;
            // A BUILD_LAST job also matched the completed pass, so it appears in both lists as two
            // separate row objects.
            foreach (JobRecord Job in m_JobQueue)
            {
                if (Job.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LAST)
                {
                    LstBxItem = _AbortedLstBxItem;
                    if (i == 0)
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.FIRST, Job, SCREENTYPE.Aborted));
                    else if (i == m_JobQueue.Count(j => j.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LAST) - 1)
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.LAST, Job, SCREENTYPE.Aborted));
                    else
                        LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.MIDDLE, Job, SCREENTYPE.Aborted));
                    LstBxItem.Last().Index = LstBxItem.IndexOf(LstBxItem.Last());
                    ++i;
                }
            }
            
            // The collection shown depends on _ScreenType: History gets completed, Aborted gets
            // aborted, and every other type gets the deleted collection.
            if (_ScreenType == SCREENTYPE.History)
                lstbxCompletedMenu.ItemsSource = _CompletedLstBxItem;
            else if(_ScreenType == SCREENTYPE.Aborted)
                lstbxCompletedMenu.ItemsSource = _AbortedLstBxItem;
            else
                lstbxCompletedMenu.ItemsSource = _DeletedLstBxItem;
            #endregion
        }

        /// <summary>
        /// Builds one row: a Grid 400 wide holding a horizontal StackPanel (optional left icon and
        /// job name label) and a right-aligned arrow image. loc chooses the border template and
        /// type chooses the left icon and the Delete flag.
        /// </summary>
        JobListBoxItem CreateJobListBoxItem(LISTLOCATION loc, JobRecord job, SCREENTYPE type)
        {
            JobListBoxItem lbi = new JobListBoxItem();
            lbi.JobData = job;

            switch(loc)
            {
                case LISTLOCATION.LAST:
                    lbi.Template = (ControlTemplate)FindResource("BottomListBoxItemTemplate");
                    break;
                case LISTLOCATION.FIRST:
                    lbi.Template = (ControlTemplate)FindResource("TopListBoxItemTemplate");
                    break;
                case LISTLOCATION.MIDDLE:
                default:
                    lbi.Template = (ControlTemplate)FindResource("MiddleListBoxItemTemplate");
                    break;
            }
            Grid gTmp = new Grid() { Width = 400 };

            StackPanel gContainer = new StackPanel();
            gContainer.Orientation = Orientation.Horizontal;

            Image img       = new Image();

            img = new Image();
            Uri imageURI;
            // Aborted rows get the copy icon with Delete false, and all other types get the delete
            // icon with Delete true; PrintJob_MouseLeftButtonDown branches on this flag.
            if (type == SCREENTYPE.Aborted)
            {
                imageURI = new Uri("pack://application:,,,/Icons/copy.png");
                lbi.Delete = false;
            }
            else
            {
                imageURI = new Uri("pack://application:,,,/Icons/delete.png");
                lbi.Delete = true;
            }
            img.Source  = new System.Windows.Media.Imaging.BitmapImage(imageURI);
            img.Height  = 40;
            img.Width   = 40;
            // Tag links the icon back to its row, which is how the click handlers find the
            // JobRecord from the sender.
            img.Tag     = lbi;
            img.HorizontalAlignment = HorizontalAlignment.Left;
            // Thickness is a struct, so the margin is copied, changed and assigned back;
            // img.Margin.Left cannot be set directly.
            Thickness imgMargin = img.Margin;
            imgMargin.Left = 5;
            img.Margin = imgMargin;
            img.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(PrintJob_MouseLeftButtonDown);
            // The left icon is added to the visual tree only for Aborted rows, so only those rows
            // show it and can be clicked.
            if(type == SCREENTYPE.Aborted)
            {
                gContainer.Children.Add(img);
                lbi.StatusIcon = img;
            }

            Label lblObj = new Label() { VerticalAlignment = VerticalAlignment.Center
                                       , HorizontalAlignment = HorizontalAlignment.Left
                                       , FontStyle  = FontStyles.Italic
                                       , FontSize   = 18 
                                       , Foreground = (Brush)FindResource("FontColor")
                                       };
            Thickness lblMargin = lblObj.Margin;
            lblMargin.Left = 5;
            lblObj.Margin = lblMargin;            
            lblObj.Content        = job.JobName;
            lbi.lblJobName = lblObj;
            gContainer.Children.Add(lblObj);

            //--Button Icon
            gTmp.Children.Add(gContainer);
            // The arrow icon is on every row and opens the job info screen through
            // NextMenu_MouseLeftButtonDown.
            img = new Image();
            imageURI = new Uri("pack://application:,,,/Icons/arrow_right.png");
            img.Source     = new System.Windows.Media.Imaging.BitmapImage(imageURI);
            img.Height     = 40;
            img.Tag        = lbi;
            img.HorizontalAlignment = HorizontalAlignment.Right;
            Thickness imgRightMargin = img.Margin;
            imgRightMargin.Right = 5;
            img.Margin = imgRightMargin;
            img.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(NextMenu_MouseLeftButtonDown);
            gTmp.Children.Add(img);
            lbi.ControlIcon = img;
            
            lbi.Content = gTmp;
            lbi.HorizontalContentAlignment = HorizontalAlignment.Center;
            lbi.VerticalContentAlignment   = VerticalAlignment.Center;
            return lbi;
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hides this window and hands control back to the main print screen; a subscriber must be
        /// attached, since the event is raised without a null check.
        /// </summary>
        private void btnQueue_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ShowDLGMainPrintEvent(this,null);
        }

        private void btnCompleted_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            // Passes the enum name, which the two-argument _Show turns back into a SCREENTYPE with
            // Enum.Parse.
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.History.ToString()));
        }

        private void btnAborted_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Aborted.ToString()));
        }

        private void btnDeleted_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Deleted.ToString()));
        }

        private void btnDiag_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Test.ToString()));
        }

        private void lbxItmPrintQueue_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Close the dialog
            Hide();
            ShowDLGMainPrintEvent(this, null);
        }

        /// <summary>
        /// From a worker thread, BeginInvoke queues this same method on the UI thread and returns
        /// at once; the queued call then passes CheckAccess and rebuilds the lists.
        /// </summary>
        void m_JobQueue_UpdateHistoryQueue(object sender)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new UpdateQueueEventHandler(m_JobQueue_UpdateHistoryQueue), sender);
                return;
            }
            DisplayJobQueue();
        }

        /// <summary>
        /// sender must be an Image whose Tag is a JobListBoxItem, as set in CreateJobListBoxItem.
        /// For Delete rows it shows a message naming the job and returns without using the result;
        /// for other rows it queues a reprint through PrintLastJob only when the answer is Yes.
        /// </summary>
        private void PrintJob_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JobRecord tmpJob = ((JobListBoxItem)(((System.Windows.Controls.Image)sender).Tag)).JobData;
            bool DeleteJob = ((JobListBoxItem)(((System.Windows.Controls.Image)sender).Tag)).Delete;
            DLGMessageBox msgbox = new DLGMessageBox();

            if (DeleteJob)
            {
                msgbox._ShowDialog((MainWindow)base.Owner, "Delete Record: " + tmpJob.JobName);
                return;
            }
            else
            {
                MessageBoxResult Launch = msgbox._ShowDialog((MainWindow)base.Owner, "Re-Print Job: " + tmpJob.JobName);
                if (Launch == MessageBoxResult.Yes) //Line up Element to be printed
                {
                    m_JobQueue.PrintLastJob(tmpJob);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and calls DeleteJob on the queue only when the answer is Yes; the
        /// list then refreshes through the queue's UpdateQueue event if the queue raises it.
        /// </summary>
        private void DeleteJob_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JobRecord tmpJob = ((JobListBoxItem)(((System.Windows.Controls.Image)sender).Tag)).JobData;
            DLGMessageBox msgbox = new DLGMessageBox();
            MessageBoxResult tmp = msgbox._ShowDialog((MainWindow)base.Owner, "Permenantly Delete Job: " + tmpJob.JobName);
            if (tmp == MessageBoxResult.Yes)
            {
                m_JobQueue.DeleteJob(tmpJob);
            }
        }

        private void NextMenu_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JobRecord tmpJob = ((JobListBoxItem)(((System.Windows.Controls.Image)sender).Tag)).JobData;
            // The current title text (for example "Print History") is sent with the job, so the
            // job info screen can return here; the two-argument _Show maps such titles back with
            // its Contains checks.
            ShowDLGEventArgs args = new ShowDLGEventArgs(TitleBarLabel.Content.ToString(), tmpJob);
            Hide();
            ShowDLGJobInfoEvent(this, args);
        }
    }
}
