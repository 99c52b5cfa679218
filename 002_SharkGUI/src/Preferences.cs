/*
 * Holds two interface settings, a date and time format name and a printer connection address, read
 * from an INI file and written back on each change. The first access to Instance builds the single
 * object. Its constructor uses the per-user file under the application data folder when that file
 * exists and otherwise the relative preferences.ini, and it swallows any failure so the field
 * defaults stay. Each setter stores the value, adds it to the parser's UserInterface section and
 * saves to the active path. DateTimeFormatChar turns the stored name into a standard DateTime
 * format string.
 */
using System;
using System.Collections.Generic;


namespace SharkGUI
{
    internal class Preferences
    {
        private static Preferences _instance;
        private String _ActiveFilePath = "";

        private IniParser parser;
        private String _FilePath = "preferences.ini";
        private String _LocalUserFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+ @"\Print3D\preferences.ini";

        private List<String> _ModelerAddress      = new List<string>();
        /// <summary>
        /// Default before reading; the failure paths in readFile and DateTimeFormatChar use
        /// FullShortTime instead.
        /// </summary>
        private String _DateTimeFormat      = DATETIMEFORMAT.GeneralShortTime.ToString();
        private String _PrinterConnection   = "127.0.0.1";

        private Preferences()
        {
            try
            {
                if (System.IO.File.Exists(_LocalUserFilePath))
                {//read the user file if exist
                    _ActiveFilePath = _LocalUserFilePath;
                }
                else
                {//else read the global file
                    _ActiveFilePath = _FilePath;
                }

                // If the parser cannot be built, the catch below leaves parser null and readFile
                // is never reached, so the defaults remain.
                parser = new IniParser(_ActiveFilePath);
                readFile();
            }
            catch (Exception)
            {

            }
        }

        public static Preferences Instance
        {
            get
            {
                // Created lazily on first use; later calls return the same object.
                if (_instance == null)
                {
                    _instance = new Preferences();
                }
                return _instance;
            }
        }

        public String FilePath
        {
            get { return _ActiveFilePath; }
            // Dropping the parser makes readFile open the new path. A setting left empty in the
            // new file keeps the value already held.
            set
            {
                _ActiveFilePath = value;
                parser = null;
                readFile();
            }
        }

        public String DateTimeFormat
        {
            get
            {
                return _DateTimeFormat;
            }
            set
            {
                _DateTimeFormat = value;
                parser.AddSetting("UserInterface", "DateTimeFormat", _DateTimeFormat);
                // Saving goes to the active path, which is the shared relative file when no
                // per-user file existed at start-up.
                parser.SaveSettings(_ActiveFilePath);
            }
        }

        public String DateTimeFormatChar
        {
            get
            {
                String dateTimeFormatChar = "f";

                try
                {
                    // Parsing ignores case, so "generallongtime" yields "G", and a known value
                    // outside the four cases keeps "f". A string that is neither a member name nor
                    // a number throws, and the catch resets the setting to FullShortTime, which
                    // also saves it to the file.
                    switch ((DATETIMEFORMAT)Enum.Parse(typeof(DATETIMEFORMAT), _DateTimeFormat, true))
                    {
                        case DATETIMEFORMAT.FullLongTime:
                            {
                                dateTimeFormatChar = "F";
                                break;
                            }
                        case DATETIMEFORMAT.FullShortTime:
                            {
                                dateTimeFormatChar = "f";
                                break;
                            }
                        case DATETIMEFORMAT.GeneralLongTime:
                            {
                                dateTimeFormatChar = "G";
                                break;
                            }
                        case DATETIMEFORMAT.GeneralShortTime:
                            {
                                dateTimeFormatChar = "g";
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                catch (Exception)
                {
                    DateTimeFormat = DATETIMEFORMAT.FullShortTime.ToString();
                }

                return dateTimeFormatChar;
            }
        }

        public String PrinterConnection
        {
            get
            {
                return _PrinterConnection;
            }
            set
            {
                _PrinterConnection = value;
                parser.AddSetting("UserInterface", "Connection", _PrinterConnection);
                parser.SaveSettings(_ActiveFilePath);
            }
        }

        /// <summary>
        /// An empty value leaves the current setting in place. When the file cannot be read, the
        /// defaults are used; the file, which cannot be opened, is not written.
        /// </summary>
        private void readFile()
        {
            try
            {
                // The parser is null after FilePath changes, so it is rebuilt here for the new
                // path.
                if (null == parser)
                {
                    parser = new IniParser(_ActiveFilePath);
                }

                String setting;

                setting = parser.GetSetting("UserInterface", "DateTimeFormat");
                if (setting.Length > 0) _DateTimeFormat = setting;

                setting = parser.GetSetting("UserInterface", "Connection");
                if (setting.Length > 0) _PrinterConnection = setting;
            }
            catch (Exception)
            {
                // Both values are reset, even when the first setting was read before the failure.
                _PrinterConnection = "127.0.0.1";
                _DateTimeFormat = DATETIMEFORMAT.FullShortTime.ToString();
            }
        }
    }
}
