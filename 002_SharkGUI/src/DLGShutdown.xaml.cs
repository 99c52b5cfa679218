/*
 * Shows a maintenance window offering shutdown, reboot, service restart and UI restart, placed
 * over the owner's main content area. Each row's mouse-down forwards a request through a
 * ButtonHandler, except UI restart, which shuts down this application directly. The tools row
 * hides the window and raises ShowDLGMainMaintenanceEvent so the subscriber can return to the
 * maintenance view.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SharkGUI
{
    public partial class DLGShutdown : Window
    {
        /// <summary>
        /// Backing delegate for ShowDLGMainMaintenanceEvent, raised by the tools row.
        /// </summary>
        private ShowDLGEventHandler _ShowDLGMainMaintenanceEvent;

        public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent
        {
            // Compare-and-swap loop that retries until the combined delegate is published against
            // an unchanged snapshot, so concurrent subscribers are not lost.
            add
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = this._ShowDLGMainMaintenanceEvent;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref this._ShowDLGMainMaintenanceEvent, value2, assumed);
                }
                while ((object)handler != (object)assumed);
            }
            // Same retry loop, using Delegate.Remove.
            remove
            {
                ShowDLGEventHandler assumed;
                ShowDLGEventHandler handler = this._ShowDLGMainMaintenanceEvent;
                do
                {
                    assumed = handler;
                    ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange<ShowDLGEventHandler>(ref this._ShowDLGMainMaintenanceEvent, value2, assumed);
                }
                while ((object)handler != (object)assumed);
            }
        }

        private ButtonHandler _buttonPush = new ButtonHandler();

        #region Constructors
        public DLGShutdown()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Places the window below row 0 of the owner's main grid at full owner width, sizes the
        /// middle title column to the remaining width minus a 10-unit margin, then shows the window
        /// modelessly.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));

            this.Show();
        }
        #endregion


        #region Control Events
        /// <summary>
        /// Hides rather than closes, so the same instance can be shown again, then hands control
        /// back through the event with null arguments.
        /// </summary>
        private void lbxItmTools_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            _ShowDLGMainMaintenanceEvent(this, null);
        }

        /// <summary>
        /// Sends the shutdown request as soon as the mouse button goes down, with no confirmation.
        /// </summary>
        private void lstbxItemShutdown_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _buttonPush.pushShutdown();
        }

        private void lstbxItemReboot_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _buttonPush.pushRestart();
        }

        private void lstbxServiceRestart_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _buttonPush.pushRestartService();
        }
        
        /// <summary>
        /// Ends only this UI application through the WPF Application object; unlike the other rows,
        /// it sends nothing through the ButtonHandler.
        /// </summary>
        private void lstbxUIRestart_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }
        #endregion

    }
}
