using System;
using JalnoRia;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Maintenance screens' buttons (diagnostic builds, tools maintenance, material change,
    /// shutdown), sent as each window sends them, with no poller running.
    /// </summary>
    [Collection("Modeler")]
    public class MaintenanceTests
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly SettingsThread _settings = SettingsThread.Instance;
        readonly ButtonHandler _buttons = new ButtonHandler();

        public MaintenanceTests()
        {
            _modeler.Reset();
        }

        /// <summary>A call that takes THREAD_MUTEX itself, run on a connection to the stand-in.</summary>
        void Call(Action call)
        {
            using (_modeler.Hold()) { _modeler.Connect(); call(); }
        }

        [Fact]
        public void DiagnosticBuildsReachThePrinterWithTheirStyleAndMaterial()
        {
            // Test print in UHD, demo print in HD (the styles the printer lists).
            Call(() => _settings.setBuildMode(JalnoRiaEnums.BUILD_STYLE.BUILD_UHD));
            Call(_buttons.pushStartTestPrint);
            Assert.Equal("1", _modeler.Get("style"));
            Call(() => _settings.setBuildMode(JalnoRiaEnums.BUILD_STYLE.BUILD_HD));
            Call(_buttons.pushStartDemoPrint);
            Assert.Equal("0", _modeler.Get("style"));
            // Drop mass: upper is material 1, lower material 2.
            Call(() => _settings.setMaterialSelect(1));
            Call(_buttons.pushStartDropMass);
            Assert.Equal("1", _modeler.Get("ci.70"));
            Call(() => _settings.setMaterialSelect(2));
            Call(_buttons.pushStartDropMass2);
            Assert.Equal("2", _modeler.Get("ci.70"));
            // Part tag test on the upper location (material 1), then support tag test.
            Call(() => _settings.setMaterialSelect(0 + 1));
            Call(_buttons.pushStartPartTagTest);
            Assert.Equal("1", _modeler.Get("ci.70"));
            Call(_buttons.pushStartSupportTagTest);
            // Part and support verification, nose wipe.
            Call(_buttons.pushStartPartVerification);
            Call(_buttons.pushStartSupportVerification);
            Call(_buttons.pushStartNoseWipe);

            Assert.Equal("23,24,30,36,60,34,43,42,20", _modeler.Get("buttons"));
        }

        [Fact]
        public void ToolsMaintenanceButtonsReachThePrinter()
        {
            // Print-head maintenance, purge, done; HMS maintenance, done.
            Call(_buttons.pushPHMaint);
            Call(_buttons.pushPHPurge);
            Call(_buttons.pushPHMaintDone);
            Call(_buttons.pushHMSMaint);
            Call(_buttons.pushPHMaintDone);
            Assert.Equal("45,65,62,70,62", _modeler.Get("buttons"));
        }

        [Fact]
        public void MaterialChangeStartUpperAndLowerReachThePrinter()
        {
            Call(_buttons.pushMaterialChange);
            Call(_buttons.pushMaterialUpperChange);
            Call(_buttons.pushMaterialLowerChange);
            Assert.Equal("59,66,67", _modeler.Get("buttons"));
        }

        [Fact]
        public void ShutdownRebootAndRestartServiceReachThePrinter()
        {
            Call(_buttons.pushShutdown);
            Call(_buttons.pushRestart);
            Call(_buttons.pushRestartService);
            Assert.Equal("4,41,40", _modeler.Get("buttons"));
        }
    }

    /// <summary>The Tools maintenance screen's state, as MainThread reports it.</summary>
    [Collection("Modeler")]
    public class ToolsMaintenanceStatusTests : IClassFixture<MainThreadPoller>
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly MainThreadPoller _poller;

        public ToolsMaintenanceStatusTests(MainThreadPoller poller)
        {
            _poller = poller;
            _modeler.Reset();
        }

        [Fact]
        public void MaintenanceHmsFillingAndPurgingFlagsReachTheirEvents()
        {
            _modeler.Set("ci.81", "1");
            _modeler.Set("ci.83", "2");
            _modeler.Set("ci.82", "3");
            _modeler.Set("ci.80", "4");

            Pass pass = _poller.NextPass();

            Assert.Equal(1, pass["PHMaintRecieved"]);
            Assert.Equal(2, pass["HMSMaintRecieved"]);
            Assert.Equal(3, pass["PHFillingRecieved"]);
            Assert.Equal(4, pass["PHPurgingRecieved"]);
        }
    }
}
