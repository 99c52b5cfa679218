/*
 * Shows eight material bays, four support and four part, and keeps each bay's level image, weight,
 * dates, colour, status text and the section labels up to date as the shared MainThread instance
 * reports changes. The constructor attaches eight cubby handlers and two message handlers to that
 * instance and then starts it. Each handler moves itself onto the UI thread through the Dispatcher
 * before it touches controls. Each handler writes through notifying properties backed by four-slot
 * arrays, so anything bound to them refreshes. Clicking a bay image packs that bay's shown strings
 * into a MatInfo, hides this window and raises ShowDLGMaterialCartridgeInfoEvent; _Show places the
 * window over the owner's second grid row.
 */
using JalnoRia;
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SharkGUI
{
    /*
        levels are shown in the following directions:
        0: 0.0% to 9.9%
        1: 10.0% to 19.9% 
        2: 20.0 to 29.9%
        3: 30.0 to 39.9%
        4: 40.0 to 49.9%
        5: 50.0 to 59.9%
        6: 60.0 to 69.9%
        7: 70.0 to 79.9%
        8: 80.0 to 89.9%
        9: 90.0 to 99.9%
        10: 100.0%
        11: no material
    */

    /// <summary>
    /// This is the code behind for the DLG Material 5K MATERIAL SCREEN
    /// </summary>
    public partial class DLGMaterial5K : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every property setter below raises this with its own name as a literal string, so a
        /// renamed property must have its string renamed too, or bound controls stop refreshing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the bay click handlers only after this window has hidden itself, and carries a
        /// MatInfo built from that bay's current display strings.
        /// </summary>
        public event ShowDLGEventHandler ShowDLGMaterialCartridgeInfoEvent; // these are the events that this DLG can create!
        /// <summary>
        /// Full-cartridge weight in kilograms, scaled by the level percentage for every part bay
        /// and for support bays whose type is not "S500". For example, a level of 50 gives 2.0 *
        /// 0.5 = 1.0, shown as "1 kg".
        /// </summary>
        private static double _totalWeight = 2.0;
        /// <summary>
        /// Full weight used only for support cartridges of type "S500". For example, a level of 40
        /// gives 1.75 * 0.4, which rounds to 0.7 and is shown as "0.7 kg".
        /// </summary>
        private static double _totalWeightS500 = 1.75;
        /// <summary>
        /// Each per-bay array has four slots, and index 0 to 3 backs PartCubby1 to PartCubby4. The
        /// handlers for cubbies 3, 4, 7 and 8 fill these slots in that order. A slot stays null
        /// until its first update arrives.
        /// </summary>
        private string[] _PartStatus = new string[4];
        private string[] _PartType = new string[4];
        private string[] _PartWeight = new string[4];
        private string[] _PartColor = new string[4];
        private string[] _PartBatch = new string[4];
        private string[] _PartExpiration = new string[4];
        /// <summary>
        /// Support arrays use index 0 to 3 for SupportCubby1 to SupportCubby4, and these slots are
        /// filled by the handlers for cubbies 1, 2, 5 and 6.
        /// </summary>
        private string[] _SupportStatus = new string[4];
        private string[] _SupportType = new string[4];
        private string[] _SupportWeight = new string[4];
        private string[] _SupportColor = new string[4];
        private string[] _SupportBatch = new string[4];
        private string[] _SupportExpiration = new string[4];
        private string[] _SupportRemaining = new string[4];
        /// <summary>
        /// Part level image URIs. Index 0 to 10 stands for the level in tens, as the table above
        /// gives, and index 11 is the no-material image. The handlers clamp the computed index to
        /// 0..10, so index 11 is reached only through their absent-cartridge branch.
        /// </summary>
        private static string[] _partlevels = new string[12]
        {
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
        /// Support level image URIs, laid out exactly like _partlevels. Both arrays must keep 12
        /// entries in the same order, because every handler uses the same index arithmetic on them.
        /// </summary>
        private static string[] _supportlevels = new string[12]
        {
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
        /// <summary>
        /// Taken from Preferences.Instance in the constructor.
        /// </summary>
        private Preferences _preferences;
        /// <summary>
        /// Shared MainThread instance whose events drive every handler in this window. The
        /// constructor assigns it and attaches the handlers.
        /// </summary>
        private MainThread _materialThread;
        /// <summary>
        /// Backing fields for the two message properties and the four section label properties. The
        /// constructor fills them with default text, and later message events and Type setters
        /// replace that text.
        /// </summary>
        private string _PartMessage;
        private string _SupportMessage;
        private string _PartUpperText;
        private string _SupportUpperText;
        private string _PartLowerText;
        private string _SupportLowerText;

        /// <summary>
        /// Starts as "Part Material OK" and is then replaced by the text of each
        /// PartMessageRecieved event, always applied on the UI thread. The setter notifies even
        /// when the value is unchanged.
        /// </summary>
        public string PartMaterialMessage
        {
            get
            {
                return this._PartMessage;
            }
            set
            {
                this._PartMessage = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartMaterialMessage"));
            }
        }

        /// <summary>
        /// Starts as "Support Material OK" and is then replaced by each SupportMessageRecieved
        /// text, with the same notify-always setter as the part message.
        /// </summary>
        public string SupportMaterialMessage
        {
            get
            {
                return this._SupportMessage;
            }
            set
            {
                this._SupportMessage = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportMaterialMessage"));
            }
        }

        /// <summary>
        /// Starts as "Part Upper" and becomes "Part Upper - " followed by the type whenever
        /// PartCubby1Type or PartCubby2Type is set to a non-empty value. Whichever of those two
        /// bays reported last decides the suffix.
        /// </summary>
        public string PartUpperLabel
        {
            get
            {
                return this._PartUpperText;
            }
            set
            {
                this._PartUpperText = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartUpperLabel"));
            }
        }

        /// <summary>
        /// Any of the four support Type setters rewrites this label and SupportLowerLabel together.
        /// Both labels therefore show the type of whichever support bay last reported a non-empty
        /// type.
        /// </summary>
        public string SupportUpperLabel
        {
            get
            {
                return this._SupportUpperText;
            }
            set
            {
                this._SupportUpperText = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportUpperLabel"));
            }
        }

        /// <summary>
        /// Starts as "Part Lower" and takes the suffix from PartCubby3Type or PartCubby4Type, so
        /// part bays 3 and 4 form the lower pair and bays 1 and 2 the upper pair.
        /// </summary>
        public string PartLowerLabel
        {
            get
            {
                return this._PartLowerText;
            }
            set
            {
                this._PartLowerText = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartLowerLabel"));
            }
        }

        /// <summary>
        /// Always changes together with SupportUpperLabel, so it carries the same suffix; no
        /// support bay updates one label without the other.
        /// </summary>
        public string SupportLowerLabel
        {
            get
            {
                return this._SupportLowerText;
            }
            set
            {
                this._SupportLowerText = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportLowerLabel"));
            }
        }

        /// <summary>
        /// Holds the per-bay text the handlers produce: the state's enum name, "MATERIAL DETECT
        /// ERROR" or "NO MATERIAL DETECTED". The handlers read the old value before writing the new
        /// one, to decide whether the bay's border and size need changing.
        /// </summary>
        public string SupportCubby1Status
        {
            get
            {
                return this._SupportStatus[0];
            }
            set
            {
                this._SupportStatus[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Status"));
            }
        }

        public string SupportCubby2Status
        {
            get
            {
                return this._SupportStatus[1];
            }
            set
            {
                this._SupportStatus[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Status"));
            }
        }

        public string SupportCubby3Status
        {
            get
            {
                return this._SupportStatus[2];
            }
            set
            {
                this._SupportStatus[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Status"));
            }
        }

        public string SupportCubby4Status
        {
            get
            {
                return this._SupportStatus[3];
            }
            set
            {
                this._SupportStatus[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Status"));
            }
        }

        /// <summary>
        /// Part bay statuses follow the same three forms as the support statuses; slot 0 is written
        /// by the cubby 3 handler.
        /// </summary>
        public string PartCubby1Status
        {
            get
            {
                return this._PartStatus[0];
            }
            set
            {
                this._PartStatus[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Status"));
            }
        }

        public string PartCubby2Status
        {
            get
            {
                return this._PartStatus[1];
            }
            set
            {
                this._PartStatus[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Status"));
            }
        }

        public string PartCubby3Status
        {
            get
            {
                return this._PartStatus[2];
            }
            set
            {
                this._PartStatus[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Status"));
            }
        }

        public string PartCubby4Status
        {
            get
            {
                return this._PartStatus[3];
            }
            set
            {
                this._PartStatus[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Status"));
            }
        }

        /// <summary>
        /// The setter stores the value first, then rewrites both support labels, then notifies. The
        /// type is therefore already stored when the label notifications go out. Setting the same
        /// type again still rewrites the labels.
        /// </summary>
        public string SupportCubby1Type
        {
            get
            {
                return this._SupportType[0];
            }
            set
            {
                this._SupportType[0] = value;
                this.setSupportLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Type"));
            }
        }

        public string SupportCubby2Type
        {
            get
            {
                return this._SupportType[1];
            }
            set
            {
                this._SupportType[1] = value;
                this.setSupportLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Type"));
            }
        }

        public string SupportCubby3Type
        {
            get
            {
                return this._SupportType[2];
            }
            set
            {
                this._SupportType[2] = value;
                this.setSupportLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Type"));
            }
        }

        public string SupportCubby4Type
        {
            get
            {
                return this._SupportType[3];
            }
            set
            {
                this._SupportType[3] = value;
                this.setSupportLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Type"));
            }
        }

        /// <summary>
        /// Part bays 1 and 2 feed the upper part label. An empty type leaves the label as it was.
        /// </summary>
        public string PartCubby1Type
        {
            get
            {
                return this._PartType[0];
            }
            set
            {
                this._PartType[0] = value;
                this.setPartUpperLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Type"));
            }
        }

        public string PartCubby2Type
        {
            get
            {
                return this._PartType[1];
            }
            set
            {
                this._PartType[1] = value;
                this.setPartUpperLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Type"));
            }
        }

        /// <summary>
        /// Part bays 3 and 4 feed the lower part label instead of the upper one.
        /// </summary>
        public string PartCubby3Type
        {
            get
            {
                return this._PartType[2];
            }
            set
            {
                this._PartType[2] = value;
                this.setPartLowerLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Type"));
            }
        }

        public string PartCubby4Type
        {
            get
            {
                return this._PartType[3];
            }
            set
            {
                this._PartType[3] = value;
                this.setPartLowerLabel(value);
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Type"));
            }
        }

        /// <summary>
        /// Holds either a weight such as "0.7 kg" or "--" when no valid cartridge is reported. The
        /// number comes from double.ToString, so the decimal separator follows the current culture.
        /// </summary>
        public string SupportCubby1Weight
        {
            get
            {
                return this._SupportWeight[0];
            }
            set
            {
                this._SupportWeight[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Weight"));
            }
        }

        public string SupportCubby2Weight
        {
            get
            {
                return this._SupportWeight[1];
            }
            set
            {
                this._SupportWeight[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Weight"));
            }
        }

        public string SupportCubby3Weight
        {
            get
            {
                return this._SupportWeight[2];
            }
            set
            {
                this._SupportWeight[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Weight"));
            }
        }

        public string SupportCubby4Weight
        {
            get
            {
                return this._SupportWeight[3];
            }
            set
            {
                this._SupportWeight[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Weight"));
            }
        }

        /// <summary>
        /// Part weights always use the 2.0 kg full weight, whatever the cartridge type.
        /// </summary>
        public string PartCubby1Weight
        {
            get
            {
                return this._PartWeight[0];
            }
            set
            {
                this._PartWeight[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Weight"));
            }
        }

        public string PartCubby2Weight
        {
            get
            {
                return this._PartWeight[1];
            }
            set
            {
                this._PartWeight[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Weight"));
            }
        }

        public string PartCubby3Weight
        {
            get
            {
                return this._PartWeight[2];
            }
            set
            {
                this._PartWeight[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Weight"));
            }
        }

        public string PartCubby4Weight
        {
            get
            {
                return this._PartWeight[3];
            }
            set
            {
                this._PartWeight[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Weight"));
            }
        }

        /// <summary>
        /// Holds the colour string exactly as the cartridge reported it, or "--" when the bay has
        /// no valid cartridge.
        /// </summary>
        public string SupportCubby1Color
        {
            get
            {
                return this._SupportColor[0];
            }
            set
            {
                this._SupportColor[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Color"));
            }
        }

        public string SupportCubby2Color
        {
            get
            {
                return this._SupportColor[1];
            }
            set
            {
                this._SupportColor[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Color"));
            }
        }

        public string SupportCubby3Color
        {
            get
            {
                return this._SupportColor[2];
            }
            set
            {
                this._SupportColor[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Color"));
            }
        }

        public string SupportCubby4Color
        {
            get
            {
                return this._SupportColor[3];
            }
            set
            {
                this._SupportColor[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Color"));
            }
        }

        public string PartCubby1Color
        {
            get
            {
                return this._PartColor[0];
            }
            set
            {
                this._PartColor[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Color"));
            }
        }

        public string PartCubby2Color
        {
            get
            {
                return this._PartColor[1];
            }
            set
            {
                this._PartColor[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Color"));
            }
        }

        public string PartCubby3Color
        {
            get
            {
                return this._PartColor[2];
            }
            set
            {
                this._PartColor[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Color"));
            }
        }

        public string PartCubby4Color
        {
            get
            {
                return this._PartColor[3];
            }
            set
            {
                this._PartColor[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Color"));
            }
        }

        /// <summary>
        /// Holds short-date text made by EpochToDateTime from the reported batch seconds, or "--".
        /// </summary>
        public string SupportCubby1Batch
        {
            get
            {
                return this._SupportBatch[0];
            }
            set
            {
                this._SupportBatch[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Batch"));
            }
        }

        public string SupportCubby2Batch
        {
            get
            {
                return this._SupportBatch[1];
            }
            set
            {
                this._SupportBatch[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Batch"));
            }
        }

        public string SupportCubby3Batch
        {
            get
            {
                return this._SupportBatch[2];
            }
            set
            {
                this._SupportBatch[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Batch"));
            }
        }

        public string SupportCubby4Batch
        {
            get
            {
                return this._SupportBatch[3];
            }
            set
            {
                this._SupportBatch[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Batch"));
            }
        }

        public string PartCubby1Batch
        {
            get
            {
                return this._PartBatch[0];
            }
            set
            {
                this._PartBatch[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Batch"));
            }
        }

        public string PartCubby2Batch
        {
            get
            {
                return this._PartBatch[1];
            }
            set
            {
                this._PartBatch[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Batch"));
            }
        }

        public string PartCubby3Batch
        {
            get
            {
                return this._PartBatch[2];
            }
            set
            {
                this._PartBatch[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Batch"));
            }
        }

        public string PartCubby4Batch
        {
            get
            {
                return this._PartBatch[3];
            }
            set
            {
                this._PartBatch[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Batch"));
            }
        }

        /// <summary>
        /// Holds short-date text made by EpochToDateTime from the reported expiration seconds, or
        /// "--".
        /// </summary>
        public string SupportCubby1Expiration
        {
            get
            {
                return this._SupportExpiration[0];
            }
            set
            {
                this._SupportExpiration[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby1Expiration"));
            }
        }

        public string SupportCubby2Expiration
        {
            get
            {
                return this._SupportExpiration[1];
            }
            set
            {
                this._SupportExpiration[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby2Expiration"));
            }
        }

        public string SupportCubby3Expiration
        {
            get
            {
                return this._SupportExpiration[2];
            }
            set
            {
                this._SupportExpiration[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby3Expiration"));
            }
        }

        public string SupportCubby4Expiration
        {
            get
            {
                return this._SupportExpiration[3];
            }
            set
            {
                this._SupportExpiration[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SupportCubby4Expiration"));
            }
        }

        public string PartCubby1Expiration
        {
            get
            {
                return this._PartExpiration[0];
            }
            set
            {
                this._PartExpiration[0] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby1Expiration"));
            }
        }

        public string PartCubby2Expiration
        {
            get
            {
                return this._PartExpiration[1];
            }
            set
            {
                this._PartExpiration[1] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby2Expiration"));
            }
        }

        public string PartCubby3Expiration
        {
            get
            {
                return this._PartExpiration[2];
            }
            set
            {
                this._PartExpiration[2] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby3Expiration"));
            }
        }

        public string PartCubby4Expiration
        {
            get
            {
                return this._PartExpiration[3];
            }
            set
            {
                this._PartExpiration[3] = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("PartCubby4Expiration"));
            }
        }

        /// <summary>
        /// InitializeComponent runs first so the named images and borders exist before any handler
        /// can write to them. Because _materialThread starts null in every new instance, the
        /// subscription block runs on each construction. Each window built therefore adds its own
        /// handlers to the shared instance and calls Start again.
        /// </summary>
        public DLGMaterial5K()
        {
            InitializeComponent();
            if (this._materialThread == null)
            {
                this._materialThread = MainThread.Instance;
                // Event-to-bay mapping: cubbies 1, 2, 5 and 6 drive support bays 1 to 4, and
                // cubbies 3, 4, 7 and 8 drive part bays 1 to 4.
                this._materialThread.PartMessageRecieved += new MessageRecievedDelegate(this._materialThread_PartMessageRecieved);
                this._materialThread.SupportMessageRecieved += new MessageRecievedDelegate(this._materialThread_SupportMessageRecieved);
                this._materialThread.Cubby1Recieved += new MaterialInfoRecievedDelegate(this.cubby1_DataRecieved);
                this._materialThread.Cubby2Recieved += new MaterialInfoRecievedDelegate(this.cubby2_DataRecieved);
                this._materialThread.Cubby3Recieved += new MaterialInfoRecievedDelegate(this.cubby3_DataRecieved);
                this._materialThread.Cubby4Recieved += new MaterialInfoRecievedDelegate(this.cubby4_DataRecieved);
                this._materialThread.Cubby5Recieved += new MaterialInfoRecievedDelegate(this.cubby5_DataRecieved);
                this._materialThread.Cubby6Recieved += new MaterialInfoRecievedDelegate(this.cubby6_DataRecieved);
                this._materialThread.Cubby7Recieved += new MaterialInfoRecievedDelegate(this.cubby7_DataRecieved);
                this._materialThread.Cubby8Recieved += new MaterialInfoRecievedDelegate(this.cubby8_DataRecieved);
                // Start is called only after all ten handlers are attached, so the instance has
                // its subscribers before it starts.
                this._materialThread.Start();
            }
            // The defaults go through the properties, not the fields, so bound controls receive
            // the initial text. The labels gain their " - type" suffix later from the Type
            // setters.
            this._preferences = Preferences.Instance;
            this.PartMaterialMessage = "Part Material OK";
            this.SupportMaterialMessage = "Support Material OK";
            this.PartUpperLabel = "Part Upper";
            this.SupportUpperLabel = "Support Upper";
            this.PartLowerLabel = "Part Lower";
            this.SupportLowerLabel = "Support Lower";
        }

        /// <summary>
        /// Setting Owner ties this window to the main window. The position and size are copied from
        /// the owner at the moment of the call and are not tracked afterwards.
        /// </summary>
        public void _Show(MainWindow Win)
        {
            // we are setting ourselves up our current position, width and height!
            Owner = Win;
            Left = Win.Left;
            this.Width = Win.ActualWidth;
            // The top edge sits just under the owner's first grid row, and the height equals the
            // second row. The window therefore covers only the area below that first row.
            Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
            this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;
            // Column 1 of TitleGrid takes whatever width columns 0 and 2 leave, minus 10. For
            // example, an owner width of 1280 with columns of 200 and 150 gives 1280 - (200 + 150
            // + 10) = 920. Width.Value gives the raw number without its unit.
            TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - (TitleGrid.ColumnDefinitions.ElementAt(0).Width.Value + TitleGrid.ColumnDefinitions.ElementAt(2).Width.Value + 10.0));
            Show();
        }

        /// <summary>
        /// An empty type leaves both labels unchanged, so a support bay reporting an empty type
        /// does not erase the suffix another bay set. A null value passes the check and produces a
        /// label ending in "- ".
        /// </summary>
        private void setSupportLabel(string value)
        {
            if (value != "")
            {
                this.SupportUpperLabel = "Support Upper - " + value;
                this.SupportLowerLabel = "Support Lower - " + value;
            }
        }

        /// <summary>
        /// Only the upper part label is touched; an empty value leaves it as it was.
        /// </summary>
        private void setPartUpperLabel(string value)
        {
            if (value != "")
                this.PartUpperLabel = "Part Upper - " + value;
        }

        /// <summary>
        /// Only the lower part label is touched; an empty value leaves it as it was.
        /// </summary>
        private void setPartLowerLabel(string value)
        {
            if (value != "")
                this.PartLowerLabel = "Part Lower - " + value;
        }

        /// <summary>
        /// Treats the argument as seconds since the Unix epoch in UTC and returns the short date
        /// pattern "d" of the current culture, dropping the time of day. The value is not converted
        /// to local time, so the date shown is the UTC date; 86400, for example, lands exactly one
        /// day after the epoch.
        /// </summary>
        private string EpochToDateTime(int seconds)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dtDateTime.AddSeconds(seconds).ToString("d");
        }

        /// <summary>
        /// When raised on another thread, the handler queues itself on the Dispatcher with the same
        /// sender and arguments and returns. The queued call then passes CheckAccess and sets the
        /// property on the UI thread. BeginInvoke does not wait, so the raising thread is not
        /// blocked.
        /// </summary>
        private void _materialThread_PartMessageRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(this._materialThread_PartMessageRecieved), new object[2] { sender, eventArgs });
            }
            else
                this.PartMaterialMessage = eventArgs.Text;
        }

        /// <summary>
        /// Uses the same Dispatcher round trip as the part message handler, but targets
        /// SupportMaterialMessage.
        /// </summary>
        private void _materialThread_SupportMessageRecieved(object sender, StringEventArgs eventArgs)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MessageRecievedDelegate(this._materialThread_SupportMessageRecieved), new object[2] { sender, eventArgs });
            }
            else
                this.SupportMaterialMessage = eventArgs.Text;
        }

        /// <summary>
        /// Drives support bay 1 in a fixed order: image and detail fields, then border and size if
        /// the state changed, then status text, then type. The order matters, because the border
        /// check compares against the status written by the previous update.
        /// </summary>
        private void cubby1_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby1_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                // Only a present, non-INVALID cartridge gets real weight, batch, expiry and colour.
                // Every other case shows "--" in those fields.
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    // The level is truncated to an integer, divided by 10 and clamped to 0..10.
                    // For example, 47 gives 4 and the 40 image, 100 gives 10, anything from 110 up
                    // also gives 10, and a negative level gives 0.
                    this.SupportLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    // The S500 weight is computed first and then replaced for any other type. The
                    // test is an exact, case-sensitive match, so "s500" is weighed as 2.0 kg. The
                    // result is rounded to two decimals.
                    double kilogram = Math.Round(DLGMaterial5K._totalWeightS500 * (info.level / 100.0), 2);
                    if (!info.type.Equals("S500"))
                        kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    // Because the double is printed without a format string, 1.0 shows as "1 kg"
                    // and 0.70 as "0.7 kg".
                    this.SupportCubby1Weight = kilogram.ToString() + " kg";
                    // Batch and expiration arrive as epoch seconds and are shown as short dates.
                    this.SupportCubby1Batch = this.EpochToDateTime(info.batch);
                    this.SupportCubby1Expiration = this.EpochToDateTime(info.expiration);
                    this.SupportCubby1Color = info.color;
                }
                else
                {
                    // A present but INVALID cartridge still shows its level image. An absent one
                    // shows the empty-bay image at index 11.
                    if (info.present)
                        this.SupportLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.SupportLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[11]));
                    this.SupportCubby1Weight = "--";
                    this.SupportCubby1Batch = "--";
                    this.SupportCubby1Expiration = "--";
                    this.SupportCubby1Color = "--";
                }
                // Compares the previous status text with the new state's name. For example, two
                // ACTIVE updates in a row leave the border alone the second time. An absent or
                // INVALID bay stores text that never equals a state name, so its border and size
                // are reapplied on every update.
                if (this.SupportCubby1Status != info.state.ToString())
                {
                    // Only the ACTIVE state gets the "ActiveCubby" gradient border and the full
                    // 100x175 image. Every other state gets the "Transparent" border and shrinks
                    // to 75 percent.
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Support1Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.SupportLevel1, false);
                    }
                    else
                    {
                        this.Support1Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.SupportLevel1, true);
                    }
                }
                if (info.present)
                {
                    // INVALID is shown as a fixed message rather than the state name. Absence
                    // takes precedence over any reported state.
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.SupportCubby1Status = info.state.ToString();
                    else
                        this.SupportCubby1Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.SupportCubby1Status = "NO MATERIAL DETECTED";
                // The type is written last. Its setter rewrites both support labels unless the
                // type is empty.
                this.SupportCubby1Type = info.type;
            }
        }

        /// <summary>
        /// Drives support bay 2 (SupportLevel2, Support2Active) with exactly the same steps and
        /// order as cubby 1.
        /// </summary>
        private void cubby2_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby2_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.SupportLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeightS500 * (info.level / 100.0), 2);
                    // Only the exact string "S500" keeps the 1.75 kg figure; every other type is
                    // reweighed with 2.0 kg.
                    if (!info.type.Equals("S500"))
                        kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.SupportCubby2Weight = kilogram.ToString() + " kg";
                    this.SupportCubby2Batch = this.EpochToDateTime(info.batch);
                    this.SupportCubby2Expiration = this.EpochToDateTime(info.expiration);
                    this.SupportCubby2Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.SupportLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.SupportLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[11]));
                    this.SupportCubby2Weight = "--";
                    this.SupportCubby2Batch = "--";
                    this.SupportCubby2Expiration = "--";
                    this.SupportCubby2Color = "--";
                }
                // The status is still the previous update's text here, so this check must stay
                // before the status assignment below.
                if (this.SupportCubby2Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Support2Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.SupportLevel2, false);
                    }
                    else
                    {
                        this.Support2Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.SupportLevel2, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.SupportCubby2Status = info.state.ToString();
                    else
                        this.SupportCubby2Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.SupportCubby2Status = "NO MATERIAL DETECTED";
                // Setting the type rewrites both support labels when the type is non-empty.
                this.SupportCubby2Type = info.type;
            }
        }

        /// <summary>
        /// Drives part bay 1 (PartLevel1, Part1Active). The steps match the support handlers,
        /// except that the weight always uses 2.0 kg.
        /// </summary>
        private void cubby3_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby3_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.PartLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    // There is no S500 branch for part bays. For example, a level of 25 gives 2.0
                    // * 0.25 = 0.5 and is shown as "0.5 kg".
                    double kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.PartCubby1Weight = kilogram.ToString() + " kg";
                    this.PartCubby1Batch = this.EpochToDateTime(info.batch);
                    this.PartCubby1Expiration = this.EpochToDateTime(info.expiration);
                    this.PartCubby1Color = info.color;
                }
                else
                {
                    // A present but INVALID cartridge still shows its level image while its
                    // details read "--"; only an absent cartridge shows image 11.
                    if (info.present)
                        this.PartLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.PartLevel1.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[11]));
                    this.PartCubby1Weight = "--";
                    this.PartCubby1Batch = "--";
                    this.PartCubby1Expiration = "--";
                    this.PartCubby1Color = "--";
                }
                // Compared before PartCubby1Status is overwritten below, so the border changes
                // only on a state change.
                if (this.PartCubby1Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Part1Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.PartLevel1, false);
                    }
                    else
                    {
                        this.Part1Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.PartLevel1, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.PartCubby1Status = info.state.ToString();
                    else
                        this.PartCubby1Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.PartCubby1Status = "NO MATERIAL DETECTED";
                // Part bay 1's type updates the upper part label.
                this.PartCubby1Type = info.type;
            }
        }

        /// <summary>
        /// Drives part bay 2 (PartLevel2, Part2Active) with the same steps as cubby 3.
        /// </summary>
        private void cubby4_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby4_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.PartLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.PartCubby2Weight = kilogram.ToString() + " kg";
                    this.PartCubby2Batch = this.EpochToDateTime(info.batch);
                    this.PartCubby2Expiration = this.EpochToDateTime(info.expiration);
                    this.PartCubby2Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.PartLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.PartLevel2.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[11]));
                    this.PartCubby2Weight = "--";
                    this.PartCubby2Batch = "--";
                    this.PartCubby2Expiration = "--";
                    this.PartCubby2Color = "--";
                }
                // The previous status text decides whether the border and size are restyled.
                if (this.PartCubby2Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Part2Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.PartLevel2, false);
                    }
                    else
                    {
                        this.Part2Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.PartLevel2, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.PartCubby2Status = info.state.ToString();
                    else
                        this.PartCubby2Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.PartCubby2Status = "NO MATERIAL DETECTED";
                // Part bay 2's type also updates the upper part label, overwriting bay 1's suffix
                // whenever it arrives later.
                this.PartCubby2Type = info.type;
            }
        }

        /// <summary>
        /// Drives support bay 3 (SupportLevel3, Support3Active) with the same steps as cubby 1,
        /// including the S500 weight choice.
        /// </summary>
        private void cubby5_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby5_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.SupportLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeightS500 * (info.level / 100.0), 2);
                    if (!info.type.Equals("S500"))
                        kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.SupportCubby3Weight = kilogram.ToString() + " kg";
                    this.SupportCubby3Batch = this.EpochToDateTime(info.batch);
                    this.SupportCubby3Expiration = this.EpochToDateTime(info.expiration);
                    this.SupportCubby3Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.SupportLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.SupportLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[11]));
                    this.SupportCubby3Weight = "--";
                    this.SupportCubby3Batch = "--";
                    this.SupportCubby3Expiration = "--";
                    this.SupportCubby3Color = "--";
                }
                // Absent or INVALID bays never match a state name here, so their transparent
                // border and 75 percent size are reapplied on every update.
                if (this.SupportCubby3Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Support3Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.SupportLevel3, false);
                    }
                    else
                    {
                        this.Support3Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.SupportLevel3, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.SupportCubby3Status = info.state.ToString();
                    else
                        this.SupportCubby3Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.SupportCubby3Status = "NO MATERIAL DETECTED";
                this.SupportCubby3Type = info.type;
            }
        }

        /// <summary>
        /// Drives support bay 4 (SupportLevel4, Support4Active) with the same steps as cubby 1.
        /// </summary>
        private void cubby6_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby6_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.SupportLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeightS500 * (info.level / 100.0), 2);
                    if (!info.type.Equals("S500"))
                        kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.SupportCubby4Weight = kilogram.ToString() + " kg";
                    this.SupportCubby4Batch = this.EpochToDateTime(info.batch);
                    this.SupportCubby4Expiration = this.EpochToDateTime(info.expiration);
                    this.SupportCubby4Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.SupportLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.SupportLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._supportlevels[11]));
                    this.SupportCubby4Weight = "--";
                    this.SupportCubby4Batch = "--";
                    this.SupportCubby4Expiration = "--";
                    this.SupportCubby4Color = "--";
                }
                if (this.SupportCubby4Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Support4Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.SupportLevel4, false);
                    }
                    else
                    {
                        this.Support4Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.SupportLevel4, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.SupportCubby4Status = info.state.ToString();
                    else
                        this.SupportCubby4Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.SupportCubby4Status = "NO MATERIAL DETECTED";
                // The fourth support bay's type also rewrites both shared support labels.
                this.SupportCubby4Type = info.type;
            }
        }

        /// <summary>
        /// Drives part bay 3 (PartLevel3, Part3Active). Its type feeds the lower part label, not
        /// the upper one.
        /// </summary>
        private void cubby7_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby7_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.PartLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.PartCubby3Weight = kilogram.ToString() + " kg";
                    this.PartCubby3Batch = this.EpochToDateTime(info.batch);
                    this.PartCubby3Expiration = this.EpochToDateTime(info.expiration);
                    this.PartCubby3Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.PartLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.PartLevel3.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[11]));
                    this.PartCubby3Weight = "--";
                    this.PartCubby3Batch = "--";
                    this.PartCubby3Expiration = "--";
                    this.PartCubby3Color = "--";
                }
                if (this.PartCubby3Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Part3Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.PartLevel3, false);
                    }
                    else
                    {
                        this.Part3Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.PartLevel3, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.PartCubby3Status = info.state.ToString();
                    else
                        this.PartCubby3Status = "MATERIAL DETECT ERROR";
                }
                else
                    this.PartCubby3Status = "NO MATERIAL DETECTED";
                // Setting PartCubby3Type rewrites PartLowerLabel when the type is non-empty.
                this.PartCubby3Type = info.type;
            }
        }

        /// <summary>
        /// Drives part bay 4 (PartLevel4, Part4Active) with the same steps as cubby 7.
        /// </summary>
        private void cubby8_DataRecieved(object sender, BriviViaMaterialInformation info)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new MaterialInfoRecievedDelegate(this.cubby8_DataRecieved), new object[2]
                {
                    sender,
                    info
                });
            }
            else
            {
                if (info.present && info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                {
                    this.PartLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    double kilogram = Math.Round(DLGMaterial5K._totalWeight * (info.level / 100.0), 2);
                    this.PartCubby4Weight = kilogram.ToString() + " kg";
                    this.PartCubby4Batch = this.EpochToDateTime(info.batch);
                    this.PartCubby4Expiration = this.EpochToDateTime(info.expiration);
                    this.PartCubby4Color = info.color;
                }
                else
                {
                    if (info.present)
                        this.PartLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[Math.Min(10, Math.Max(0, (int)info.level / 10))]));
                    else
                        this.PartLevel4.Source = new BitmapImage(new Uri(DLGMaterial5K._partlevels[11]));
                    this.PartCubby4Weight = "--";
                    this.PartCubby4Batch = "--";
                    this.PartCubby4Expiration = "--";
                    this.PartCubby4Color = "--";
                }
                if (this.PartCubby4Status != info.state.ToString())
                {
                    if (info.state == BriviViaMaterialInformation.CubbyState.ACTIVE)
                    {
                        this.Part4Active.BorderBrush = (LinearGradientBrush)this.FindResource("ActiveCubby");
                        this.scaleCubby(this.PartLevel4, false);
                    }
                    else
                    {
                        this.Part4Active.BorderBrush = (LinearGradientBrush)this.FindResource("Transparent");
                        this.scaleCubby(this.PartLevel4, true);
                    }
                }
                if (info.present)
                {
                    if (info.state != BriviViaMaterialInformation.CubbyState.INVALID)
                        this.PartCubby4Status = info.state.ToString();
                    else
                        this.PartCubby4Status = "MATERIAL DETECT ERROR";
                 }
                else
                    this.PartCubby4Status = "NO MATERIAL DETECTED";
                // Part bay 4's type overwrites the lower label's suffix whenever it reports after
                // bay 3.
                this.PartCubby4Type = info.type;
            }
        }

        /// <summary>
        /// Sets an explicit size on the image, replacing whatever size it had. With scale false the
        /// image is 100x175; with scale true it becomes 75 percent, 75x131.25.
        /// </summary>
        private void scaleCubby(Image img, bool scale)
        {
            double baseWidth = 100.0;
            double baseHeight = 175.0;
            double newscale = 100.0;
            if (scale)
                newscale = 75.0;
            img.Width = baseWidth * (newscale / 100.0);
            img.Height = baseHeight * (newscale / 100.0);
        }

        /// <summary>
        /// Copies the strings currently shown for support bay 1 into a MatInfo, so "--" fields and
        /// status texts are passed as displayed. The level is always 0.0. The window hides before
        /// raising the event, so the listener's dialog takes its place.
        /// </summary>
        private void SupportLevel1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.SupportCubby1Status,
                weight = this.SupportCubby1Weight,
                type = this.SupportCubby1Type,
                expiration = this.SupportCubby1Expiration,
                batch = this.SupportCubby1Batch,
                color = this.SupportCubby1Color,
                level = 0.0
            };
            this.Hide();
            // The event is raised synchronously, so the listener runs before this handler returns.
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for support bay 2: it snapshots the displayed strings, hides the window
        /// and raises the event.
        /// </summary>
        private void SupportLevel2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.SupportCubby2Status,
                weight = this.SupportCubby2Weight,
                type = this.SupportCubby2Type,
                expiration = this.SupportCubby2Expiration,
                batch = this.SupportCubby2Batch,
                color = this.SupportCubby2Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for support bay 3, whose data comes from the cubby 5 handler.
        /// </summary>
        private void SupportLevel3_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.SupportCubby3Status,
                weight = this.SupportCubby3Weight,
                type = this.SupportCubby3Type,
                expiration = this.SupportCubby3Expiration,
                batch = this.SupportCubby3Batch,
                color = this.SupportCubby3Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for support bay 4, whose data comes from the cubby 6 handler.
        /// </summary>
        private void SupportLevel4_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.SupportCubby4Status,
                weight = this.SupportCubby4Weight,
                type = this.SupportCubby4Type,
                expiration = this.SupportCubby4Expiration,
                batch = this.SupportCubby4Batch,
                color = this.SupportCubby4Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for part bay 1, fed by the cubby 3 handler; level is again sent as 0.0
        /// rather than the reported level.
        /// </summary>
        private void PartLevel1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.PartCubby1Status,
                weight = this.PartCubby1Weight,
                type = this.PartCubby1Type,
                expiration = this.PartCubby1Expiration,
                batch = this.PartCubby1Batch,
                color = this.PartCubby1Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for part bay 2, fed by the cubby 4 handler.
        /// </summary>
        private void PartLevel2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.PartCubby2Status,
                weight = this.PartCubby2Weight,
                type = this.PartCubby2Type,
                expiration = this.PartCubby2Expiration,
                batch = this.PartCubby2Batch,
                color = this.PartCubby2Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for part bay 3, fed by the cubby 7 handler.
        /// </summary>
        private void PartLevel3_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.PartCubby3Status,
                weight = this.PartCubby3Weight,
                type = this.PartCubby3Type,
                expiration = this.PartCubby3Expiration,
                batch = this.PartCubby3Batch,
                color = this.PartCubby3Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }

        /// <summary>
        /// Does the same for part bay 4, fed by the cubby 8 handler: it copies the shown strings,
        /// hides the window, then raises the event.
        /// </summary>
        private void PartLevel4_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MatInfo matInfo = new MatInfo()
            {
                status = this.PartCubby4Status,
                weight = this.PartCubby4Weight,
                type = this.PartCubby4Type,
                expiration = this.PartCubby4Expiration,
                batch = this.PartCubby4Batch,
                color = this.PartCubby4Color,
                level = 0.0
            };
            this.Hide();
            this.ShowDLGMaterialCartridgeInfoEvent(this, new ShowDLGEventArgs(matInfo));
        }
    }
}
