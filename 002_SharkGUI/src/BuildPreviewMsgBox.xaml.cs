/*
 * A draggable modal window with a single OK button. _ShowDialog makes it owned by the given
 * window, blocks until it closes, and returns OK only when that button closed it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharkGUI
{
    public partial class BuildPreviewMsgBox : Window
    {
        private MessageBoxResult m_Result;

        public BuildPreviewMsgBox()
        {
            InitializeComponent();
            btnOk.Visibility = Visibility.Visible;
        }

        public MessageBoxResult _ShowDialog(Window Win, Image job)
        {
            Owner = Win;
            ShowDialog();
            // Closing the window any other way leaves m_Result at its default,
            // MessageBoxResult.None.
            return m_Result;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            m_Result = MessageBoxResult.OK;
            Close();
        }
    }
}
