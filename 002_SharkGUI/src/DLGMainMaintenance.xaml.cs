/*
 * Shows a maintenance menu docked over the main window's content row, with items shown and enabled
 * according to two singleton feeds. The modeler status from MainThread enables or disables the
 * diagnostics, material change and upgrades items. The machine-type text from SettingsThread
 * decides which items are visible. Both feeds are subscribed in the constructor, so they can
 * update the menu before _Show is first called. Clicking an item hides the menu and raises the
 * matching event, so a subscriber can open the chosen dialog.
 */
namespace SharkGUI {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using JalnoRia;

    /// <summary>
    /// Interaction logic for DLGMainMaintenance.xaml
    /// </summary>
    public partial class DLGMainMaintenance : Window {
        public event ShowDLGEventHandler ShowDLGPrintDiagnosticsEvent;
        public event ShowDLGEventHandler ShowDLGSystemStatusEvent;
        public event ShowDLGEventHandler ShowDLGSystemUsageEvent;
        public event ShowDLGEventHandler ShowDLGMaterialChange;
        public event ShowDLGEventHandler ShowDLGSystemShutdown;
        public event ShowDLGEventHandler ShowDLGUpgrades;
        public event ShowDLGEventHandler ShowDLGToolsMaintenance;

        readonly MainThread _mainThread;
        readonly SettingsThread _settingsThread;
        /// <summary>
        /// Set by the machine-type handler: true when the text contains "BriviVia 5000" (is5500
        /// likewise for "BriviVia 5500").
        /// </summary>
        private bool is5000;
        private bool is5500;

        public DLGMainMaintenance() {
            InitializeComponent();
            _mainThread = MainThread.Instance;
            _mainThread.StatusRecieved += _mainThread_StatusRecieved;

            _settingsThread = SettingsThread.Instance;
            _settingsThread.machinetypeRecieved += _settingsThread_machinetypeRecieved;
            
            // These three items start hidden and appear only once a machine-type message makes
            // them visible.
            lbxItmUpgrades.Visibility = System.Windows.Visibility.Hidden;
            this.lbxItmToolsMaintenance.Visibility = System.Windows.Visibility.Hidden;
            lbxItmMaterialChange.Visibility = System.Windows.Visibility.Hidden;
        }

        public void _Show(MainWindow Win) {
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            
            // Got to do this 'cause this is the first time its being created and it doesn't scale properly
            this.TitleGrid.ColumnDefinitions.ElementAt<ColumnDefinition>(1).Width = new GridLength(Win.ActualWidth - (this.TitleGrid.ColumnDefinitions.ElementAt<ColumnDefinition>(0).Width.Value + this.TitleGrid.ColumnDefinitions.ElementAt<ColumnDefinition>(2).Width.Value + 10));

            Show();
        }
        private void _mainThread_StatusRecieved(object sender, IntEventArgs eventArgs) {
            // Status events can arrive on another thread, so the call is re-posted to the UI
            // thread with the same arguments before any control is touched.
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.BeginInvoke(new IntegerRecievedDelegate(_mainThread_StatusRecieved), new[] { sender, eventArgs });
            } else {
                var status = (JalnoRiaEnums.MODELER_STATUS)eventArgs.Value;
                switch (status) {
                    // Offline is the only status that re-enables diagnostics, material change and
                    // upgrades.
                    case JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE :
                        this.lbxItmDiagnostics.IsEnabled = true;
                        this.lbxItmMaterialChange.IsEnabled = true;
                        lbxItmUpgrades.IsEnabled = true;
                        return;
                    default:
                        this.lbxItmDiagnostics.IsEnabled = false;
                        
                        // Material change is disabled only for these three statuses. Any other
                        // non-offline status leaves it as the last message set it.
                        switch(status)
                        {
                            case JalnoRiaEnums.MODELER_STATUS.MODELER_CHANGE_CUTTER_BAR :
                            case JalnoRiaEnums.MODELER_STATUS.MODELER_PRE_BUILD :
                            case JalnoRiaEnums.MODELER_STATUS.MODELER_MATERIAL_CHANGE :
                                this.lbxItmMaterialChange.IsEnabled = false;
                                break;
                        }
                        
                        this.lbxItmUpgrades.IsEnabled = false;
                        return;
                }
            }
        }
        private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
            {
                // Same UI-thread marshalling as the status handler.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.BeginInvoke(new MessageRecievedDelegate(_settingsThread_machinetypeRecieved), new[] { sender, eventArgs });
                else
                {
                    String text = eventArgs.Text;
                    // The checks below are plain substring tests run in sequence, and later blocks
                    // overwrite visibility set by earlier ones. For example, text containing
                    // "BriviVia" and "CPX" first shows material change, then has it hidden again
                    // by the "CP" test.
                    if (text.Contains("BriviVia") && (text.Contains("3510") || text.Contains("3500") || text.Contains("3000") || text.Contains("CPX")))
                    {
                        this.lbxItmMaterialChange.Visibility = System.Windows.Visibility.Visible;
                        lbxItmUpgrades.Visibility = System.Windows.Visibility.Visible;
                        this.lbxItmToolsMaintenance.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        lbxItmUpgrades.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // Any text containing "CP" matches here, including "CPX".
                    if (text.Contains("CP") || text.Contains("BriviVia 5000"))
                    {
                        this.lbxItmMaterialChange.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        this.lbxItmMaterialChange.Visibility = System.Windows.Visibility.Visible;
                    }

                    // Tools maintenance is made visible for 5000 or 5500, but neither else branch
                    // hides it. Only the first block hides it again.
                    if (text.Contains("BriviVia 5000"))
                    {
                        this.is5000 = true;
                        this.lbxItmToolsMaintenance.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.is5000 = false;
                    }

                    if (text.Contains("BriviVia 5500"))
                    {
                        this.is5500 = true;
                        this.lbxItmToolsMaintenance.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.is5500 = false;
                    }
                }
            }
            
        /// <summary>
        /// Each item handler hides the menu rather than closing it, so _Show can display it again,
        /// and then raises its event with null arguments.
        /// </summary>
        private void lbxItmSystemUsage_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGSystemUsageEvent(this, null);
        }
        private void lbxItmUpgrades_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGUpgrades(this, null);
        }
        private void lbxItmVersions_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGSystemStatusEvent(this, null);
        }

        private void lbxItmDiagnostics_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGPrintDiagnosticsEvent(this, null);
        }

        private void lbxItmMaterialChange_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGMaterialChange(this, null);
        }

        private void lbxItmToolsMaintenance_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGToolsMaintenance(this, null);
        }

        private void lbxItmShutdown_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGSystemShutdown(this, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
