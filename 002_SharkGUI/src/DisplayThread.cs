using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace SharkGUI
{
    /// <summary>
    /// Watches the attached screens and reports through ScreenChanged when the touch screen (a
    /// screen besides the primary one) appears, goes or changes its area.
    /// </summary>
    class DisplayThread : WorkerThread
    {
        private const int _threadTimeout = 1000;

        public event ScreenUpdate_EventHandler ScreenChanged;

        private bool _paused = false;
        private bool _reported = false;
        private bool _isUSB = false;
        private System.Drawing.Rectangle _area;

        /// <summary>
        /// The window re-lays itself on ScreenChanged; the thread needs nothing else from it.
        /// </summary>
        public DisplayThread(MainWindow window)
        {
        }

        /// <summary>
        /// A second call while the thread runs does nothing.
        /// </summary>
        public void Run()
        {
            if (!isRunning)
            {
                try
                {
                    Run(new System.Action(Worker));
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Thread exception: '" + ex.Message + "'");
                }
            }
        }

        /// <summary>
        /// Skips the next check while the window is re-laid; watching resumes after it with the
        /// screens as they are then.
        /// </summary>
        public void Pause()
        {
            _paused = true;
        }

        private void Worker()
        {
            while (true)
            {
                if (_paused)
                {
                    Wait(_threadTimeout);
                    ReadScreen(out _isUSB, out _area);
                    _paused = false;
                }

                bool isUSB;
                System.Drawing.Rectangle area;
                ReadScreen(out isUSB, out area);

                if (!_reported || isUSB != _isUSB || area != _area)
                {
                    // The first report only places the window; a touch screen that appears or
                    // moves later is calibrated.
                    bool isCal = _reported && isUSB;
                    _reported = true;
                    _isUSB = isUSB;
                    _area = area;
                    if (ScreenChanged != null) ScreenChanged(this, new ScreenEventArgs(area, isUSB, isCal));
                }

                Wait(_threadTimeout);
            }
        }

        private static void ReadScreen(out bool isUSB, out System.Drawing.Rectangle area)
        {
            Screen touch = Screen.AllScreens.FirstOrDefault(screen => !screen.Primary);
            isUSB = touch != null;
            area = isUSB ? touch.Bounds : Screen.PrimaryScreen.Bounds;
        }
    }
}
