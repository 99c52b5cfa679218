/*
 * Checks that the shared Preferences instance loads its values from an INI file when FilePath is
 * assigned, writes changed settings back to that file, and falls back to defaults when the file
 * cannot be opened. Each test points it at a temp file and restores the earlier FilePath in
 * finally, so later tests see the usual file again.
 */
using System.IO;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The "Modeler" collection makes xUnit run these tests one after another with the other
    /// classes that share Preferences.Instance.
    /// </summary>
    [Collection("Modeler")]
    public class PreferencesTests
    {
        [Fact]
        public void PreferencesReadTheAddressAndDateFormatAndWriteChangesBack()
        {
            Preferences preferences = Preferences.Instance;
            string active = preferences.FilePath;
            string file = Path.GetTempFileName();
            // The leading comment line and the spaces around the first equals sign show the reader
            // accepts both.
            File.WriteAllText(file, "; front panel\n[UserInterface]\nConnection = printer2.local\nDateTimeFormat=FullLongTime\n");
            try
            {
                preferences.FilePath = file;
                Assert.Equal("printer2.local", preferences.PrinterConnection);
                Assert.Equal("F", preferences.DateTimeFormatChar);

                preferences.DateTimeFormat = "GeneralLongTime";

                IniParser saved = new IniParser(file);
                Assert.Equal("GeneralLongTime", saved.GetSetting("UserInterface", "DateTimeFormat"));
                // Section and key lookups ignore case, and a key that is absent reads as an empty
                // string.
                Assert.Equal("printer2.local", saved.GetSetting("userinterface", "connection"));
                Assert.Equal("", saved.GetSetting("UserInterface", "Missing"));
            }
            finally
            {
                preferences.FilePath = active;
            }
            // Assigning FilePath back reloads the usual file, whose connection is the loopback
            // address.
            Assert.Equal("127.0.0.1", preferences.PrinterConnection);
        }

        [Fact]
        public void AFileThatCannotBeOpenedGivesTheDefaults()
        {
            Preferences preferences = Preferences.Instance;
            string active = preferences.FilePath;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "[UserInterface]\nConnection=printer2.local\nDateTimeFormat=FullLongTime\n");
            try
            {
                // FileShare.None makes any other open of the file fail while FilePath is assigned.
                // The asserts run after the lock is gone and still see the defaults, so the values
                // are loaded at assignment, not on each read.
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    preferences.FilePath = file;
                }
                Assert.Equal("127.0.0.1", preferences.PrinterConnection);
                Assert.Equal("f", preferences.DateTimeFormatChar);
            }
            finally
            {
                preferences.FilePath = active;
            }
        }
    }
}
