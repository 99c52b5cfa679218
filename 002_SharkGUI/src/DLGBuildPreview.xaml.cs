/*
 * Shows a build-preview window laid over the main window's content row. Clicking the print-queue
 * item hides this window and raises ShowDLGMainPrintEvent, so a subscriber can open the print
 * dialog.
 */
namespace SharkGUI {
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DLGBuildPreview.xaml
    /// </summary>
    public partial class DLGBuildPreview : Window, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        public event ShowDLGEventHandler ShowDLGMainPrintEvent;

        public DLGBuildPreview() {
            InitializeComponent();
        }

        public void _Show(MainWindow Win) {
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;
            // The top edge sits just below the first grid row. For example, Win at Top 100 with an
            // 80-high first row gives Top 180.
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            Show();
        }

        private void lbxItmPrintQueue_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            Hide();
            this.ShowDLGMainPrintEvent(this, null);
        }
    }
}
