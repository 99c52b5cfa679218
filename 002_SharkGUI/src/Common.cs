/*
 * Holds GUI-wide state and helpers. A single lazily created instance carries the modeler status, a
 * local flag and the machine type. Static helpers format durations, delete cached PNG files next
 * to the executable, read the program's file version and start the on-screen keyboard. The
 * instance properties are plain stored values with no checks or change notification.
 */
using System;
using System.IO;
using System.Diagnostics;
using JalnoRia;

namespace SharkGUI
{
    /// <summary>
    /// Common functions for the GUI
    /// </summary>
    class Common
    {
        private static Common _instance;

        Common()
        {
        }

        static public Common Instance
        {
            get
            {
                // The constructor is private, so this is the only place an instance is made;
                // callers share the one created on first access.
                if (_instance == null)
                {
                    _instance = new Common();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads as MODELER_OFFLINE until something assigns Status.
        /// </summary>
        private JalnoRiaEnums.MODELER_STATUS _Status = JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE;

        public JalnoRiaEnums.MODELER_STATUS Status
        {
            get { return _Status; }
            set { _Status = value;}
        }

        private Boolean _isLocal = false;

        public Boolean isLocal
        {
            get { return _isLocal; }
            set { _isLocal = value; }
        }
          
        public static String convertTimespanToString(TimeSpan ts)
        {
            // Days are folded into hours and seconds are dropped: 1 day 3 h 5 min 59 s gives "27
            // Hrs, 05 Mins". D2 pads to two digits without capping them, so 100 hours prints three
            // digits.
            return String.Format("{0:D2} Hrs, {1:D2} Mins", ts.Hours + ts.Days * 24, ts.Minutes);
        }

        private string _machineType = "";

        public string MachineType
        {
            get { return _machineType; }
            set { _machineType = value;}
        }

        /// <summary>
        /// Delete all of the image cache
        /// </summary>
        public static void cleanImageFiles()
        {
            try
            {
                string exeDir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                string fileMask = "*.png";
                // Only the executable's own folder is searched, not subfolders, so any PNG there
                // is deleted, whatever wrote it.
                string[] fileList = System.IO.Directory.GetFiles(exeDir, fileMask);

                foreach (string fileToDel in fileList)
                {
                    // A file that cannot be deleted is skipped, and the files after it are still
                    // deleted.
                    try
                    {
                        File.Delete(fileToDel);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Exception during file cleanup: '" + ex.Message + "'");
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.WriteLine("Exception during file cleanup: '" + ex.Message + "'");
            }
        }

        /// <summary>
        /// Returns the file version of the executable
        /// </summary>
        public static String fileVersion()
        {
            string fileVer = "";
            string assemblyPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\SharkGUI.exe";
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
            fileVer = myFileVersionInfo.FileVersion;

            // Drops the last dotted part, so a four-part A.B.C.D returns A.B.C. A version with no
            // dot makes LastIndexOf return -1, and Substring then throws.
            return fileVer.Substring(0, fileVer.LastIndexOf('.'));
        }

        public static void StartOSK()
        {
            string pathRoot = Environment.GetEnvironmentVariable("WINDIR");
            string path;

            path = null;
            if (path == null)
            {
                // Check healthy 64-bit
                path = System.IO.Path.Combine(System.IO.Path.Combine(pathRoot, "sysnative"), "osk.exe");
                if (!System.IO.File.Exists(path))
                    path = null;
            }
            if (path == null)
            {
                // Check healthy 32-bit
                path = System.IO.Path.Combine(System.IO.Path.Combine(pathRoot, "system32"), "osk.exe");
                if (!System.IO.File.Exists(path))
                    path = null;
            }
            if (path == null)
            {
                // Last chance
                path = "osk.exe";
            }

            System.Diagnostics.Process.Start(path);
        }

    }
}
