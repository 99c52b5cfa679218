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

        [Fact]
        public void DiagnosticBuildsReachThePrinterWithTheirStyleAndMaterial()
        {
            // Test print in UHD, demo print in HD (the styles the printer lists).
            _modeler.Call(() => _settings.setBuildMode(JalnoRiaEnums.BUILD_STYLE.BUILD_UHD));
            _modeler.Call(_buttons.pushStartTestPrint);
            Assert.Equal("1", _modeler.Get("style"));
            _modeler.Call(() => _settings.setBuildMode(JalnoRiaEnums.BUILD_STYLE.BUILD_HD));
            _modeler.Call(_buttons.pushStartDemoPrint);
            Assert.Equal("0", _modeler.Get("style"));
            // Drop mass: upper is material 1, lower material 2.
            _modeler.Call(() => _settings.setMaterialSelect(1));
            _modeler.Call(_buttons.pushStartDropMass);
            Assert.Equal("1", _modeler.Get("ci.70"));
            _modeler.Call(() => _settings.setMaterialSelect(2));
            _modeler.Call(_buttons.pushStartDropMass2);
            Assert.Equal("2", _modeler.Get("ci.70"));
            // Part tag test on the upper location (material 1), then support tag test.
            _modeler.Call(() => _settings.setMaterialSelect(0 + 1));
            _modeler.Call(_buttons.pushStartPartTagTest);
            Assert.Equal("1", _modeler.Get("ci.70"));
            _modeler.Call(_buttons.pushStartSupportTagTest);
            // Part and support verification, nose wipe.
            _modeler.Call(_buttons.pushStartPartVerification);
            _modeler.Call(_buttons.pushStartSupportVerification);
            _modeler.Call(_buttons.pushStartNoseWipe);

            Assert.Equal("23,24,30,36,60,34,43,42,20", _modeler.Get("buttons"));
        }

        [Fact]
        public void ToolsMaintenanceButtonsReachThePrinter()
        {
            // Print-head maintenance, purge, done; HMS maintenance, done.
            _modeler.Call(_buttons.pushPHMaint);
            _modeler.Call(_buttons.pushPHPurge);
            _modeler.Call(_buttons.pushPHMaintDone);
            _modeler.Call(_buttons.pushHMSMaint);
            _modeler.Call(_buttons.pushPHMaintDone);
            Assert.Equal("45,65,62,70,62", _modeler.Get("buttons"));
        }

        [Fact]
        public void MaterialChangeStartUpperAndLowerReachThePrinter()
        {
            _modeler.Call(_buttons.pushMaterialChange);
            _modeler.Call(_buttons.pushMaterialUpperChange);
            _modeler.Call(_buttons.pushMaterialLowerChange);
            Assert.Equal("59,66,67", _modeler.Get("buttons"));
        }

        [Fact]
        public void ShutdownRebootAndRestartServiceReachThePrinter()
        {
            _modeler.Call(_buttons.pushShutdown);
            _modeler.Call(_buttons.pushRestart);
            _modeler.Call(_buttons.pushRestartService);
            Assert.Equal("4,41,40", _modeler.Get("buttons"));
        }
    }
}
