/*
 * Hosts five on/off slider switches for audio alerts: print start, print complete, print abort,
 * user action and printer error. Each public flag reads and writes its switch directly, so the
 * switches themselves hold the state. The constructor turns every switch off and then attaches a
 * change handler to each one. `_Show` places the window over the main window's content row.
 * Tapping the alerts entry hides the window and raises `ShowDLGAlertsEvent`.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharkGUI
{
    public partial class DLGAlertsAudio : Window
    {    
        #region Events
        // create Event Hanlder


        public event ShowDLGEventHandler ShowDLGAlertsEvent;
        #endregion Events


        #region PublicProperties

        /// <summary>
        /// None of the five flags has a backing field. Each getter and setter goes straight to its
        /// slider's `OnState`, so the value read is always what the switch shows.
        /// </summary>
        public bool PrintStartAudio
        {
            set { this.sldBtnPrintStartAudioOn.OnState = value; }
            get { return this.sldBtnPrintStartAudioOn.OnState; }
        }

        public bool PrintCompleteAudio
        {
            set { this.sldBtnPrintCompleteAudioOn.OnState = value; }
            get { return this.sldBtnPrintCompleteAudioOn.OnState; }
        }

        public bool PrintAbortAudio
        {
            set { this.sldBtnPrintAbortAudioOn.OnState = value; }
            get { return this.sldBtnPrintAbortAudioOn.OnState; }
        }

        public bool UserActionAudio
        {
            set { this.sldBtnUserActionAudioOn.OnState = value; }
            get { return this.sldBtnUserActionAudioOn.OnState; }
        }

        public bool PrinterErrorAudio
        {
            set { this.sldBtnPrinterErrorAudioOn.OnState = value; }
            get { return this.sldBtnPrinterErrorAudioOn.OnState; }
        }

        #endregion PublicProperties


        #region Constructor

        public DLGAlertsAudio()
        {
            InitializeComponent();
            // The switches are turned off before the handlers below are attached, so any change
            // event raised by these assignments reaches no handler from this window.
            PrintStartAudio = false;
            PrintCompleteAudio = false;
            PrintAbortAudio = false;
            UserActionAudio = false;
            PrinterErrorAudio = false;

            sldBtnPrintStartAudioOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintStartAudioOn_ButtonOnStateChanged);
            sldBtnPrintCompleteAudioOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintCompleteAudioOn_ButtonOnStateChanged);
            sldBtnPrintAbortAudioOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrintAbortAudioOn_ButtonOnStateChanged);
            sldBtnUserActionAudioOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnUserActionAudioOn_ButtonOnStateChanged);
            sldBtnPrinterErrorAudioOn.ButtonOnStateChanged += new SliderButtonEventHandler(sldBtnPrinterErrorAudioOn_ButtonOnStateChanged);
        }

        #endregion Constructor

        #region Callbacks

        #endregion Callbacks


        #region Window Slide Display and Fade out

        /// <summary>
        /// The window covers the owner's second grid row: same left edge and width, with its top
        /// placed below row 0. Example: owner Top 100 and row 0 ActualHeight 60 give Top 160, with
        /// Height equal to row 1's ActualHeight. The owner must already be laid out, since
        /// ActualHeight is 0 before layout.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            // An owned window stays in front of its owner and is minimized along with it.
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;

            Top = Win.Top + (Win.MainGrid.RowDefinitions[0].ActualHeight);
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

            Show();
        }
        #endregion Window Slide Display and Fade out

        #region GUI Event Handlers

        /// <summary>
        /// `Hide` is used instead of `Close` because a closed WPF window cannot be shown again,
        /// while a hidden one can reopen through `_Show`. The event is raised without a null check,
        /// so it needs a subscriber before the first tap.
        /// </summary>
        private void lbxItmAlerts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            ShowDLGAlertsEvent(this, null);
        }

        #endregion GUI Event Handlers

        #region private functional methods

        private void sldBtnPrintStartAudioOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        private void sldBtnPrintCompleteAudioOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        private void sldBtnPrintAbortAudioOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        private void sldBtnUserActionAudioOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        private void sldBtnPrinterErrorAudioOn_ButtonOnStateChanged(object sender, bool OnState)
        {
            return;
        }

        #endregion private functional methods

    }
}
