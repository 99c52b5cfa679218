using System;
using System.IO;
using System.Linq;
using JalnoRia;
using Xunit;

namespace Program.Tests
{
    [CollectionDefinition("Modeler")]
    public class ModelerCollection { }

    /// <summary>
    /// The JalnoRia test window's jobs: each runs the BriviVia30003500Communication call its button makes,
    /// on one connection as the window keeps it.
    /// </summary>
    [Collection("Modeler")]
    public class JalnoRiaTests
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly BriviVia30003500Communication _pcom;

        public JalnoRiaTests()
        {
            _modeler.Reset();
            _pcom = _modeler.Communicator();
        }

        [Fact]
        public void GetStringsListsEveryStringParameter()
        {
            foreach (JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS ePar in
                Enum.GetValues(typeof(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS)))
            {
                string expected = _modeler.Get("str." + (int)ePar);
                Assert.Equal(expected, _pcom.GetModelerParameter(ePar).TrimEnd('\0'));
            }
        }

        [Fact]
        public void GetQueueListsThePendingJobsInOrder()
        {
            string queue = _pcom.GetModelerJobQueue(JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING);
            string[] ids = queue.Split('\n').Where(l => l.Length > 0).Select(l => l.Split(' ')[2]).ToArray();
            Assert.Equal(new[] { "1001", "1002", "1003" }, ids);
            Assert.Contains("Job1 Timetamp: ", queue);
        }

        [Fact]
        public void GetAllJobStatusGivesTheFirstPendingJobsInformation()
        {
            string status = _pcom.GetModelerJobStatusDataForAllJobs();
            Assert.StartsWith(_modeler.Get("job.1001"), status);
        }

        [Fact]
        public void PromoteDemoteAndDeleteReorderThePrintersQueue()
        {
            Assert.Equal(0, _pcom.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Promote_Job, 1003));
            Assert.Equal("1003,1001,1002", _modeler.Get("queue.pending"));
            Assert.Equal(0, _pcom.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Demote_Job, 1003));
            Assert.Equal("1001,1002,1003", _modeler.Get("queue.pending"));
            Assert.Equal(0, _pcom.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Delete_Job, 1002));
            Assert.Equal("1001,1003", _modeler.Get("queue.pending"));
        }

        [Fact]
        public void GetModelerParametersListsEveryInterfaceInt()
        {
            _modeler.Set("mi.11", "42");
            foreach (JalnoRiaEnums.MOD_INTERFACE ePar in Enum.GetValues(typeof(JalnoRiaEnums.MOD_INTERFACE)))
            {
                Assert.Equal(int.Parse(_modeler.Get("mi." + (int)ePar)), _pcom.GetModelerParameter(ePar));
            }
        }

        [Fact]
        public void JobStatusGivesTheJobAndFetchesItsPreviewInChunks()
        {
            byte[] png = new byte[10000];
            new Random(7).NextBytes(png);
            string served = Path.GetTempFileName();
            File.WriteAllBytes(served, png);
            _modeler.Set("file.C:\\Jobs\\1001\\preview.png", served);

            BriviViaJobInformation jobInfo = _pcom.GetJobInformation(1001);
            Assert.Equal("Bracket", jobInfo.JobTitle);
            Assert.Equal(3600, jobInfo.BuildEstimate);

            string saved = Path.GetTempFileName();
            Assert.True(_pcom.GetFile(jobInfo.BuildPreviewImageFilePath, saved));
            Assert.Equal(png, File.ReadAllBytes(saved));
        }

        [Fact]
        public void MovePlacesAJobBeforeAnother()
        {
            Assert.Equal(0, _pcom.JobMove(1003, 1001));
            Assert.Equal("1003,1001,1002", _modeler.Get("queue.pending"));
        }

        [Fact]
        public void GetSecureStringsAndIntsListThePrintersValues()
        {
            foreach (JalnoRiaEnums.SECURE_STRING_PARAMETER ePar in Enum.GetValues(typeof(JalnoRiaEnums.SECURE_STRING_PARAMETER)))
            {
                Assert.Equal(_modeler.Get("sstr." + (int)ePar), _pcom.GetModelerParameter(ePar).TrimEnd('\0'));
            }
            foreach (JalnoRiaEnums.SECURE_INT_PARAMETER ePar in Enum.GetValues(typeof(JalnoRiaEnums.SECURE_INT_PARAMETER)))
            {
                Assert.Equal(int.Parse(_modeler.Get("sint." + (int)ePar)), _pcom.GetModelerParameter(ePar));
            }
        }

        [Fact]
        public void OnlineSendsTheButtonAndThePrinterGoesOnline()
        {
            _pcom.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_ONLINE);
            Assert.Equal("1", _modeler.Get("buttons"));
            Assert.Equal((int)JalnoRiaEnums.MODELER_STATUS.MODELER_ONLINE, _pcom.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_MODELER_STATUS));
        }

        [Fact]
        public void DiscoveryGivesThePrintersNameVersionAndAddress()
        {
            JalnoRiaEnums.MachineBroadcastData printer = Assert.Single(_pcom.SendRecvMachineBroadcast());
            Assert.Equal(_modeler.Get("name"), printer.name);
            Assert.Equal(_modeler.Get("version"), printer.version);
            Assert.NotEmpty(printer.ip);
        }

        [Fact]
        public void ErrorRepliesAreReportedByEachKindOfRequest()
        {
            Exception noJob = Assert.Throws<Exception>(() => _pcom.GetJobInformation(4242));
            Assert.Contains("invalid jobID", noJob.Message);

            // An int reply of the wrong length (here none) throws for the interface table and gives
            // -1 for the communication table.
            Assert.Throws<Exception>(() => _pcom.GetModelerParameter((JalnoRiaEnums.MOD_INTERFACE)99));
            Assert.Equal(-1, _pcom.GetModelerParameter((JalnoRiaEnums.COMMUNICATION_INTS)99));

            // A job command answered with a payload has failed.
            _modeler.Set("jobcmd.reply", "job is printing");
            Assert.Equal(-1, _pcom.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Delete_Job, 1001));
            Assert.Equal(-1, _pcom.JobMove(1001, 1002));
        }
    }
}
