/*
 * Checks the status polling of MainThread and the Status screen's buttons against the simulated
 * printer. Each test sets modeler keys, takes one pass from the shared MainThreadPoller and reads
 * the events it raised. Modeler.Reset in the constructor gives every test the same printer state.
 * Display strings drive several derived results: the status message, the split material message,
 * and the warming, cooling and material-change progress. The button test connects a pass before
 * each push and waits for the printer to record the button before polling.
 */
using System.Linq;
using JalnoRia;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The Status and Materials screens' polling (MainThread) and the Status screen's buttons.</summary>
    [Collection("Modeler")]
    public class StatusTests : IClassFixture<MainThreadPoller>
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly MainThreadPoller _poller;

        public StatusTests(MainThreadPoller poller)
        {
            _poller = poller;
            _modeler.Reset();
        }

        [Fact]
        public void PollingReportsStatusMessagesLightAndBuildProgress()
        {
            _modeler.Set("str.15", "PRINTING");
            _modeler.Set("str.12", "Layer 40 of 100");
            _modeler.Set("str.14", "Build in progress");
            _modeler.Set("mi.5", "3");
            _modeler.Set("light", "1");
            _modeler.Set("queue.building", "1001");
            _modeler.Set("mi.11", "40");
            _modeler.Set("mi.8", "1200");
            _modeler.Set("mi.9", "2400");

            Pass pass = _poller.NextPass();

            Assert.Equal((int)JalnoRiaEnums.MODELER_STATUS.MODELER_BUILD, pass["StatusRecieved"]);
            // The message event joins str.15 and str.12 with a newline, and str.14 becomes the
            // alert.
            Assert.Equal("PRINTING\nLayer 40 of 100", pass["MessageRecieved"]);
            Assert.Equal("Build in progress", pass["AlertMsgRecieved"]);
            Assert.Equal(1, pass["lightstatusRecieved"]);
            // mi.11, mi.8 and mi.9 pass through as progress, elapsed time and remaining time.
            Assert.Equal(40, pass["BuildProgressRecieved"]);
            Assert.Equal(1200, pass["BuildTimeElapsedRecieved"]);
            Assert.Equal(2400, pass["BuildTimeRemainingRecieved"]);
        }

        [Fact]
        public void APassWithoutThePrinterReportsItDisconnected()
        {
            // With connected: false the pass finds no printer, and the status falls to the unknown
            // state.
            Pass pass = _poller.NextPass(connected: false);

            Assert.Equal((int)JalnoRiaEnums.MODELER_STATUS.MODELER_UNKNOWN_STATE, pass["StatusRecieved"]);
            Assert.Equal("Disconnected...", pass["MessageRecieved"]);
        }

        [Fact]
        public void ChamberLightIsSetAndTheNextPassReportsIt()
        {
            _modeler.Call(() => MainThread.Instance.pushLight(true));
            Assert.Equal("1", _modeler.Get("light"));
            Assert.Equal(1, _poller.NextPass()["lightstatusRecieved"]);
        }

        [Fact]
        public void MaterialsReportEachCartridgeAndSplitTheMaterialMessage()
        {
            // Cubby 11 is replaced with an invalid cartridge at level 30, so one slot differs from
            // the Reset values.
            _modeler.Set("cubby.11", "Cubby=11\nInstalled=True\nActive=False\nState=INVALID\nType=P430\nBatch=1\nExpiration=2\nLevel=30\n");
            _modeler.Set("str.13", "PART 75% Material change required soon;SUPPORT 60%;SUPP2 10%");

            Pass pass = _poller.NextPass();

            // events[i] pairs with cubbies[i]. The numbering differs: Cubby3 and Cubby4 are
            // printer cubbies 10 and 11, while Cubby5 and Cubby6 are 4 and 5.
            string[] events = { "Cubby1Recieved", "Cubby2Recieved", "Cubby5Recieved", "Cubby6Recieved", "Cubby3Recieved", "Cubby4Recieved", "Cubby7Recieved", "Cubby8Recieved" };
            int[] cubbies = { 2, 3, 4, 5, 10, 11, 12, 13 };
            for (int i = 0; i < cubbies.Length; i++)
            {
                BriviViaMaterialInformation info = (BriviViaMaterialInformation)pass[events[i]];
                // The expected object is parsed from the same cubby text, so the test checks only
                // the mapping and the four compared fields.
                BriviViaMaterialInformation expected = new BriviViaMaterialInformation(_modeler.Get("cubby." + cubbies[i]));
                Assert.Equal(expected.present, info.present);
                Assert.Equal(expected.state, info.state);
                Assert.Equal(expected.type, info.type);
                Assert.Equal(expected.level, info.level);
            }
            Assert.Equal(BriviViaMaterialInformation.CubbyState.INVALID, ((BriviViaMaterialInformation)pass["Cubby4Recieved"]).state);
            Assert.Equal(30, ((BriviViaMaterialInformation)pass["Cubby4Recieved"]).level);

            // The text splits on ';'. The first segment is the part message, and the rest are
            // rejoined with "; " as the support message. The alert is the part text after its name
            // and percentage.
            Assert.Equal("PART 75% Material change required soon", pass["PartMessageRecieved"]);
            Assert.Equal("SUPPORT 60%; SUPP2 10%", pass["SupportMessageRecieved"]);
            Assert.Equal("Material change required soon", pass["AlertMaterialMsgRecieved"]);
        }

        [Fact]
        public void StatusButtonsReachThePrinterAndItsStatusFollows()
        {
            ButtonHandler buttons = new ButtonHandler();
            // Start when offline, Pause, Start again while paused (Resume), Stop while building
            // (Abort), Stop when online (Offline), Warm Up, Yes, No: as the Status screen sends them.
            Push(buttons.pushOnline, "1", JalnoRiaEnums.MODELER_STATUS.MODELER_ONLINE);
            Push(buttons.pushPause, "1,5", JalnoRiaEnums.MODELER_STATUS.MODELER_PAUSED);
            Push(buttons.pushResume, "1,5,6", JalnoRiaEnums.MODELER_STATUS.MODELER_BUILD);
            Push(buttons.pushAbort, "1,5,6,7", JalnoRiaEnums.MODELER_STATUS.MODELER_ABORTED);
            Push(buttons.pushOnline, "1,5,6,7,1", JalnoRiaEnums.MODELER_STATUS.MODELER_ONLINE);
            Push(buttons.pushOffline, "1,5,6,7,1,29", JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE);
            // Warm Up, Yes and No each add their code to the history but leave the printer
            // offline.
            Push(buttons.pushWarmup, "1,5,6,7,1,29,58", JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE);
            Push(buttons.pushYes, "1,5,6,7,1,29,58,11", JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE);
            Push(buttons.pushNo, "1,5,6,7,1,29,58,11,13", JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE);
        }

        /// <summary>
        /// ConnectNextPass is made before the button is pushed directly. WaitFor blocks until the
        /// printer's comma-joined button history equals the expected string, and only then is the
        /// next status read.
        /// </summary>
        void Push(System.Action button, string buttons, JalnoRiaEnums.MODELER_STATUS status)
        {
            _modeler.ConnectNextPass();
            button();
            _modeler.WaitFor("buttons", buttons);
            Assert.Equal((int)status, _poller.NextPass()["StatusRecieved"]);
        }

        [Fact]
        public void MaintenanceHmsFillingAndPurgingFlagsReachTheirEvents()
        {
            _modeler.Set("ci.81", "1");
            _modeler.Set("ci.83", "2");
            _modeler.Set("ci.82", "3");
            _modeler.Set("ci.80", "4");

            Pass pass = _poller.NextPass();

            // The four ci values are distinct, so each event is shown to read its own key: 81, 83,
            // 82 and 80 in this order.
            Assert.Equal(1, pass["PHMaintRecieved"]);
            Assert.Equal(2, pass["HMSMaintRecieved"]);
            Assert.Equal(3, pass["PHFillingRecieved"]);
            Assert.Equal(4, pass["PHPurgingRecieved"]);
        }

        [Fact]
        public void WarmingAndCoolingProgressComeFromTheDisplayMessage()
        {
            _modeler.Set("queue.pending", "");
            _modeler.Set("str.15", "Warming 06:41 3 400");
            Pass warming = _poller.NextPass();
            Assert.Equal(40, warming["BuildProgressRecieved"]);
            Assert.Equal("Warming Complete", warming["ProgressMsgRecieved"]);

            _modeler.Set("str.15", "COOLING = 27.0 Temperature = 114");
            Assert.Equal(88, _poller.NextPass()["BuildProgressRecieved"]);

            // A countdown that is not a number loses the whole pass.
            _modeler.Set("str.15", "Warming 06:41 x 400");
            // The failed parse shows as the Disconnected... message, the same as a pass with no
            // printer.
            Assert.Equal("Disconnected...", _poller.NextPass()["MessageRecieved"]);
        }

        [Fact]
        public void MaterialChangeStagesFollowTheDisplayLines()
        {
            _modeler.Set("queue.pending", "");
            _modeler.Set("str.15", "MATERIAL CHANGEOVER");
            _modeler.Set("str.12", "Cycle 3 of 12");
            Pass cycling = _poller.NextPass();
            // Cycle 3 of 12 gives 3 / 12 = 25 percent for both stage 3 and the build progress,
            // with stages 1 and 2 already at 100.
            Assert.Equal(1, cycling["ChangeCompleteRecieved"]);
            Assert.Equal(100, cycling["Stage1Recieved"]);
            Assert.Equal(100, cycling["Stage2Recieved"]);
            Assert.Equal(25, cycling["Stage3Recieved"]);
            Assert.Equal(25, cycling["BuildProgressRecieved"]);

            _modeler.Set("str.12", "Installing");
            Pass installing = _poller.NextPass();
            Assert.Equal(100, installing["Stage4Recieved"]);
            // The change is reported started once only.
            Assert.False(installing.Raised("ChangeCompleteRecieved"));

            _modeler.Set("str.15", "WAIT TEMP");
            Assert.Equal(20, _poller.NextPass()["Stage2Recieved"]);

            _modeler.Set("str.14", "ONLINE");
            // An ONLINE alert line ends the change, which is reported as ChangeComplete 0.
            Assert.Equal(0, _poller.NextPass()["ChangeCompleteRecieved"]);
        }

        [Fact]
        public void TheStatusPollingRunsAgainWhenStartedAfterStop()
        {
            MainThread.Instance.Stop();
            // Stop is not waited on, so isRunning is polled for up to 200 × 50 ms, which is ten
            // seconds.
            for (int i = 0; i < 200 && MainThread.Instance.isRunning; i++) System.Threading.Thread.Sleep(50);
            Assert.False(MainThread.Instance.isRunning);

            MainThread.Instance.Start();

            // Any status other than the unknown state shows that the restarted thread reached the
            // printer.
            Assert.NotEqual((int)JalnoRiaEnums.MODELER_STATUS.MODELER_UNKNOWN_STATE, _poller.NextPass()["StatusRecieved"]);
        }
    }
}
