/*
 * Shows the state of four material cartridges, two support and two part, in a WPF window kept up
 * to date from the shared MainThread singleton. The constructor subscribes to that singleton's
 * message events and its four per-cubby events, then starts it. Each handler first re-posts itself
 * to the UI thread through the Dispatcher, then writes string properties published through
 * PropertyChanged and sets image sources. Long status messages are handed to a background thread
 * that every 500 ms writes a sliding window of them through the same properties. _Close is the
 * teardown path, since it stops that thread and detaches every handler the constructor added.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using JalnoRia;

namespace SharkGUI
{
    public partial class DLGMaterial : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by every property setter below with the property's own name, so WPF bindings
        /// refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public event ShowDLGEventHandler ShowDLGMaterialCartridgeInfoEvent;

        public delegate void setPartMaterialMessageDelegate(object sender, string args);

        /// <summary>
        /// Weight in kilograms that the cubby handlers treat as a cartridge at level 100; the shown
        /// weight is this value scaled by the reported level.
        /// </summary>
        private static double _totalWeight = 2;

        /// <summary>
        /// Each of these two-slot arrays backs a pair of properties: slot 0 belongs to cubby 1 and
        /// slot 1 to cubby 2 of that material kind.
        /// </summary>
        string[] _PartStatus = new string[2];
        string[] _PartType = new string[2];
        string[] _PartWeight = new string[2];
        string[] _PartColor = new string[2];
        string[] _PartBatch = new string[2];
        string[] _PartExpiration = new string[2];
        string[] _SupportStatus = new string[2];
        string[] _SupportType = new string[2];
        string[] _SupportWeight = new string[2];
        string[] _SupportColor = new string[2];
        string[] _SupportBatch = new string[2];
        string[] _SupportExpiration = new string[2];
        string[] _SupportRemaining = new string[2];

        /// <summary>
        /// Twelve image URIs for part cartridges: indexes 0 to 10 are chosen from the fill level in
        /// steps of ten percent, and index 11 is shown when no cartridge is present.
        /// </summary>
        static string[] _partlevels = {
                                        "pack://application:,,,/Images/BlackBottles/blackbottles0.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles10.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles20.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles30.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles40.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles50.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles60.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles70.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles80.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles90.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottles100.png",
                                        "pack://application:,,,/Images/BlackBottles/blackbottlesx.png"
                                       };
        /// <summary>
        /// Same twelve-slot layout as _partlevels, used for the support cartridges.
        /// </summary>
        static string[] _supportlevels = {
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles0.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles10.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles20.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles30.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles40.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles50.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles60.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles70.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles80.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles90.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottles100.png",
                                            "pack://application:,,,/Images/WhiteBottles/whitebottlesx.png"
                                         };

         private Preferences _preferences;

        /// <summary>
        /// Shared MainThread singleton that supplies the message and cubby events; _Close reads it
        /// again to detach the handlers.
        /// </summary>
        private MainThread _materialThread;
        /// <summary>
        /// _PartMessage and _SupportMessage hold the text currently published to the UI, while the
        /// Full fields hold the whole last message received, which ScrollText slices into the
        /// published text.
        /// </summary>
        string _PartMessage;
        string _PartFullMessage;
        string _SupportMessage;
        string _SupportFullMessage;

        /// <summary>
        /// Scroll thread; null while no scroll is running, created in StartScroll and cleared in
        /// StopScroll.
        /// </summary>
        private Thread _textThread;

        public DLGMaterial()
        {
            InitializeComponent();
            // The field is never set before this point, so every new dialog subscribes to the
            // singleton and calls its Start.
            if (_materialThread == null)
            {
                _materialThread = MainThread.Instance;

                // The two message events feed the scrolling status lines; the four cubby events go
                // to support 1, support 2, part 1 and part 2 in that order.
                _materialThread.PartMessageRecieved += new MessageRecievedDelegate(_materialThread_PartMessageRecieved);
                _materialThread.SupportMessageRecieved += new MessageRecievedDelegate(_materialThread_SupportMessageRecieved);

                _materialThread.Cubby1Recieved += new MaterialInfoRecievedDelegate(cubby1_DataRecieved);
                _materialThread.Cubby2Recieved += new MaterialInfoRecievedDelegate(cubby2_DataRecieved);
                _materialThread.Cubby3Recieved += new MaterialInfoRecievedDelegate(cubby3_DataRecieved);
                _materialThread.Cubby4Recieved += new MaterialInfoRecievedDelegate(cubby4_DataRecieved);

                _materialThread.Start();
            }
            _preferences = Preferences.Instance;
            // Starting text, shown until the first message event replaces it.
            PartMaterialMessage = "Part Material OK";
            SupportMaterialMessage = "Support Material OK";
        }

        /// <summary>
        /// Places the dialog exactly over the main window's second MainGrid row, just below row 0
        /// and at the main window's width, then shows it as owned by that window.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            Owner = Win;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // The middle title column takes the width the two outer fixed columns leave, less 10;
            // with a 1024-wide window and outer columns of 200 and 100 it gets 714.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10));
            this.Show();
        }

        /// <summary>
        /// Stops the scroll thread and removes this dialog's handlers from the shared MainThread
        /// before closing; the loop in ScrollText never exits by itself.
        /// </summary>
        public void _Close()
        {
            StopScroll();
            // Removing a freshly built delegate works because delegate removal matches on target
            // object and method, not on the instance that was added.
            _materialThread.PartMessageRecieved -= new MessageRecievedDelegate(_materialThread_PartMessageRecieved);
            _materialThread.SupportMessageRecieved -= new MessageRecievedDelegate(_materialThread_SupportMessageRecieved);
            _materialThread.Cubby1Recieved -= new MaterialInfoRecievedDelegate(cubby1_DataRecieved);
            _materialThread.Cubby2Recieved -= new MaterialInfoRecievedDelegate(cubby2_DataRecieved);
            _materialThread.Cubby3Recieved -= new MaterialInfoRecievedDelegate(cubby3_DataRecieved);
            _materialThread.Cubby4Recieved -= new MaterialInfoRecievedDelegate(cubby4_DataRecieved);
            this.Close();
        }

        /// <summary>
        /// Only hides the window; the handlers and any scroll thread stay live, so the hidden
        /// dialog keeps receiving updates.
        /// </summary>
        public void _Hide()
        {
            this.Hide();
        }

        /// <summary>
        /// Starts the scroll thread at most once. The lock makes the null check and the creation
        /// one step, so later long messages that call this again reuse the running thread, which
        /// picks up the new text on its next tick.
        /// </summary>
        public void StartScroll()
        {
            lock (this)
            {
                if (_textThread == null)
                {
                    _textThread = new Thread(new ThreadStart(ScrollText));
                    _textThread.Priority = ThreadPriority.BelowNormal;
                    // As a background thread it does not keep the process alive on exit.
                    _textThread.IsBackground = true;
                    _textThread.Start();
                }
            }
        }

        /// <summary>
        /// Aborts the scroll thread and clears the field so that a later StartScroll can create a
        /// new one. When no thread was started the field is null, the call throws, and the catch
        /// only writes a debug line.
        /// </summary>
        public void StopScroll()
        {
            try
            {
                _textThread.Abort();
                _textThread = null;
            }
            catch
            {
                Debug.WriteLine("ScrollText Thread Stop Exception!");
            }
        }

        /// <summary>
        /// Runs on the scroll thread, every 500 ms moving each long message one character along and
        /// writing a fixed-width slice into its property. The widths 40 and 35 equal the lengths
        /// above which the message handlers start scrolling; messages at or under those widths are
        /// skipped here, since the handlers set them directly.
        /// </summary>
        void ScrollText()
        {
            int partlength = 40;
            int supportlength = 35;
            int partcount = 0;
            int supportcount = 0;
            // The loop has no exit of its own; it ends only when StopScroll aborts the thread, and
            // the runtime re-raises the abort at the end of the catch below, so that catch does
            // not keep the loop running.
            while (true)
            {
                try
                {
                    // The full message is swapped in from the UI thread while this loop reads it,
                    // so the offset is checked against the current message before it is used.
                    if (_PartFullMessage != null && _PartFullMessage.Length > partlength)
                    {
                        // The offset wraps once the window would pass the message's end, or when a
                        // shorter message has replaced the one it was counted on. For a
                        // 50-character part message, offsets 0 through 10 are shown, then back to
                        // 0, so the last window shown covers characters 10 to 49.
                        if (_PartFullMessage.Length - partcount < partlength)
                        {
                            partcount = 0;
                        }
                        // These setters run on this background thread, not on the UI thread.
                        PartMaterialMessage = _PartFullMessage.Substring(partcount, partlength);
                        partcount++;
                    }
                    // Same wrap rule for the support line with a 35-character window: a
                    // 40-character support message is shown from offsets 0 through 5, then from 0
                    // again.
                    if (_SupportFullMessage != null && _SupportFullMessage.Length > supportlength)
                    {
                        if (_SupportFullMessage.Length - supportcount < supportlength)
                        {
                            supportcount = 0;
                        }
                        SupportMaterialMessage = _SupportFullMessage.Substring(supportcount, supportlength);
                        supportcount++;
                    }

                }
                catch
                {
                    // A failure in one pass is written to debug output and the loop carries on
                    // after the wait.
                    Debug.WriteLine("ScrollText Thread Configure Exception!");
                }
                Wait(500);
            }
        }

        /// <summary>
        /// Sleeps the calling thread; ScrollText is its only caller, so it pauses the scroll
        /// thread.
        /// </summary>
        private void Wait(int time)
        {
            Thread.Sleep(time);
        }

        /// <summary>
        /// Part status text; set directly by the part message handler for short messages, or by
        /// ScrollText for long ones.
        /// </summary>
        public string PartMaterialMessage
        {
            get
            {
                return _PartMessage;
            }
            set
            {
                _PartMessage = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartMaterialMessage"));
            }
        }

        /// <summary>
        /// Support counterpart of PartMaterialMessage, written by the support message handler or by
        /// ScrollText.
        /// </summary>
        public string SupportMaterialMessage
        {
            get
            {
                return _SupportMessage;
            }
            set
            {
                _SupportMessage = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportMaterialMessage"));
            }
        }

        /// <summary>
        /// Holds the cubby's last state as the string form of its CubbyState; the cubby handler
        /// compares against it to decide whether to restyle the cubby, so it is written only after
        /// that comparison.
        /// </summary>
        public string SupportCubby1Status
        {
            get
            {
                return _SupportStatus[0];
            }
            set
            {
                _SupportStatus[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Status"));
            }
        }

        public string SupportCubby2Status
        {
            get
            {
                return _SupportStatus[1];
            }
            set
            {
                _SupportStatus[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Status"));
            }
        }

        /// <summary>
        /// Part cubby status follows the same rule as SupportCubby1Status and is fed by the cubby 3
        /// and cubby 4 handlers.
        /// </summary>
        public string PartCubby1Status
        {
            get
            {
                return _PartStatus[0];
            }
            set
            {
                _PartStatus[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Status"));
            }
        }

        public string PartCubby2Status
        {
            get
            {
                return _PartStatus[1];
            }
            set
            {
                _PartStatus[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Status"));
            }
        }

        /// <summary>
        /// Type text is copied from the cartridge info on every cubby update, whether a cartridge
        /// is present or not.
        /// </summary>
        public string SupportCubby1Type
        {
            get
            {
                return _SupportType[0];
            }
            set
            {
                _SupportType[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Type"));
            }
        }

        public string SupportCubby2Type
        {
            get
            {
                return _SupportType[1];
            }
            set
            {
                _SupportType[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Type"));
            }
        }

        public string PartCubby1Type
        {
            get
            {
                return _PartType[0];
            }
            set
            {
                _PartType[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Type"));
            }
        }

        public string PartCubby2Type
        {
            get
            {
                return _PartType[1];
            }
            set
            {
                _PartType[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Type"));
            }
        }

        /// <summary>
        /// Weight text is either the rounded kilogram value with a " kg" suffix or the placeholder
        /// set when the cubby is empty.
        /// </summary>
        public string SupportCubby1Weight
        {
            get
            {
                return _SupportWeight[0];
            }
            set
            {
                _SupportWeight[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Weight"));
            }
        }

        public string SupportCubby2Weight
        {
            get
            {
                return _SupportWeight[1];
            }
            set
            {
                _SupportWeight[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Weight"));
            }
        }

        public string PartCubby1Weight
        {
            get
            {
                return _PartWeight[0];
            }
            set
            {
                _PartWeight[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Weight"));
            }
        }

        public string PartCubby2Weight
        {
            get
            {
                return _PartWeight[1];
            }
            set
            {
                _PartWeight[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Weight"));
            }
        }

        /// <summary>
        /// Color is a fixed label per material kind, set on each update and not read from the
        /// cartridge.
        /// </summary>
        public string SupportCubby1Color
        {
            get
            {
                return _SupportColor[0];
            }
            set
            {
                _SupportColor[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Color"));
            }
        }

        public string SupportCubby2Color
        {
            get
            {
                return _SupportColor[1];
            }
            set
            {
                _SupportColor[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Color"));
            }
        }

        public string PartCubby1Color
        {
            get
            {
                return _PartColor[0];
            }
            set
            {
                _PartColor[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Color"));
            }
        }

        public string PartCubby2Color
        {
            get
            {
                return _PartColor[1];
            }
            set
            {
                _PartColor[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Color"));
            }
        }

        /// <summary>
        /// Batch and expiration hold short-date strings from EpochToDateTime, or empty text when
        /// the cubby has no cartridge.
        /// </summary>
        public string SupportCubby1Batch
        {
            get
            {
                return _SupportBatch[0];
            }
            set
            {
                _SupportBatch[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Batch"));
            }
        }

        public string SupportCubby2Batch
        {
            get
            {
                return _SupportBatch[1];
            }
            set
            {
                _SupportBatch[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Batch"));
            }
        }

        public string PartCubby1Batch
        {
            get
            {
                return _PartBatch[0];
            }
            set
            {
                _PartBatch[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Batch"));
            }
        }

        public string PartCubby2Batch
        {
            get
            {
                return _PartBatch[1];
            }
            set
            {
                _PartBatch[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Batch"));
            }
        }

        public string SupportCubby1Expiration
        {
            get
            {
                return _SupportExpiration[0];
            }
            set
            {
                _SupportExpiration[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Expiration"));
            }
        }

        public string SupportCubby2Expiration
        {
            get
            {
                return _SupportExpiration[1];
            }
            set
            {
                _SupportExpiration[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Expiration"));
            }
        }

        public string PartCubby1Expiration
        {
            get
            {
                return _PartExpiration[0];
            }
            set
            {
                _PartExpiration[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Expiration"));
            }
        }

        public string PartCubby2Expiration
        {
            get
            {
                return _PartExpiration[1];
            }
            set
            {
                _PartExpiration[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Expiration"));
            }
        }

        /// <summary>
        /// Takes seconds since 1970-01-01 UTC and formats them as a short date in the current
        /// culture. For example, 86400 gives the date for 1970-01-02. Callers pass the int batch
        /// and expiration fields.
        /// </summary>
        private string EpochToDateTime(int seconds)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime convertedTime = epoch.AddSeconds(seconds);
            return convertedTime.ToString("d");
        }

        #region EventHandlers

        /// <summary>
        /// When called off the UI thread, the handler queues itself on the Dispatcher with the same
        /// arguments and returns; the queued call passes CheckAccess and does the work.
        /// </summary>
        void _materialThread_PartMessageRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MessageRecievedDelegate(this._materialThread_PartMessageRecieved),
                    new object[] { sender, eventArgs }
                    );
            }
            else
            {
                // After this step the full message equals the new text, whether it changed or not.
                if (_PartFullMessage != eventArgs.Text)
                {
                    _PartFullMessage = eventArgs.Text;
                }
                
                // Over 40 characters the text is left to ScrollText, which slices it from its
                // current offset; otherwise the whole text is shown at once. A short message that
                // arrives while scrolling runs stays on screen, because ScrollText skips texts of
                // 40 or fewer characters.
                if (_PartFullMessage.Length > 40)
                {
                    StartScroll();
                }
                else
                {
                    PartMaterialMessage = eventArgs.Text;
                }
            }
        }

        /// <summary>
        /// Support message handler, with the same flow as the part one and a 35-character threshold
        /// that matches ScrollText's support window.
        /// </summary>
        void _materialThread_SupportMessageRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MessageRecievedDelegate(this._materialThread_SupportMessageRecieved),
                    new object[] { sender, eventArgs }
                    );
            }
            else
            {
                if (_SupportFullMessage != eventArgs.Text)
                {
                    _SupportFullMessage = eventArgs.Text;
                }

                if (_SupportFullMessage.Length > 35)
                {
                    StartScroll();
                }
                else
                {
                    SupportMaterialMessage = eventArgs.Text;
                }
            }
        }

        /// <summary>
        /// Cubby 1 is support cartridge 1. Each update redraws the level image, weight, batch and
        /// expiration, restyles the cubby only when its state string has changed, then stores
        /// state, type and the fixed color.
        /// </summary>
        private void cubby1_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MaterialInfoRecievedDelegate(this.cubby1_DataRecieved),
                    new object[] { sender, info }
                    );
            }
            else
            {
                if (info.present)
                {
                    // The image index is the level in tens, clamped to 0..10: a level of 57 gives
                    // 5, 100 gives 10, and 120 is clamped to 10.
                    int index = Math.Min(10, Math.Max(0, (int)info.level / 10));
                    SupportLevel1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_supportlevels[index]));
                    // Weight is _totalWeight times level over 100, rounded to two decimals.
                    double kilogram = Math.Round((_totalWeight * (info.level / 100)), 2);
                    SupportCubby1Weight = kilogram.ToString() + " kg";
                    SupportCubby1Batch = EpochToDateTime(info.batch);
                    SupportCubby1Expiration = EpochToDateTime(info.expiration);
                }
                else
                {
                    // No cartridge present: the last image in the list is shown, with empty batch
                    // and expiration text.
                    SupportLevel1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_supportlevels[11]));
                    SupportCubby1Weight = "0 kg";
                    SupportCubby1Batch = "";
                    SupportCubby1Expiration = "";
                }
                // Because the stored status is compared with the new one, border, data panel and
                // image size are reset only on a state change, so a cubby picked by mouse click
                // stays selected across updates that keep the same state.
                if (SupportCubby1Status != info.state.ToString())
                {
                    // An ACTIVE cubby gets the highlighted border, a visible data panel and a
                    // full-size image; any other state gets a transparent border, hidden data and
                    // an image at 75 percent.
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        Support1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
                        SupportData1.Visibility = Visibility.Visible;
                        scaleCubby(SupportLevel1, false);
                    }
                    else
                    {
                        Support1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
                        SupportData1.Visibility = Visibility.Hidden;
                        scaleCubby(SupportLevel1, true);
                    }
                }
                // Stored only after the comparison above, so the next update compares against this
                // one.
                SupportCubby1Status = info.state.ToString();
                SupportCubby1Type = info.type;
                SupportCubby1Color = "White";
            }
        }

        /// <summary>
        /// Cubby 2 is support cartridge 2, handled like cubby 1.
        /// </summary>
        private void cubby2_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MaterialInfoRecievedDelegate(this.cubby2_DataRecieved),
                    new object[] { sender, info }
                    );
            }
            else
            {
                if (info.present)
                {
                    // Same level mapping as cubby 1, applied to support cartridge 2.
                    int index = Math.Min(10, Math.Max(0, (int)info.level / 10));
                    SupportLevel2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_supportlevels[index]));
                    double kilogram = Math.Round((_totalWeight * (info.level / 100)), 2);
                    SupportCubby2Weight = kilogram.ToString() + " kg";
                    SupportCubby2Batch = EpochToDateTime(info.batch);
                    SupportCubby2Expiration = EpochToDateTime(info.expiration);
                }
                else
                {
                    SupportLevel2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_supportlevels[11]));
                    SupportCubby2Weight = "0";
                    SupportCubby2Batch = "";
                    SupportCubby2Expiration = "";
                }
                if (SupportCubby2Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        Support2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
                        SupportData2.Visibility = Visibility.Visible;
                        scaleCubby(SupportLevel2, false);
                    }
                    else
                    {
                        Support2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
                        SupportData2.Visibility = Visibility.Hidden;
                        scaleCubby(SupportLevel2, true);
                    }
                }
                SupportCubby2Status = info.state.ToString();
                SupportCubby2Type = info.type;
                SupportCubby2Color = "White";
            }
        }

        /// <summary>
        /// Cubby 3 is part cartridge 1, handled like cubby 1 but with the part image list and the
        /// label Opaque.
        /// </summary>
        private void cubby3_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MaterialInfoRecievedDelegate(this.cubby3_DataRecieved),
                    new object[] { sender, info }
                    );
            }
            else
            {
                if (info.present)
                {
                    // Same level mapping as cubby 1, applied to part cartridge 1.
                    int index = Math.Min(10, Math.Max(0, (int)info.level / 10));
                    PartLevel1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_partlevels[index]));
                    double kilogram = Math.Round((_totalWeight * (info.level / 100)), 2);
                    PartCubby1Weight = kilogram.ToString() + " kg";
                    PartCubby1Batch = EpochToDateTime(info.batch);
                    PartCubby1Expiration = EpochToDateTime(info.expiration);
                }
                else
                {
                    PartLevel1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_partlevels[11]));
                    PartCubby1Weight = "0";
                    PartCubby1Batch = "";
                    PartCubby1Expiration = "";
                }
                if (PartCubby1Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        Part1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
                        PartData1.Visibility = Visibility.Visible;
                        scaleCubby(PartLevel1, false);
                    }
                    else
                    {
                        Part1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
                        PartData1.Visibility = Visibility.Hidden;
                        scaleCubby(PartLevel1, true);
                    }
                }
                PartCubby1Status = info.state.ToString();
                PartCubby1Type = info.type;
                PartCubby1Color = "Opaque";
            }
        }

        /// <summary>
        /// Cubby 4 is part cartridge 2, handled like cubby 3.
        /// </summary>
        private void cubby4_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new MaterialInfoRecievedDelegate(this.cubby4_DataRecieved),
                    new object[] { sender, info }
                    );
            }
            else
            {
                if (info.present)
                {
                    // Same level mapping as cubby 1, applied to part cartridge 2.
                    int index = Math.Min(10, Math.Max(0, (int)info.level / 10));
                    PartLevel2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_partlevels[index]));
                    double kilogram = Math.Round((_totalWeight * (info.level / 100)), 2);
                    PartCubby2Weight = kilogram.ToString() + " kg";
                    PartCubby2Batch = EpochToDateTime(info.batch);
                    PartCubby2Expiration = EpochToDateTime(info.expiration);
                }
                else
                {
                    PartLevel2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_partlevels[11]));
                    PartCubby2Weight = "0";
                    PartCubby2Batch = "";
                    PartCubby2Expiration = "";
                }
                if (PartCubby2Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        Part2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
                        PartData2.Visibility = Visibility.Visible;
                        scaleCubby(PartLevel2, false);
                    }
                    else
                    {
                        Part2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
                        PartData2.Visibility = Visibility.Hidden;
                        scaleCubby(PartLevel2, true);
                    }
                }
                PartCubby2Status = info.state.ToString();
                PartCubby2Type = info.type;
                PartCubby2Color = "Opaque";
            }
        }
        #endregion

        /// <summary>
        /// Sets the image to its 100 by 175 base size, or to 75 percent of it when scale is true,
        /// which gives 75 by 131.25.
        /// </summary>
        private void scaleCubby(System.Windows.Controls.Image img, bool scale)
        {
            double baseWidth = 100;
            double baseHeight = 175;
            double newscale = 100;
            if (scale)
            {
                newscale = 75;
            }
            img.Width = baseWidth * (newscale / 100);
            img.Height = baseHeight * (newscale / 100);
        }

        /// <summary>
        /// Clicking a support image selects it: its border is highlighted and its data shown, while
        /// the other support cubby's border and data are cleared. Stored status and image size are
        /// left alone.
        /// </summary>
        private void SupportLevel1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Support1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
            SupportData1.Visibility = Visibility.Visible;
            Support2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
            SupportData2.Visibility = Visibility.Hidden;
        }

        private void SupportLevel2_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Support2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
            SupportData2.Visibility = Visibility.Visible;
            Support1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
            SupportData1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Part counterpart of the support click handlers; it does not touch the support cubbies.
        /// </summary>
        private void PartLevel1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Part1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
            PartData1.Visibility = Visibility.Visible;
            Part2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
            PartData2.Visibility = Visibility.Hidden;
        }

        private void PartLevel2_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Part2Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("ActiveCubby");
            PartData2.Visibility = Visibility.Visible;
            Part1Active.BorderBrush = (System.Windows.Media.LinearGradientBrush)this.FindResource("Transparent");
            PartData1.Visibility = Visibility.Hidden;
        }
    }
}
