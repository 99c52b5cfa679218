/*
 * Presents machine settings (machine mode, filter fan speed, material mode) as bindable properties
 * that raise PropertyChanged so the XAML view refreshes. Clicking a list item opens a DLGComboBox
 * filled with the enum's names and stores the returned choice. A machine mode or fan speed choice
 * is reported through an event, while a material choice is sent to SettingsThread as a numeric
 * code. Incoming configuration and status events from the SettingsThread and MainThread singletons
 * are moved onto the UI thread before they update material mode or enable and disable its item.
 * EnumToRadioBtnGroupConverter binds an enum property to a group of radio buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;

namespace SharkGUI
{
    public partial class DLGMachine : Window, INotifyPropertyChanged
    {
        #region Machine Mode Setting
        /// <summary>
        /// Backing field. The click handler writes it directly, bypassing the setter, and then
        /// raises PropertyChanged itself.
        /// </summary>
        private MACHINEMODE m_MachineMode = MACHINEMODE.UHD;
        #endregion
        #region Filter Fan Speed
        private FILTERFANSPEED m_FilterFanSpeed = FILTERFANSPEED.Medium;
        #endregion

        #region Delegates and Events
        public event DLGButton_ClickEventHandler MachineModeChange;
        public event DLGButton_ClickEventHandler FilterFanSpeedChange;

        /// <summary>
        /// Raised by the three setters and by the click handlers so bound controls re-read the
        /// changed property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised when the settings item is clicked, after this window hides, so the main settings
        /// dialog can be shown in its place.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMainSettingsEvent;
        #endregion
        #region Normal Mode Printing
        public MACHINEMODE MachineMode
        {
            get { return m_MachineMode; }
            set
            {
                m_MachineMode = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("MachineMode"));
            }
        }
        private MATERIALMODE m_MaterialMode;
        public MATERIALMODE MaterialMode
        {
            get { return m_MaterialMode; }
            set
            {
                m_MaterialMode = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("MaterialMode"));

            }
        }
        public FILTERFANSPEED FilterFanSpeed
        {
            get { return m_FilterFanSpeed; }
            set
            {
                m_FilterFanSpeed = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("FilterFanSpeed"));
            }
        }
        #endregion

        #region Data Binding
        private MainThread _mainThread;
        private SettingsThread _settingsThread;
        #endregion Data Binding

        #region Constructor
        public DLGMachine()
        {
            InitializeComponent();
            _settingsThread = SettingsThread.Instance;
            // Subscribing here keeps MaterialMode in step with configuration values reported by
            // the shared SettingsThread.
            _settingsThread.machineConfigurationRecieved += new IntegerRecievedDelegate(_settingsThread_machineConfigurationRecieved);
                        _mainThread = MainThread.Instance;
            // Status reports from the shared MainThread decide whether the material mode item can
            // be clicked.
            _mainThread.StatusRecieved += new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved);
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Must be called with a MainWindow, because the click handlers cast Owner back to
        /// MainWindow to place the option dialogs.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            // Places the window just below the owner's first grid row and sizes it to that grid's
            // second row, so it covers the owner's content area.
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight; //fix margins
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // The middle title column takes what is left after the two outer columns and a
            // 10-pixel allowance. For example, an 800-wide owner with outer columns of 100 and 150
            // gives 800 - (100 + 150 + 10) = 540.
            this.TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (this.TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + this.TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10)); //fix margins
            Show();
        }
        #endregion Public Methods

        #region Private Methods
        private void lbxItmSettings_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hide this window
            this.Hide();
            // Raise event so the main settings dialog is shown
            ShowDLGMainSettingsEvent(this, null);
        }
        private void lbxItmMode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Show MachineMode options
            DLGComboBox machineModeOptions = new DLGComboBox();
            // Populate options list (with MachineMode options)
            List<string> options = new List<string>();
            // Options are listed in Enum.GetValues order, and the dialog's return value is cast
            // straight back to the enum.
            foreach (var item in Enum.GetValues(typeof(MACHINEMODE)))
                options.Add(item.ToString());
            // Show dialog
            this.m_MachineMode = (MACHINEMODE)machineModeOptions._ShowDialog((MainWindow)this.Owner, options);
            // Respond to DLGComboBox event
            PropertyChanged(this, new PropertyChangedEventArgs("MachineMode"));  
            // Pass event back
            MachineModeChange(sender, e);
        }
        private void lbxItmFanSpeed_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Show FilterFanSpeed options
            DLGComboBox filterFanSpeedOptions = new DLGComboBox();
            // Populate options list (with FilterFanSpeed options)
            List<string> options = new List<string>();
            // Same pattern as machine mode: list the enum names, cast the dialog result, notify
            // the view, then pass the click on through FilterFanSpeedChange.
            foreach (var item in Enum.GetValues(typeof(FILTERFANSPEED)))
                options.Add(item.ToString());
            // Show dialog
            this.m_FilterFanSpeed = (FILTERFANSPEED)filterFanSpeedOptions._ShowDialog((MainWindow)this.Owner, options);
            // Respond to DLGComboBox event
            PropertyChanged(this, new PropertyChangedEventArgs("FilterFanSpeed"));  
            // Pass event back
            FilterFanSpeedChange(sender, e);
        }
        private void lbxItmMaterialMode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Show MaterialMode options
            DLGComboBox materialModeOptions = new DLGComboBox();

            // Populate options list (with MaterialMode options)
            List<string> options = new List<string>();
            // Material mode raises no event. It sends its choice to SettingsThread after the
            // switch below.
            foreach (var item in Enum.GetValues(typeof(MATERIALMODE)))
                options.Add(item.ToString());

            // Show dialog
            this.m_MaterialMode = (MATERIALMODE)materialModeOptions._ShowDialog((MainWindow)this.Owner, options);

            // Respond to DLGComboBox event
            PropertyChanged(this, new PropertyChangedEventArgs("MaterialMode"));

            // Turns the enum into the numeric code SettingsThread takes: Multi 0, Upper 1, Lower
            // 2. Any other value keeps the initial 0.
            int machineResult = 0;
            switch (m_MaterialMode)
            {
                case MATERIALMODE.Multi:
                    machineResult = 0;
                    break;
                case MATERIALMODE.Upper:
                    machineResult = 1;
                    break;
                case MATERIALMODE.Lower:
                    machineResult = 2;
                    break;
                default:
                    break;
            }
            _settingsThread.setMaterialConfiguration(machineResult);
        }
        #endregion Private Methods

        #region Data Binding Delegates
        /// <summary>
        /// The reverse of the switch above: codes 0, 1 and 2 map to Multi, Upper and Lower, and any
        /// other code leaves MaterialMode unchanged. The value is assigned through the property so
        /// bound controls are notified.
        /// </summary>
        private void _settingsThread_machineConfigurationRecieved(object sender, IntEventArgs eventArgs)
        {
            // The event can arrive on a non-UI thread. In that case the same handler is queued on
            // the window's Dispatcher, and the early return keeps this call from touching UI
            // state.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    new IntegerRecievedDelegate(_settingsThread_machineConfigurationRecieved),
                    sender, eventArgs);
                return;
            }
            //UI thread part

            if (eventArgs.Value == 0)
                this.MaterialMode = MATERIALMODE.Multi;
            else if (eventArgs.Value == 1)
                this.MaterialMode = MATERIALMODE.Upper;
            else if (eventArgs.Value == 2)
                this.MaterialMode = MATERIALMODE.Lower;
        }
        #endregion Data Binding Delegates

        /// <summary>
        /// Uses the same Dispatcher hand-off as the configuration handler before reading the
        /// status.
        /// </summary>
        private void _mainThread_modelerStatusRecieved(object sender, IntEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved),
                    sender, eventArgs);
                return;
            }
            //UI thread part
            JalnoRia.JalnoRiaEnums.MODELER_STATUS modelerStatus = (JalnoRia.JalnoRiaEnums.MODELER_STATUS)eventArgs.Value;
            // While the modeler status is MODELER_BUILD or MODELER_MOVE_Z, the material mode item
            // is disabled so it can't be changed. Any other status enables it again.
            if (modelerStatus == JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_BUILD || modelerStatus == JalnoRia.JalnoRiaEnums.MODELER_STATUS.MODELER_MOVE_Z)
            {
                lbxItmMaterialMode.IsEnabled = false;
            }
            else
            {
                lbxItmMaterialMode.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Used once per radio button, with the enum member's name as the converter parameter.
    /// </summary>
    public class EnumToRadioBtnGroupConverter : IValueConverter
    {
        #region IValueConverter Members

         public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
             // Checks the button when the bound enum's text equals the parameter, ignoring case.
             // For example, a value of UHD with parameter "uhd" gives a compare result of 0, so
             // the button is checked.
             int result = string.Compare(value.ToString(), (string)parameter, StringComparison.InvariantCultureIgnoreCase);         
             return result == 0;
         }
 
         public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
             // Only enum targets are accepted, because the parameter is parsed as a member name of
             // targetType.
             if (targetType.IsEnum == false)
             {
                 throw new ArgumentException("EnumConverter can only convert value to an Enum Type.");
             }
 
             // A checked button sets the enum to the parameter's member. An unchecked button
             // returns Binding.DoNothing, so the source is not overwritten when the other buttons
             // in the group clear.
             if ( (bool) value == true)
                 return Enum.Parse(targetType, (string)parameter, true);
             else
                 return System.Windows.Data.Binding.DoNothing;
         }
     #endregion
  }
}
