/*
 * A WPF window for the alerts settings page that sits over the main window's content area. It
 * mirrors an email-enable flag from the shared SettingsThread instance onto the email slider
 * button, and sends changes to that slider back through setEmailEnable. The audio slider is passed
 * on to subscribers instead. Each list-item click hides this window and raises an event so the
 * owner can show the next dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGAlerts.xaml
    /// </summary>
    public partial class DLGAlerts : Window
    {
        public event SliderButtonEventHandler EMailAlertsOnStateChanged;
        public event SliderButtonEventHandler AudioAlertsOnStateChanged;

        public event ShowDLGEventHandler ShowDLGMainSettingsEvent;
        public event ShowDLGEventHandler ShowDLGAlertsMachineEmailEvent;
        public event ShowDLGEventHandler ShowDLGAlertsUserEmailEvent;
        public event ShowDLGIntEventHandler ShowDLGAlertsUserInfoEvent;
        public event ShowDLGEventHandler ShowDLGAlertsAudioEvent;

        public Boolean EMailAlerts
        {
            set
            { sldBtnEMailAlertsOn.OnState = value; }
            get
            { return sldBtnEMailAlertsOn.OnState; }
        }

        SettingsThread _settingsThread;

        public DLGAlerts()
        {
            InitializeComponent();
            // The settings thread is a shared singleton, so the subscription below ties this
            // window to that instance for its lifetime.
            _settingsThread = SettingsThread.Instance;
            _settingsThread.emailEnableRecieved += new IntegerRecievedDelegate(_settingsThread_emailEnableRecieved);
            EMailAlerts = false;
            // The handler is attached only after the initial false is set, so that assignment
            // cannot reach setEmailEnable through this handler.
            sldBtnEMailAlertsOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnEMailAlertsOn_ButtonOnStateChanged);
        }

        /// <summary>
        /// Places the window over the main window's second grid row: same left edge and width, with
        /// the top moved down past row 0. For example, Win.Top 100 and a row 0 height of 80 give
        /// Top 180.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            Left = Win.Left;
            Width = Win.ActualWidth;
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            Show();
        }

        private void _settingsThread_emailEnableRecieved(object sender, IntEventArgs eventArgs)
        {
            // The event may be raised off the UI thread; the handler then re-posts itself to the
            // dispatcher asynchronously, and that second call takes the else branch.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke((IntegerRecievedDelegate)_settingsThread_emailEnableRecieved, sender, eventArgs);
            }
            else
            {
                // Only a value of exactly 1 turns the slider on; 0 or any other value turns it
                // off.
                if (eventArgs.Value == 1)
                {
                    EMailAlerts = true;
                }
                else
                {
                    EMailAlerts = false;
                }
            }
        }

        private void lbxItmSettings_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGMainSettingsEvent(this, null);
        }

        private void sldBtnEMailAlertsOn_ButtonOnStateChanged(object sender, Boolean OnState)
        {
            _settingsThread.setEmailEnable(OnState);
        }

        private void sldBtnAudioAlertsOn_ButtonOnStateChanged(object sender, Boolean OnState)
        {
            // Unlike the email slider, the audio state is not written to the settings thread here;
            // it is forwarded unchanged to AudioAlertsOnStateChanged subscribers.
            AudioAlertsOnStateChanged(sender, OnState);
        }
    
        private void lstbxItemMachineEmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGAlertsMachineEmailEvent(this, null);
        }

        private void lstbxItemUserEmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            // This item raises the user-info event, passing an IntEventArgs with 0.
            ShowDLGAlertsUserInfoEvent(this, new IntEventArgs(0));
        }

        private void lstbxItemAudio_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGAlertsAudioEvent(this, null);
        }

    }
}
