/*
 * Runs a window that lists the pending jobs of the shared JobQueue and lets the user reorder, copy
 * and delete them. Queue changes arrive through the UpdateQueue event. They are moved onto the UI
 * thread and rebuild the whole row collection through DisplayJobQueue, which builds each row with
 * CreateJobListBoxItem. Buttons and drag-and-drop turn the selected rows into queue positions and
 * call the queue's move, copy and delete methods. _Show pauses the queue's updates while the
 * window is up and _Hide lifts that pause. Other dialogs are reached by hiding this window and
 * raising one of five events.
 */
using JalnoRia;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGBuildQueueEdit.xaml
    /// </summary>
    public partial class DLGBuildQueueEdit : System.Windows.Window
    {
        const bool _testQueue = false;
        bool _AllowUpdate = true;
        /// <summary>
        /// Private backing delegate for the public event below. The add and remove accessors
        /// combine handlers into it and remove them from it, and the click handler calls Invoke on
        /// it directly.
        /// </summary>
        private event ShowDLGEventHandler ShowDLGMainPrintEventHandler;
        /// <summary>
        /// Raised with null arguments after this window hides itself, so a subscriber can show the
        /// main print dialog.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainPrintEvent
        {
            add
            {
                this.ShowDLGMainPrintEventHandler = (ShowDLGEventHandler)Delegate.Combine(this.ShowDLGMainPrintEventHandler, value);
            }
            remove
            {
                this.ShowDLGMainPrintEventHandler = (ShowDLGEventHandler)Delegate.Remove(this.ShowDLGMainPrintEventHandler, value);
            }
        }

        private event ShowDLGEventHandler ShowDLGJobInfoEventHandler;
        /// <summary>
        /// Raised with the clicked row's JobRecord wrapped in ShowDLGEventArgs, so a subscriber can
        /// show that job's details.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGJobInfoEvent
        {
            add
            {
                this.ShowDLGJobInfoEventHandler = (ShowDLGEventHandler)Delegate.Combine(this.ShowDLGJobInfoEventHandler, value);
            }
            remove
            {
                this.ShowDLGJobInfoEventHandler = (ShowDLGEventHandler)Delegate.Remove(this.ShowDLGJobInfoEventHandler, value);
            }
        }

        private event ShowDLGEventHandler ShowDLGBuildHistoryEventHandler;
        public event ShowDLGEventHandler ShowDLGBuildHistoryEvent
        {
            add
            {
                this.ShowDLGBuildHistoryEventHandler = (ShowDLGEventHandler)Delegate.Combine(this.ShowDLGBuildHistoryEventHandler, value);
            }
            remove
            {
                this.ShowDLGBuildHistoryEventHandler = (ShowDLGEventHandler)Delegate.Remove(this.ShowDLGBuildHistoryEventHandler, value);
            }
        }

        private event ShowDLGEventHandler ShowDLGBuildPreviewEventHandler;
        public event ShowDLGEventHandler ShowDLGBuildPreviewEvent
        {
            add
            {
                this.ShowDLGBuildPreviewEventHandler = (ShowDLGEventHandler)Delegate.Combine(this.ShowDLGBuildPreviewEventHandler, value);
            }
            remove
            {
                this.ShowDLGBuildPreviewEventHandler = (ShowDLGEventHandler)Delegate.Remove(this.ShowDLGBuildPreviewEventHandler, value);
            }
        }

        private event ShowDLGEventHandler ShowDLGDiagnosticBuildEventHandler;
        public event ShowDLGEventHandler ShowDLGDiagnosticBuildEvent
        {
            add
            {
                this.ShowDLGDiagnosticBuildEventHandler = (ShowDLGEventHandler)Delegate.Combine(this.ShowDLGDiagnosticBuildEventHandler, value);
            }
            remove
            {
                this.ShowDLGDiagnosticBuildEventHandler = (ShowDLGEventHandler)Delegate.Remove(this.ShowDLGDiagnosticBuildEventHandler, value);
            }
        }




        /// <summary>
        /// Bound as the ListBox's ItemsSource in the constructor. DisplayJobQueue clears and
        /// refills it, so it holds only the rows of the latest rebuild.
        /// </summary>
        ObservableCollection<JobListBoxItem> _LstBxItem = new ObservableCollection<JobListBoxItem>();

        /// <summary>
        /// The JobQueue singleton. Rows store JobRecord references into it, and every move, copy
        /// and delete turns a row back into a queue position through IndexOf.
        /// </summary>
        JobQueue m_JobQueue;
        Point _referencePoint;
        /// <summary>
        /// Set to -1 on each _Show. The move handlers set it to the list position the moved job is
        /// expected to reach.
        /// </summary>
        int _selectedIndex = -1;
        bool _AllowMultiSelect;

        public DLGBuildQueueEdit()
        {
            InitializeComponent();

            m_JobQueue = JobQueue.Instance;
            // Subscribes before initQueue, so any update raised while the queue initialises
            // already reaches this window.
            m_JobQueue.UpdateQueue += new UpdateQueueEventHandler(m_JobQueue_UpdateQueue);

            m_JobQueue.initQueue(false);

            lstbxMenu.ItemsSource = _LstBxItem;
            // Every row container gets drop permission plus the click, drop and mouse-move
            // handlers through this style, because the rows are created in code rather than in
            // XAML.
            Style style = new Style(typeof(JobListBoxItem));
            style.Setters.Add(new Setter(Control.AllowDropProperty, true));
            style.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(lstbxItem_PreviewMouseLeftButtonDown)));
            style.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(LstBxItem_Drop)));
            style.Setters.Add(new EventSetter(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(OnPreviewMouseMove)));
            lstbxMenu.ItemContainerStyle = style;




        }

        /// <summary>
        /// Lays this window over the owner's second grid row: same left and width, top just below
        /// the first row, height equal to the second row. It then pauses queue updates so the list
        /// is not rebuilt while the user works on it.
        /// </summary>
        public void _Show(MainWindow Win)
        {

            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            _selectedIndex = -1;
            m_JobQueue.pauseUpdates(true);


            // The title's middle column takes the width the outer columns leave, less 10. For
            // example, with an owner 800 wide and outer columns of 100 and 150, it gets 800 - (100
            // + 150 + 10) = 540.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            Show();




        }


        /// <summary>
        /// Counterpart of _Show. It lifts the update pause before hiding, so the queue can notify
        /// again once the window is gone.
        /// </summary>
        public void _Hide()
        {

            m_JobQueue.pauseUpdates(false);
            Hide();

        }



        /// <summary>
        /// Returns the queue positions of the selected rows' jobs. This is empty when nothing is
        /// selected.
        /// </summary>
        List<int> getSelectedJob()
        {

            List<int> JobSelected = new List<int>();
            foreach (JobListBoxItem Item in lstbxMenu.Items)
            {

                if (Item.IsSelected)
                {
                    JobSelected.Add(m_JobQueue.IndexOf(Item.JobData));
                }

            }

            return JobSelected;


        }

        void UpdateJobIcons()
        {

            foreach (JobListBoxItem Item in lstbxMenu.Items)
            {

            }



        }





        /// <summary>
        /// Both navigation handlers hide this window first and then raise their event. Invoke is
        /// called with no null check, so a subscriber has to be attached before the item is
        /// clicked.
        /// </summary>
        private void lbxItmDiagnosticBuilds_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _Hide();
            ShowDLGDiagnosticBuildEventHandler.Invoke(this, null);

        }

        private void lbxItmBuildHistory_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            _Hide();
            ShowDLGBuildHistoryEventHandler.Invoke(this, null);

        }

        /// <summary>
        /// The clicked image carries its row in Tag, set in CreateJobListBoxItem, which is how the
        /// handler reaches the row's JobRecord.
        /// </summary>
        private void NextMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            JobRecord jobRecord = ((sender as System.Windows.Controls.Image).Tag as JobListBoxItem).JobData;
            ShowDLGEventArgs ShowArgs = new ShowDLGEventArgs(jobRecord);

            _Hide();
            ShowDLGJobInfoEventHandler.Invoke(this, ShowArgs);
        }

        /// <summary>
        /// Runs as a preview event, so IsSelected still shows the state from before the ListBox
        /// handles the click.
        /// </summary>
        private void lstbxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


            if (sender is JobListBoxItem)
            {
                JobListBoxItem Item = sender as JobListBoxItem;

                // In single-select mode, every other row is deselected and every row's status icon
                // is hidden, including the clicked row's. The clicked row's icon is then decided
                // below.
                if (_AllowMultiSelect == false)
                {

                    foreach (JobListBoxItem ItemCtrl in lstbxMenu.Items)
                    {
                        if (ItemCtrl != Item)
                        { ItemCtrl.IsSelected = false; }
                        ItemCtrl.StatusIcon.Visibility = Visibility.Hidden;

                    }
                }

                // A row that was not selected before this click gets its status icon shown. An
                // already selected row has its icon hidden.
                if (Item.IsSelected)
                {
                    Item.StatusIcon.Visibility = Visibility.Hidden;
                    Item.IsSelected = true;
                }
                else
                {
                    Item.StatusIcon.Visibility = Visibility.Visible;
                    Item.IsSelected = false;

                }
            }


        }

        /// <summary>
        /// Each move with the left button held starts a worker thread. The thread waits 100 ms and
        /// then calls doDragDrop on the UI thread, because DoDragDrop must run on the thread that
        /// owns the row.
        /// </summary>
        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            ThreadStart starter = null;

            if (sender is JobListBoxItem && (e.LeftButton == MouseButtonState.Pressed))
            {
                if (starter == null)
                {
                    starter = delegate
                        {
                            // Delay the execution of DoDragDrop for 100ms to allow the Drop target to update its highlighting
                            Thread.Sleep(100);
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { doDragDrop(sender); }));
                        };
                }
                new Thread(starter).Start();

            }
        }


        /// <summary>
        /// Checks again that the pointer is still over the row and the button still held, because
        /// the state may have changed during the 100 ms delay. Without this check, a drag could
        /// start after the user has let go. The row itself is the drag data.
        /// </summary>
        private void doDragDrop(object sender)
        {
            JobListBoxItem item = sender as JobListBoxItem;
            if ((sender as UIElement).IsMouseOver && (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed))
            {
                DragDrop.DoDragDrop(item, item, System.Windows.DragDropEffects.Move);
            }
        }

        private void LstBxItem_Drop(object sender, DragEventArgs e)
        {
            // The dragged data is the row object itself, placed there by doDragDrop. Other drag
            // data gives null and the drop is ignored.
            JobListBoxItem draggedItem = e.Data.GetData(typeof(JobListBoxItem)) as JobListBoxItem;
            if (draggedItem == null)
            {
                return;
            }
            JobListBoxItem parent = (JobListBoxItem)sender;
            // The row's Index is its list position and selects it again; MoveJob takes the queue
            // positions of the two rows' jobs.
            _selectedIndex = parent.Index;

            // Moves the dragged job to the target job's queue position. For example, dropping the
            // job at queue position 4 onto the job at position 1 calls MoveJob(4, 1). The list is
            // not rebuilt here.
            m_JobQueue.MoveJob(m_JobQueue.IndexOf(draggedItem.JobData), m_JobQueue.IndexOf(parent.JobData));


        }

        /// <summary>
        /// The queue may raise UpdateQueue from another thread. This handler re-posts itself
        /// through BeginInvoke onto the Dispatcher and returns, so DisplayJobQueue only ever
        /// touches the controls on the UI thread.
        /// </summary>
        void m_JobQueue_UpdateQueue(Object sender)
        {

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    new UpdateQueueEventHandler(m_JobQueue_UpdateQueue),
                    new object[] { sender });

                return;
            }

            DisplayJobQueue();
        }


        /// <summary>
        /// Rebuilds the whole list from the queue, which loses the current selection. Only jobs
        /// whose status is PENDING are listed.
        /// </summary>
        private void DisplayJobQueue()
        {


            // For example, with three pending jobs and one job of another status, the pending jobs
            // get FIRST, MIDDLE and LAST, because the third has i == 2 == 3 - 1. With only one
            // pending job, i is 0, so it gets FIRST and never LAST.
            _LstBxItem.Clear();
            int i = 0;
            foreach (JobRecord jobRecord in m_JobQueue)
            {
                if (jobRecord.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING)
                {
                    // i counts listed rows, and the LAST check compares it with the number of
                    // listed jobs, so the last listed row gets the bottom template.
                    if (i == 0)
                    {
                        _LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.FIRST, jobRecord));
                    }
                    else if (i == m_JobQueue.Count(j => j.JobStatus == JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING) - 1)
                    {
                        _LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.LAST, jobRecord));

                    }
                    else
                    {
                        _LstBxItem.Add(CreateJobListBoxItem(LISTLOCATION.MIDDLE, jobRecord));
                    }
                    // Index is the row's position in this list, not in the queue. The move, copy
                    // and delete handlers look up the row's job in the queue instead.
                    _LstBxItem.Last().Index = _LstBxItem.IndexOf(_LstBxItem.Last());
                    i++;
                }

            }

            // Rebuilding while the window is active pauses updates again. This restores the pause
            // after a move handler has lifted it.
            if (this.IsActive)
            {
                m_JobQueue.pauseUpdates(true);
            }

        }

        /// <summary>
        /// Builds one row. A 400-wide grid holds a horizontal stack and a right-aligned image. The
        /// stack holds a hidden status icon and the italic job name. The list position picks the
        /// top, middle or bottom template.
        /// </summary>
        private JobListBoxItem CreateJobListBoxItem(LISTLOCATION loc, JobRecord job)
        {


            JobListBoxItem Item = new JobListBoxItem();
            Item.JobData = job;

            System.Windows.Controls.Grid MasterGrd = new System.Windows.Controls.Grid();
            MasterGrd.Width = 400;




            System.Windows.Controls.StackPanel StkPanel = new System.Windows.Controls.StackPanel();

            StkPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;

            System.Windows.Controls.Image Icon;

            Icon = new System.Windows.Controls.Image();
            Icon.Name = "SelectedIcon";

            switch (loc)
            {
                case LISTLOCATION.FIRST:
                    Item.Template = this.FindResource("TopListBoxItemTemplate") as System.Windows.Controls.ControlTemplate;
                    break;
                case LISTLOCATION.LAST:
                    Item.Template = this.FindResource("BottomListBoxItemTemplate") as System.Windows.Controls.ControlTemplate;
                    break;
                case LISTLOCATION.MIDDLE:
                    Item.Template = this.FindResource("MiddleListBoxItemTemplate") as System.Windows.Controls.ControlTemplate;
                    break;

            }


            Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Icons/connect_good.png"));
            Icon.Height = 45;
            // Both images keep their row in Tag, so a click on either one can find the row and its
            // job.
            Icon.Tag = Item;
            Icon.Visibility = Visibility.Hidden;
            Icon.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Icon.Margin = new Thickness(5, 0, 0, 0);
            StkPanel.Children.Add(Icon);

            // Kept on the row so the selection handler can show or hide this icon without
            // searching the visual tree.
            Item.StatusIcon = Icon;

            System.Windows.Controls.Label lblJobName = new System.Windows.Controls.Label();
            lblJobName.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lblJobName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            lblJobName.FontStyle = System.Windows.FontStyles.Italic;
            lblJobName.FontSize = 18;
            lblJobName.Foreground = (Brush)this.FindResource("FontColor");
            lblJobName.Content = job.JobName;

            Item.lblJobName = lblJobName;
            StkPanel.Children.Add(lblJobName);
            MasterGrd.Children.Add(StkPanel);

            Icon = new System.Windows.Controls.Image();
            Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Images/icons/Lines-01-01.png"));
            Icon.Height = 45;
            Icon.Tag = Item;
            Icon.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Icon.Margin = new Thickness(0, 0, 5, 0);
            MasterGrd.Children.Add(Icon);
            Item.ControlIcon = Icon;


            Item.Content = MasterGrd;
            Item.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            Item.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            return Item;
        }

        /// <summary>
        /// Changes the queue and rebuilds the list at once, instead of waiting for the queue's
        /// UpdateQueue event. The current selection is lost.
        /// </summary>
        public void DeleteJob(JobRecord jobRecord)
        {

            m_JobQueue.DeleteJob(jobRecord);
            DisplayJobQueue();

        }

        public void CopyJob(JobRecord jobRecord)
        {

            m_JobQueue.CopyJob(jobRecord);
            DisplayJobQueue();

        }


        private void btnTestSelect_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only a single selected row is moved to the top. Several rows get "Please select only one
        /// job!" and none gets "No job selected!".
        /// </summary>
        private void btnPromoteTop_Click(object sender, RoutedEventArgs e)
        {
            List<int> JobIndexes = getSelectedJob();

            if (JobIndexes.Count == 1)
            {
                _selectedIndex = 0;
                m_JobQueue.MoveJobToTop(JobIndexes.First());
            }
            else
            {
                if (JobIndexes.Count > 1)
                {

                    DLGMessageBox dlgMsgBox1 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox1._ShowDialog(Owner as MainWindow, "Please select only one job!");

                }
                else
                {
                    DLGMessageBox dlgMsgBox2 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox2._ShowDialog(Owner as MainWindow, "No job selected!");

                }


            }



        }

        private void btnPromoteUp_Click(object sender, RoutedEventArgs e)
        {

            List<int> JobIndexes = getSelectedJob();

            if (JobIndexes.Count == 1)
            {
                // The expected new list position is one above the old one. For example, a job at
                // queue position 3 gives _selectedIndex 2. The pause is then lifted, and
                // DisplayJobQueue sets it again when it rebuilds while the window is active.
                _selectedIndex = JobIndexes.First() - 1;
                m_JobQueue.MoveJobUp(JobIndexes.First());

                m_JobQueue.pauseUpdates(false);

            }
            else
            {

                if (JobIndexes.Count > 1)
                {

                    DLGMessageBox dlgMsgBox1 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox1._ShowDialog(Owner as MainWindow, "Please select only one job!");

                }
                else
                {
                    DLGMessageBox dlgMsgBox2 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox2._ShowDialog(Owner as MainWindow, "No job selected!");

                }



            }

        }

        private void btnPromoteDown_Click(object sender, RoutedEventArgs e)
        {

            List<int> JobIndexes = getSelectedJob();

            // The position comes from IndexOf on the queue, so the second test compares it with
            // the full queue count, including jobs that are not pending.
            if (JobIndexes.Count == 1 && JobIndexes.First() < m_JobQueue.Count)
            {
                // For example, a job at queue position 2 gives _selectedIndex 3, and it is moved
                // down one place.
                _selectedIndex = JobIndexes.First() + 1;
                m_JobQueue.MoveJobDown(JobIndexes.First());
                m_JobQueue.pauseUpdates(false);


            }
            else
            {
                if (JobIndexes.Count > 1)
                {


                    DLGMessageBox dlgMsgBox1 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox1._ShowDialog(Owner as MainWindow, "Please select only one job!");

                }
                else
                {
                    DLGMessageBox dlgMsgBox2 = new DLGMessageBox(MessageBoxButton.OK);
                    dlgMsgBox2._ShowDialog(Owner as MainWindow, "No job selected!");

                }

            }



        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            _Hide();
            ShowDLGMainPrintEventHandler.Invoke(this, null);
        }

        /// <summary>
        /// Any count other than exactly one selected row, including several, gets the "No job
        /// selected!" message.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            List<int> JobIndexes = getSelectedJob();

            if (JobIndexes.Count == 1)
            {




                DLGMessageBox dlgMsgBox = new DLGMessageBox(MessageBoxButton.YesNo);
                MessageBoxResult result = dlgMsgBox._ShowDialog(Owner as MainWindow, "Delete selected job?");

                if (result == MessageBoxResult.Yes)
                {

                    // The loop runs once, because the count was checked to be 1. The index is the
                    // queue position of the selected row's job.
                    foreach (int Index in JobIndexes)
                    {
                        // Looks up the JobRecord at that queue position and deletes it. The 250 ms
                        // sleep runs on the UI thread, so the window does not respond while it
                        // waits. The rebuild follows once, after the loop.
                        m_JobQueue.DeleteJob(m_JobQueue.GetJobRecord(Index));
                        System.Threading.Thread.Sleep(250);
                    }

                    DisplayJobQueue();
                }

            }
            else
            {
                DLGMessageBox dlgMsgBox = new DLGMessageBox(MessageBoxButton.OK);
                dlgMsgBox._ShowDialog(Owner as MainWindow, "No job selected!");

            }


        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {

            List<int> JobIndexes = getSelectedJob();

            if (JobIndexes.Count == 1)
            {




                DLGMessageBox dlgMsgBox = new DLGMessageBox(MessageBoxButton.YesNo);
                MessageBoxResult result = dlgMsgBox._ShowDialog(Owner as MainWindow, "Copy selected job?");

                if (result == MessageBoxResult.Yes)
                {

                    foreach (int Index in JobIndexes)
                    {
                        // Goes through the public CopyJob, which rebuilds the list after each
                        // copy, so no separate rebuild follows the loop.
                        CopyJob(m_JobQueue.GetJobRecord(Index));
                        System.Threading.Thread.Sleep(250);
                    }
                }

            }
            else
            {
                DLGMessageBox dlgMsgBox = new DLGMessageBox(MessageBoxButton.OK);
                dlgMsgBox._ShowDialog(Owner as MainWindow, "No job selected!");

            }


        }




        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {

        }






    }
}
