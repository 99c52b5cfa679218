/*
 * Shows the shared job queue in a WPF window as two lists: jobs with BUILDING status and jobs with
 * PENDING status. The constructor subscribes to the queue's UpdateQueue event. Each notification
 * is moved onto the UI thread, and then DisplayJobQueue clears both observable collections and
 * rebuilds one JobListBoxItem per job, choosing a single, top, middle or bottom template by
 * position. Each item carries its JobRecord, and its arrow image's Tag points back to the item, so
 * click handlers recover the job from the sender. The window hides itself when it hands off to
 * another dialog through one of its Show events, and _Show repositions and reshows it over the
 * main window.
 */
using System;
using System.Windows;

using System.ComponentModel;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


using JalnoRia;
using PRINT_QUEUE_TYPES = JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES;


namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for the print queue window. This also serves as the Controller.  To show this 
    /// dialog, call the function _Show.
    /// </summary>
    public partial class DLGMainPrint : Window, INotifyPropertyChanged
    {
        private const bool _testQueue = false;
        #region Events

        // -------------------------------------------------------------------------------
        /// <summary>
        /// A PropertyChangedEvent occurs when a property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // -------------------------------------------------------------------------------
        /// <summary>
        /// A ShowDLGEditQueueEvent occurs when the Queue requested to be edited
        /// </summary>
        public event ShowDLGEventHandler ShowDLGEditQueueEvent;

        // -------------------------------------------------------------------------------
        /// <summary>
        /// A ShowDLGJobInfoEvent occurs when the Job information is requested
        /// </summary>
        public event ShowDLGEventHandler ShowDLGJobInfoEvent;

        // -------------------------------------------------------------------------------
        /// <summary>
        /// A ShowDLGBuildHistoryEvent occurs when the Build History is requested
        /// </summary>
        public event ShowDLGStringEventHandler ShowDLGBuildHistoryEvent;

        // -------------------------------------------------------------------------------
        /// <summary>
        /// A ShowDLGBuildPreviewEvent occurs when the Build Preview is requested
        /// </summary>
        public event ShowDLGEventHandler ShowDLGBuildPreviewEvent;

        // -------------------------------------------------------------------------------
        public event ShowDLGEventHandler ShowDLGDiagnosticBuildEvent;
        #endregion

        /// <summary>
        /// The process-wide queue from JobQueue.Instance; both lists are rebuilt from its contents
        /// on every update.
        /// </summary>
        private JobQueue m_JobQueue;

        private string _WindowName = "Print Queue";
        public string WindowName
        {
            get { return _WindowName; }
            set
            {
                _WindowName = value;
                // Raises the change notification so anything bound to WindowName refreshes;
                // NextMenu_MouseLeftButtonDown also passes this name along with the job.
                PropertyChanged(this, new PropertyChangedEventArgs("WindowName"));
            }
        }

        /// <summary>
        /// These collections become the list boxes' ItemsSource in the constructor, so Clear and
        /// Add in DisplayJobQueue update the lists on screen without rebinding.
        /// </summary>
        private ObservableCollection<JobListBoxItem> _LstBxPending = new ObservableCollection<JobListBoxItem>();
        private ObservableCollection<JobListBoxItem> _LstBxBuilding = new ObservableCollection<JobListBoxItem>();
        private int _selectedIndex = -1;

        #region - Constructor -
        public DLGMainPrint()
        {
            InitializeComponent();

            m_JobQueue = JobQueue.Instance;

            // Subscribing before initQueue means that any UpdateQueue raised during initialisation
            // already reaches this window; the collections it fills exist because they are field
            // initialisers.
            m_JobQueue.UpdateQueue += new UpdateQueueEventHandler(m_JobQueue_UpdateQueue);

            m_JobQueue.initQueue(false);

            #region - Set Source for List Box -
            lstbxBuild.ItemsSource = _LstBxBuilding;
            lstbxPending.ItemsSource = _LstBxPending;
            #endregion
        }
        #endregion

        #region - Show - Window
        public void _Show(MainWindow Win)
        {

            // Lays the window over the main window's second grid row: same left edge and width,
            // top moved down by the first row's height, and height equal to the second row. For
            // example, with a main window top of 100 and a first row of 80, the window top is 180.
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            _selectedIndex = -1;

            // Resumes queue updates each time the window is shown.
            m_JobQueue.pauseUpdates(false);

            // Column 1 takes the remaining width, which is the main width minus columns 0 and 2
            // minus 10. With 800, 100 and 150 this gives 540. Width.Value is used directly, so
            // columns 0 and 2 are expected to have absolute widths.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));

            Show();
        }
        #endregion


        /// <summary>
        /// Returns the queue position of the selected pending item's job, or -1 when none is
        /// selected. If several are selected, the last one in list order wins.
        /// </summary>
        private int getSelectedJob()
        {
            int ret = -1;

            foreach (object item in lstbxPending.Items)
            {
                if (((JobListBoxItem)item).IsSelected)
                {
                    // The lookup is made against m_JobQueue, whose enumeration also yields
                    // building jobs, so the result need not equal the item's Index in the pending
                    // list.
                    ret = m_JobQueue.IndexOf(((JobListBoxItem)item).JobData);
                }
            }
            return ret;
        }


        private void UpdateJobIcons()
        {
            foreach (object item in lstbxPending.Items)
            {
                JobListBoxItem itm = (JobListBoxItem)item;
            }
        }

        void m_JobQueue_UpdateQueue(object sender)
        {
            // CheckAccess is false when the queue raises the event from another thread.
            // BeginInvoke reposts this same handler asynchronously on the UI thread, and the
            // return stops the worker thread from touching the bound collections, which WPF
            // rejects.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new UpdateQueueEventHandler(m_JobQueue_UpdateQueue), sender);
                return;
            }
            DisplayJobQueue();            
        }
        
        private void DisplayJobQueue()
        {
            // Every update discards the old items and creates new ones, so the previous selection
            // is not carried over.
            _LstBxBuilding.Clear();
            _LstBxPending.Clear();

            // display items in queue if any
            
            int _jobcount = 0;
            foreach (JobRecord jr in m_JobQueue)
            {
                // Jobs whose status is neither BUILDING nor PENDING appear in neither list.
                if (jr.JobStatus == PRINT_QUEUE_TYPES.BUILDING)
                {
                    _LstBxBuilding.Add(CreateJobListBoxItem(LISTLOCATION.SINGLE, jr));
                    // Every building job uses the single template; its Index is its position
                    // within the building list.
                    _LstBxBuilding.Last().Index = _LstBxBuilding.IndexOf(_LstBxBuilding.Last());
                }
                else
                {
                    if (jr.JobStatus == PRINT_QUEUE_TYPES.PENDING)
                    {
                        // The first queued job gets the top template, the last queued job the
                        // bottom template and the others the middle template.
                        if (_jobcount == 0)
                            _LstBxPending.Add(CreateJobListBoxItem(LISTLOCATION.FIRST, jr));
                        else if (_jobcount == m_JobQueue.Count(j => j.JobStatus == PRINT_QUEUE_TYPES.PENDING) - 1)
                            _LstBxPending.Add(CreateJobListBoxItem(LISTLOCATION.LAST, jr));
                        else
                            _LstBxPending.Add(CreateJobListBoxItem(LISTLOCATION.MIDDLE, jr));
                        
                        // Index is the item's position within the pending list, not its position
                        // in the job queue; getSelectedJob looks up the item's job in the queue.
                        _LstBxPending.Last().Index = _LstBxPending.IndexOf(_LstBxPending.Last());
                        // _jobcount counts only pending jobs. Three pending jobs get FIRST, MIDDLE
                        // and LAST, and two get FIRST and LAST. A lone pending job matches the
                        // _jobcount == 0 branch first, so it gets FIRST, not LAST.
                        _jobcount++; 
                    }
                }
            }
        }

        /// <summary>
        /// Builds an item's visuals in code. FindResource throws if a template key is missing, and
        /// any other LISTLOCATION value leaves the item's default template in place.
        /// </summary>
        private JobListBoxItem CreateJobListBoxItem(LISTLOCATION loc, JobRecord job)
        {
            JobListBoxItem item = new JobListBoxItem();

            item.JobData = job;

            switch (loc)
            {
                case LISTLOCATION.SINGLE:
                    item.Template = (ControlTemplate)this.FindResource("ListBoxItemTemplate");
                    break;
                case LISTLOCATION.FIRST:
                    item.Template = (ControlTemplate)this.FindResource("TopListBoxItemTemplate");
                    break;
                case LISTLOCATION.LAST:
                    item.Template = (ControlTemplate)this.FindResource("BottomListBoxItemTemplate");
                    break;
                case LISTLOCATION.MIDDLE:
                    item.Template = (ControlTemplate)this.FindResource("MiddleListBoxItemTemplate");
                    break;
            }


            // The 400-wide outer grid holds the horizontal panel with the 325-wide text grid,
            // which leaves room on the right for the arrow that shares the outer grid cell.
            Grid grid = new Grid { Width = 400 };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            Grid tGrid = new Grid() { Width = 325 };

            Label labelJobName = new Label
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontStyle = FontStyles.Italic,
                FontSize = 18,
                Foreground = (Brush)this.FindResource("FontColor"),
                Margin = new Thickness { Top = -3, Left = 5 },
                Content = job.JobName
            };
            // The labels are kept on the item so that JobName and the time text can be read or
            // changed later without walking the visual tree.
            item.lblJobName = labelJobName;

            tGrid.RowDefinitions.Add(new RowDefinition());
            tGrid.RowDefinitions[0].Height = new GridLength(32);

            tGrid.Children.Add(labelJobName);
            Grid.SetRow(labelJobName, 0);

            Label labelJobTime = new Label
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontStyle = FontStyles.Italic,
                FontSize = 12,
                Foreground = (Brush)this.FindResource("FontColor"),
                Margin = new Thickness { Top = -10, Left = 10 },
                Content = "Print Time Est: " + Common.convertTimespanToString(new TimeSpan(0, 0, (int)job.BTE))
            };
            item.lblJobTime = labelJobTime;

            tGrid.RowDefinitions.Add(new RowDefinition());
            tGrid.RowDefinitions[1].Height = new GridLength(13);

            tGrid.Children.Add(labelJobTime);    
            Grid.SetRow(labelJobTime, 1);

            panel.Children.Add(tGrid);
            grid.Children.Add(panel);

            Image arrow = new Image();
            // A pack URI that resolves the icon from the application's own resources.
            Uri ip = new Uri(@"pack://application:,,,/Icons/arrow_right.png");
            arrow.Source = new BitmapImage(ip);
            arrow.Height = 40;
            // The Tag links the arrow back to its item, which is how NextMenu_MouseLeftButtonDown
            // finds the job.
            arrow.Tag = item;
            arrow.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            arrow.Margin = new Thickness { Right = 5 };
            arrow.MouseLeftButtonDown += NextMenu_MouseLeftButtonDown;

            grid.Children.Add(arrow);
            item.ControlIcon   = arrow;

            item.Content = grid;
            item.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            item.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            return item;
        }
 

        #region - Buttons Clicked -
        /// <summary>
        /// Removes the job, asks the queue to force an update, and then rebuilds both lists
        /// directly.
        /// </summary>
        public void DeleteJob(JobRecord jobRecord)
        {
            m_JobQueue.DeleteJob(jobRecord);

            m_JobQueue.forceUpdate();

            DisplayJobQueue();
        }

        public void CopyJob(JobRecord jobRecord)
        {
            // Unlike DeleteJob, this rebuilds the lists without calling forceUpdate on the queue.
            m_JobQueue.CopyJob(jobRecord);

            DisplayJobQueue();
        }


        void btnTestSelect_Click(object sender, RoutedEventArgs e)
        {
        }


        void btnPromoteTop_Click(object sender, RoutedEventArgs e)
        {
            // This is a queue position from getSelectedJob; -1 means nothing is selected, and
            // nothing moves.
            int listIndex = getSelectedJob();
            if (listIndex >= 0)
            {
                _selectedIndex = 0;
                m_JobQueue.MoveJobToTop(listIndex);
            }
        }
        void btnPromoteUp_Click(object sender, RoutedEventArgs e)
        {
            int listIndex = getSelectedJob();
            if (listIndex > 0)
            {
                _selectedIndex = listIndex - 1;
            }
        }
        void btnPromoteDown_Click(object sender, RoutedEventArgs e)
        {
            int listIndex = getSelectedJob();
            if (listIndex >= 0 && listIndex < m_JobQueue.Count)
            {
                _selectedIndex = listIndex + 1;
            }
        }

        // Queue clicked
        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding keeps this window instance alive so _Show can display it again; a WPF window
            // that has been closed cannot be shown again. The event is raised with null arguments.
            this.Hide();
            ShowDLGEditQueueEvent(this, null);
        }

        // Diagnostic clicked
        private void lbxItmDiagnosticBuilds_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            ShowDLGDiagnosticBuildEvent(this, null);
        }

        // Build History clicked
        private void lbxItmBuildHistory_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            ShowDLGBuildHistoryEvent(this, null);
        }
        #endregion


        #region - IMAGE CLICKED -
        void NextMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast relies on the sender being an arrow image built by CreateJobListBoxItem,
            // whose Tag is the JobListBoxItem.
            JobRecord Job = ((JobListBoxItem)((Image)sender).Tag).JobData;

            ShowDLGEventArgs ea = new ShowDLGEventArgs(this.WindowName, Job);
            
            this.Hide();
            ShowDLGJobInfoEvent(this, ea);
        }
        #endregion

        #region - Delete JOb -
        private void DeleteJob_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            JobRecord job = ((JobListBoxItem)((Image)sender).Tag).JobData;

            DLGMessageBox msg = new DLGMessageBox();
            // The owner is the main window assigned in _Show. Only a Yes answer deletes the job.
            MessageBoxResult res = msg._ShowDialog((MainWindow)Owner, "Delete Job: " + job.JobName);
           
            if (res == MessageBoxResult.Yes ) // delete job
            {
                m_JobQueue.DeleteJob(job);
            }
		}
		#endregion

        #region - Handle Buttons Clicked
        private void btnQueue_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnCompleted_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            // These four handlers differ only in the SCREENTYPE name they pass, which tells the
            // history dialog which set of builds to show.
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.History.ToString()));
        }
        private void btnAborted_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Aborted.ToString()));
        }
        private void btnDeleted_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Deleted.ToString()));
        }
        private void btnDiag_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            ShowDLGBuildHistoryEvent(this, new StringEventArgs(SCREENTYPE.Test.ToString()));
        }
        #endregion
    }



    /// <summary>
    /// A list box row that carries its JobRecord together with the labels and icons created for it
    /// in CreateJobListBoxItem.
    /// </summary>
    internal class JobListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Stays -1 until DisplayJobQueue sets the item's position within its own list.
        /// </summary>
        private int m_Index = -1;
        private bool _isDelete = false;
        private Label m_lblJobName;
        private Label _lblJobTime;
        private JobRecord _Job;
        
        private Image _StatusIcon;
        private Image _ControlIcon;

        public int Index { get { return m_Index; } set { m_Index = value; } }
        public bool Delete { get { return _isDelete; } set { _isDelete = value; } }
        public Label lblJobName { get { return m_lblJobName; } set { m_lblJobName = value; } }
        public Label lblJobTime { get { return _lblJobTime; } set { _lblJobTime = value; } }

        /// <summary>
        /// Reads and writes the job name label directly, so lblJobName must be assigned first, as
        /// CreateJobListBoxItem does.
        /// </summary>
        public string JobName { get { return (string)m_lblJobName.Content; } set { m_lblJobName.Content = value; } }
        public JobRecord JobData { get { return _Job; } set { _Job = value; } }

        public Image StatusIcon { get { return _StatusIcon; } set { _StatusIcon = value; } }
        public Image ControlIcon { get { return _ControlIcon; } set { _ControlIcon = value; } }

    }

}
