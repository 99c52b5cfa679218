/*
 * Exercises the settings polling and the setters the settings windows call, against the simulated
 * printer. Setters run through Modeler.Call so that each has a connection. A pass from NextPass
 * also fires Trigger, which makes the thread read the network and platform details again; a plain
 * _poller.NextPass still reports statistics but not those details. Most asserts compare an event
 * with the modeler's own key after Reset, so the expectations follow the Reset values. Preferences
 * changes are undone in finally blocks because the instance and its INI file are shared.
 */
using System;
using System.Net;
using JalnoRia;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Settings screens' jobs: the settings polling (SettingsThread), printer select, network,
    /// e-mail, upgrades, machine and user interface, each through the calls its window makes.
    /// </summary>
    [Collection("Modeler")]
    public class SettingsTests : IClassFixture<SettingsThreadPoller>
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly SettingsThreadPoller _poller;
        readonly SettingsThread _settings = SettingsThread.Instance;

        public SettingsTests(SettingsThreadPoller poller)
        {
            _poller = poller;
            _modeler.Reset();
        }

        /// <summary>
        /// A pass without the printer stops the settings polling until Trigger, which the windows
        /// call after Use; so each pass here is triggered, on the connection made for it.
        /// </summary>
        Pass NextPass()
        {
            return _poller.NextPass(whileHeld: _settings.Trigger);
        }

        [Fact]
        public void PollingReportsThePrintersSettings()
        {
            _modeler.Set("mi.14", "1");
            _modeler.Set("mi.17", "1");
            _modeler.Set("ci.71", "2");

            Pass pass = NextPass();

            string platform = _modeler.Get("str.25");
            // The platform string splits at its last space. The type is the part before it; the
            // version starts at the space, so it keeps a leading space, and the full string joins
            // the two with " -".
            int space = platform.LastIndexOf(' ');
            Assert.Equal(platform.Substring(0, space), pass["machinetypeRecieved"]);
            Assert.Equal(platform.Substring(space), pass["versionRecieved"]);
            Assert.Equal(platform.Substring(0, space) + " -" + platform.Substring(space), pass["fullversiontypeRecieved"]);
            Assert.Equal(_modeler.Get("str.26"), pass["hostnameRecieved"]);
            Assert.Equal(_modeler.Get("str.100"), pass["ipRecieved"]);
            Assert.Equal(_modeler.Get("str.101"), pass["subnetRecieved"]);
            Assert.Equal(_modeler.Get("str.102"), pass["gatewayRecieved"]);
            // str.103 carries both DNS servers, separated by a space.
            string[] dns = _modeler.Get("str.103").Split(' ');
            Assert.Equal(dns[0], pass["dns1Recieved"]);
            Assert.Equal(dns[1], pass["dns2Recieved"]);
            // The MAC event puts colons between the byte pairs of the raw str.104 value, which is
            // also reported unchanged.
            Assert.Equal("00:11:AA:BB:CC:DD", pass["macRecieved"]);
            Assert.Equal(_modeler.Get("str.104"), pass["macRawRecieved"]);
            Assert.Equal(_modeler.Get("str.44"), pass["buildstyleRecieved"]);
            Assert.Equal(_modeler.Get("stats"), pass["statisticsRecieved"]);
            Assert.Equal(1, pass["dhcpRecieved"]);
            Assert.Equal(1, pass["emailEnableRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("sint.2")), pass["emailOptionsRecieved"]);
            Assert.Equal(_modeler.Get("sstr.0"), pass["smtpServerRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("sint.0")), pass["smtpPortRecieved"]);
            Assert.Equal(_modeler.Get("sstr.1"), pass["adminEmailRecieved"]);
            Assert.Equal(_modeler.Get("sstr.2"), pass["adminUserRecieved"]);
            Assert.Equal(_modeler.Get("sstr.3"), pass["adminPasswordRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("sint.1")), pass["smtpTLSRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("mi.16")), pass["upgradePlusRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("mi.15")), pass["upgradeMaxRecieved"]);
            Assert.Equal(int.Parse(_modeler.Get("mi.19")), pass["upgradeProRecieved"]);
            // ci.71 was set to 2 above. The material test shows it is the key
            // setMaterialConfiguration writes.
            Assert.Equal(2, pass["machineConfigurationRecieved"]);
        }

        [Fact]
        public void TheNetworkDetailsAreReadAgainOnlyAfterATrigger()
        {
            Assert.True(NextPass().Raised("ipRecieved"));

            // This pass is not triggered. Statistics are read every pass, but the network and
            // platform details are read only on the pass after a Trigger.
            Pass next = _poller.NextPass();

            Assert.Equal(_modeler.Get("stats"), next["statisticsRecieved"]);
            Assert.False(next.Raised("ipRecieved"));
            Assert.False(next.Raised("machinetypeRecieved"));
        }

        [Fact]
        public void PrinterSelectFindsThePrinterTestsItAndSavesTheChoice()
        {
            Preferences preferences = Preferences.Instance;
            // As DLGSettingsPrinterSelect lists the printers found.
            JalnoRiaEnums.MachineBroadcastData found = Assert.Single(
                new BriviVia30003500Communication(preferences.PrinterConnection).SendRecvMachineBroadcast());
            Assert.Equal(_modeler.Get("name"), found.name);
            Assert.Equal(_modeler.Get("version"), found.version);
            Assert.True(IPAddress.TryParse(found.ip, out IPAddress _), found.ip);

            // testConnection puts the host name from str.26 and the address from str.100 into this
            // sentence.
            Assert.Equal("Connected to " + _modeler.Get("str.26") + " @" + _modeler.Get("str.100"),
                _modeler.Call(() => _settings.testConnection("127.0.0.1")));

            try
            {
                // The PrinterConnection setter writes the Connection key of the INI file at
                // FilePath at once, and a fresh IniParser reads it back.
                preferences.PrinterConnection = found.ip;
                Assert.Equal(found.ip, new IniParser(preferences.FilePath).GetSetting("UserInterface", "Connection"));
            }
            finally
            {
                preferences.PrinterConnection = "127.0.0.1";
            }
            // Checked after the finally, this shows the restore also reached the file, so later
            // tests connect to the loopback printer.
            Assert.Equal("127.0.0.1", new IniParser(preferences.FilePath).GetSetting("UserInterface", "Connection"));
        }

        [Fact]
        public void NetworkSettingsSentAsTheNetworkScreenSendsThemAreReadBack()
        {
            ButtonHandler buttons = new ButtonHandler();
            // Use with a static configuration, then Use with DHCP.
            _modeler.Call(() => _settings.setNetworkParams("10.1.2.3", "255.255.0.0", "10.1.0.1"));
            _modeler.Call(() => _settings.setDNSParams("10.1.0.2", "10.1.0.3"));
            _modeler.Call(() => _settings.setHostName("SHARK2"));
            _modeler.Call(buttons.pushRestart);
            _modeler.Call(() => _settings.setDHCP(true));
            _modeler.Call(() => _settings.setHostName("SHARK3"));
            _modeler.Call(buttons.pushRestart);

            Pass pass = NextPass();

            // Turning on DHCP does not clear the static address, subnet, gateway or DNS sent
            // before it; only the host name is replaced.
            Assert.Equal("10.1.2.3", pass["ipRecieved"]);
            Assert.Equal("255.255.0.0", pass["subnetRecieved"]);
            Assert.Equal("10.1.0.1", pass["gatewayRecieved"]);
            Assert.Equal("10.1.0.2", pass["dns1Recieved"]);
            Assert.Equal("10.1.0.3", pass["dns2Recieved"]);
            Assert.Equal("SHARK3", pass["hostnameRecieved"]);
            Assert.Equal(1, pass["dhcpRecieved"]);
            // Each pushRestart adds 41 to the printer's record of button codes, so two restarts
            // leave "41,41".
            Assert.Equal("41,41", _modeler.Get("buttons"));
        }

        [Fact]
        public void EmailSettingsAreReadBackAndTheTestEmailGivesThePrintersAnswer()
        {
            // DLGAlertsMachineEmail's Use (the DNS servers as the screen last received them),
            // DLGAlertsUserInfo's Use (complete and low material: 2 | 8), DLGAlerts' switch.
            _modeler.Call(() => _settings.setSMTPServer("smtp.shark.test"));
            _modeler.Call(() => _settings.setSMTPPort(Convert.ToInt32("2525")));
            _modeler.Call(() => _settings.setDNSParams("192.168.1.2", "192.168.1.3"));
            _modeler.Call(() => _settings.setTLS(false));
            _modeler.Call(() => _settings.setAdminUserName("operator"));
            _modeler.Call(() => _settings.setAdminUserPassword("pa55word"));
            _modeler.Call(() => _settings.setAdminEmail("operator@shark.test"));
            _modeler.Call(() => _settings.setEmailOptions(2 | 8));
            _modeler.Call(() => _settings.setEmailEnable(true));

            Pass pass = NextPass();

            Assert.Equal("smtp.shark.test", pass["smtpServerRecieved"]);
            Assert.Equal(2525, pass["smtpPortRecieved"]);
            Assert.Equal(0, pass["smtpTLSRecieved"]);
            Assert.Equal("operator", pass["adminUserRecieved"]);
            Assert.Equal("pa55word", pass["adminPasswordRecieved"]);
            Assert.Equal("operator@shark.test", pass["adminEmailRecieved"]);
            // The option bits 2 and 8 are reported as their combined value, 10.
            Assert.Equal(10, pass["emailOptionsRecieved"]);
            Assert.Equal(1, pass["emailEnableRecieved"]);
            Assert.Equal("192.168.1.2", pass["dns1Recieved"]);

            // pushSendTestEmail returns the printer's reply code, which the modeler holds under
            // testemail.
            Assert.Equal(int.Parse(_modeler.Get("testemail")), _modeler.Call(new ButtonHandler().pushSendTestEmail));
        }

        [Fact]
        public void UpgradeCodesAreRefusedByThePrintersPurchaseCheck()
        {
            // DLGToolsUpgrades sends one code per Use; the printer's check decides the flags.
            _modeler.Call(() => _settings.setProUpgradeCode("PRO-0000-1111"));
            _modeler.Call(() => _settings.setMaxUpgradeCode("MAX-2222-3333"));
            _modeler.Call(() => _settings.setPlusUpgradeCode("PLUS-4444-5555"));

            // The printer files each code by its kind, not by sending order: Plus in slot 0, Max
            // in 1 and Pro in 2, though Pro was sent first.
            Assert.Equal("PLUS-4444-5555", _modeler.Get("upgrade.0"));
            Assert.Equal("MAX-2222-3333", _modeler.Get("upgrade.1"));
            Assert.Equal("PRO-0000-1111", _modeler.Get("upgrade.2"));
            Pass pass = NextPass();
            // No code passes the check, so all three flags stay 0, both in the pass and in the
            // modeler's mi keys.
            Assert.Equal(0, pass["upgradePlusRecieved"]);
            Assert.Equal(0, pass["upgradeMaxRecieved"]);
            Assert.Equal(0, pass["upgradeProRecieved"]);
            foreach (string flag in new[] { "mi.15", "mi.16", "mi.19" }) Assert.Equal("0", _modeler.Get(flag));
        }

        [Fact]
        public void MaterialModeSetOnTheMachineScreenIsReadBack()
        {
            // DLGMachine sends Lower as 2.
            _modeler.Call(() => _settings.setMaterialConfiguration(2));
            // setMaterialConfiguration stores its argument in ci.71, which the next triggered pass
            // reports.
            Assert.Equal("2", _modeler.Get("ci.71"));
            Assert.Equal(2, NextPass()["machineConfigurationRecieved"]);
        }

        [Fact]
        public void EachDateFormatOnOfferIsSavedAndTheClockFollowsIt()
        {
            Preferences preferences = Preferences.Instance;
            string before = preferences.DateTimeFormat;
            // DLGUserInterface offers the formats in DATETIMEFORMAT order, each shown with this
            // format, and stores the picked member's name.
            string[] shown = { "f", "F", "g", "G" };
            try
            {
                // pick walks DATETIMEFORMAT values 0 to 3. Their names are stored, and their
                // format characters must be f, F, g and G in turn. For example, pick 1 must read
                // back F, the character the Preferences test gets for FullLongTime.
                for (int pick = 0; pick < shown.Length; pick++)
                {
                    preferences.DateTimeFormat = ((DATETIMEFORMAT)pick).ToString();
                    Assert.Equal(((DATETIMEFORMAT)pick).ToString(), new IniParser(preferences.FilePath).GetSetting("UserInterface", "DateTimeFormat"));
                    Assert.Equal(shown[pick], preferences.DateTimeFormatChar);
                }

                // A name that is not one of the formats falls back to FullShortTime.
                preferences.DateTimeFormat = "Weekly";
                Assert.Equal("f", preferences.DateTimeFormatChar);
                // The fallback is also written back, so the property and the file both hold
                // FullShortTime instead of the rejected name.
                Assert.Equal("FullShortTime", preferences.DateTimeFormat);
                Assert.Equal("FullShortTime", new IniParser(preferences.FilePath).GetSetting("UserInterface", "DateTimeFormat"));
            }
            finally
            {
                // Restoring the earlier name leaves the shared INI file as the other tests expect
                // it.
                preferences.DateTimeFormat = before;
            }
        }

        [Fact]
        public void RulesPlatformSplitMacColonsAndPaddedAddresses()
        {
            _modeler.Set("str.25", "BriviVia 3510 MP 6.0.2");
            // Twelve hex digits with no separators become six pairs joined by colons.
            _modeler.Set("str.104", "0A1B2C3D4E5F");
            _modeler.Set("str.100", "010.001.000.099");
            _modeler.Set("str.101", "255.255.255.000");
            _modeler.Set("str.102", "");
            _modeler.Set("str.103", "008.008.004.004");

            Pass pass = NextPass();

            // The type is everything before the last space, the version the rest with its space.
            Assert.Equal("BriviVia 3510 MP", pass["machinetypeRecieved"]);
            Assert.Equal(" 6.0.2", pass["versionRecieved"]);
            Assert.Equal("BriviVia 3510 MP - 6.0.2", pass["fullversiontypeRecieved"]);
            Assert.Equal("0A:1B:2C:3D:4E:5F", pass["macRecieved"]);
            Assert.Equal("0A1B2C3D4E5F", pass["macRawRecieved"]);
            // Each part of an address loses its padding; no address at all is "0".
            Assert.Equal("10.1.0.99", pass["ipRecieved"]);
            Assert.Equal("255.255.255.0", pass["subnetRecieved"]);
            Assert.Equal("0", pass["gatewayRecieved"]);
            Assert.Equal("8.8.4.4", pass["dns1Recieved"]);
            // str.103 holds a single address, so the second DNS event is not raised at all.
            Assert.False(pass.Raised("dns2Recieved"));
        }
    }
}
