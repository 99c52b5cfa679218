using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGMaterialCartridgeInfo.xaml
    /// </summary> 
    public partial class DLGMaterialCartridgeInfo : Window, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised directly by every property setter with no null check, so a setter that runs
        /// before anything has subscribed throws NullReferenceException.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked without a null check when the cartridge item is clicked, so a handler must be
        /// attached before the dialog is shown.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMaterialEvent;

        #endregion // Events

        #region Properties

        private string m_MaterialType = "Some Material";
        /// <summary>
        /// Name of material in the Cartridge in the printer
        /// </summary>
        public string MaterialType
        {
            get { return m_MaterialType; }
            set { m_MaterialType = value; PropertyChanged(this, new PropertyChangedEventArgs("MaterialType")); }
        }

        private string m_MaterialStatus = "Unknown";
        /// <summary>
        /// Service Status of Material
        /// </summary>
        public string MaterialStatus
        {
            get { return m_MaterialStatus; }
            set { m_MaterialStatus = value; PropertyChanged(this, new PropertyChangedEventArgs("MaterialStatus")); }
        }

        private int m_MaterialSlot = 3;
        /// <summary>
        /// MaterialSlot if multiple material cartridges are connected to printer
        /// </summary>
        public int MaterialSlot
        {
            get { return m_MaterialSlot; }
            set { m_MaterialSlot = value; PropertyChanged(this, new PropertyChangedEventArgs("MaterialSlot")); }
        }

        /// <summary>
        /// The default is today's date in the current culture's short format, shown until _Show
        /// supplies a real batch value.
        /// </summary>
        private string m_MatBatchNumber = System.DateTime.Now.ToShortDateString();
        /// <summary>
        /// Production Batch Number.	String [or System Time]
        /// </summary>
        public string MatBatchNumber
        {
            get { return m_MatBatchNumber; }
            set { m_MatBatchNumber = value; PropertyChanged(this, new PropertyChangedEventArgs("MatBatchNumber")); }
        }

        private string m_MaterialWeight = "2.0 kg";
        /// <summary>
        /// Remaining Material Cartridge weight
        /// </summary>
        public string MaterialWeight
        {
            get { return m_MaterialWeight; }
            set { m_MaterialWeight = value; PropertyChanged(this, new PropertyChangedEventArgs("MaterialWeight")); }
        }

        /// <summary>
        /// The leading underscore is part of the binding path, so the XAML must bind to "_Color"
        /// exactly.
        /// </summary>
        private string m_Color = "Blue";
        /// <summary>
        /// Material Binder Color
        /// </summary>
        public string _Color
        {
            get { return m_Color; }
            set { m_Color = value; PropertyChanged(this, new PropertyChangedEventArgs("_Color")); }
        }

        /// <summary>
        /// Defaults to today's date as a string, so an expiry shown before _Show runs always reads
        /// as today.
        /// </summary>
        private string m_MatExpirationDate = System.DateTime.Now.ToShortDateString();
        /// <summary>
        /// Material Expiration Date.		String 
        /// </summary>
        public string MatExpirationDate
        {
            get { return m_MatExpirationDate; }
            set { m_MatExpirationDate = value; PropertyChanged(this, new PropertyChangedEventArgs("MatExpirationDate")); }
        }

        #endregion // Properties

        #region Constructor, Overloaded
        public DLGMaterialCartridgeInfo()
        {
            InitializeComponent();
        }
        #endregion //Constructor, Overloaded

        /// <summary>
        /// Load the Material Cartridge Info and Display it
        /// </summary>
        public void _Show(MainWindow Win, MatInfo info)
        {

     

            // Get the current location of the Main Window.
            this.Owner = Win;
            // Places the dialog over the main window's second grid row, leaving row 0 visible
            // above it; the rows must have been laid out already or ActualHeight is zero.
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;


            // Each assignment raises PropertyChanged, so the bound fields refresh before the
            // window is shown.
            MaterialType = info.type;
            MaterialStatus = info.status;
            MatBatchNumber = info.batch;
            MaterialWeight = info.weight;
            _Color = info.color;
            MatExpirationDate = info.expiration;

            // The middle title column takes whatever the fixed outer columns leave, minus a
            // 10-pixel margin; for example, a width of 800 with outer columns of 100 and 150 gives
            // 540. The outer columns must use fixed widths, since Width.Value is read as pixels,
            // and a negative result makes GridLength throw.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength( Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value+10)) ;

            this.Show();
           
               
                   
        }

    


        /// <summary>
        /// Click the Mouse Left button on the button to hide the window.
        /// </summary>
        private void lbxItmMaterial_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding rather than closing keeps the instance reusable, so _Show can be called on it
            // again.
            this.Hide();
            // Passes null for the second argument, so handlers must not rely on it.
            ShowDLGMaterialEvent(this, null);
        }
    }
}
