using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGMiscSysStat.xaml
    /// </summary> 
    public partial class DLGMiscSysStat : Window, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Each setter raises this event without a null check, so a binding or handler must be
        /// attached first.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised without a null check when the System item is clicked, so a subscriber must be
        /// attached before that click.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainStatusEvent;

        #endregion //Events

        #region Local Data

        private MACHINEMODE m_MachineMode;
        /// <summary>
        /// These status strings are defaults shown until the setters replace them.
        /// </summary>
        string m_LampOutput = "47% - Schedule Service!";
        string m_XEncoder = "20% - Schedule Service!";

        int m_PMSchedule = 70;

        #endregion //Local Data

        #region Properties
        /// <summary>
        /// Get or Set the Machine Mode
        /// </summary>
        public MACHINEMODE MachineMode
        {
            get { return m_MachineMode; }
            set
            {
                m_MachineMode = value;
                (this.PropertyChanged)(this, new PropertyChangedEventArgs("MachineMode"));
            }
        }

    
        public string LampOutput
          
        {
            get { return m_LampOutput; }
            set
            {
                m_LampOutput = value;
                (this.PropertyChanged)(this, new PropertyChangedEventArgs("LampOutput"));
            }
        }
        public string XEncoder
        {
            get { return m_XEncoder; }
            set
            {
                m_XEncoder = value;
                (this.PropertyChanged)(this, new PropertyChangedEventArgs("XEncoder"));
            }
        }
        public int PMSchedule
        {
            get { return m_PMSchedule; }
            set
            {
                m_PMSchedule = value;
                (this.PropertyChanged)(this, new PropertyChangedEventArgs("PMSchedule"));
            }
        }

        #endregion              //Properties

        #region Constructor
        public DLGMiscSysStat()
        {
            this.InitializeComponent();
        }
        #endregion //Constructor

        #region Show
        public void _Show(MainWindow Win)
        {
            
            // Get the current location of the Main Window.
            this.Owner = Win;
            // Covers the main window's second grid row and leaves row 0 showing. The main window's
            // layout must have been measured, or the heights come out as zero.
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            this.Show();
        }
        #endregion//Show    
        #region Event Handers
      /// <summary>
        /// This event hanlder is called when the user clicks on the System menu item.
        /// This will hide the dialog and call the Main Status dialog to be displayed.
        /// </summary>
        private void lbxItmSystem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides instead of closing, so the same instance can be shown again by calling _Show.
            this.Hide();
            ShowDLGMainStatusEvent(this, null);
        }
        #endregion //Event
        #region Buttons

        /// <summary>
        /// The message box uses the parameterless constructor, so it shows Yes and No. The answer
        /// is not used.
        /// </summary>
        private void btnCheckXEncoder_Click(object sender, RoutedEventArgs e)
        {
            DLGMessageBox MsgBox = new DLGMessageBox();
            // The owner is cast to MainWindow, which throws InvalidCastException unless _Show has
            // set the owner to a MainWindow.
            MsgBox._ShowDialog((MainWindow)Owner, "Proceed Only with a Clean Platform");
        }
        #endregion //Buttons


        
    }
}
