/*
 * Tests that run each BriviVia30003500Communication call against the shared modeler process. A
 * test makes one call, then compares the result with the value the modeler keeps under a flat key,
 * such as str.N, mi.N, job.N or queue.pending, or checks the key that the call changed. The last
 * three tests reach the non-public plain socket class by reflection and act as the printer
 * themselves, through a TcpListener on a loopback port.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalnoRia;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Every class in the "Modeler" collection shares one modeler process and one program socket,
    /// and xUnit never runs tests of one collection in parallel.
    /// </summary>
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

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from reset modeler state
        /// on a freshly connected socket.
        /// </summary>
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
                // The reply can end in NUL characters that the stored value lacks, so they are
                // trimmed before comparing.
                Assert.Equal(expected, _pcom.GetModelerParameter(ePar).TrimEnd('\0'));
            }
        }

        [Fact]
        public void GetQueueListsThePendingJobsInOrder()
        {
            string queue = _pcom.GetModelerJobQueue(JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING);
            // The third space-separated field of each non-empty line is taken as the job ID.
            string[] ids = queue.Split('\n').Where(l => l.Length > 0).Select(l => l.Split(' ')[2]).ToArray();
            Assert.Equal(new[] { "1001", "1002", "1003" }, ids);
            // The label is matched as the reply spells it.
            Assert.Contains("Job1 Timetamp: ", queue);
        }

        [Fact]
        public void GetAllJobStatusGivesEveryPendingJobsInformation()
        {
            string status = _pcom.GetModelerJobStatusDataForAllJobs();
            // Each job's record is followed by a NUL and a newline, in pending-queue order.
            Assert.Equal(_modeler.Get("job.1001") + "\0\n" + _modeler.Get("job.1002") + "\0\n" + _modeler.Get("job.1003") + "\0\n", status);
        }

        [Fact]
        public void PromoteDemoteAndDeleteReorderThePrintersQueue()
        {
            // A result of 0 means success. The queue starts as 1001,1002,1003: promoting 1003
            // moves it to the front, demoting it moves it back to the end, and deleting 1002
            // leaves 1001,1003.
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
            // One value is changed first, so the check does not rest only on the values the
            // modeler was reset to.
            _modeler.Set("mi.11", "42");
            foreach (JalnoRiaEnums.MOD_INTERFACE ePar in Enum.GetValues(typeof(JalnoRiaEnums.MOD_INTERFACE)))
            {
                Assert.Equal(int.Parse(_modeler.Get("mi." + (int)ePar)), _pcom.GetModelerParameter(ePar));
            }
        }

        [Fact]
        public void JobStatusGivesTheJobAndFetchesItsPreviewInChunks()
        {
            // Random(7) gives the same 10000 bytes on every run, which is more than one chunk, so
            // GetFile has to make several requests.
            byte[] png = new byte[10000];
            new Random(7).NextBytes(png);
            string served = Path.GetTempFileName();
            File.WriteAllBytes(served, png);
            // A "file." key maps a printer path to the local file that the modeler serves for it.
            // Here the local file is an absolute temp path.
            _modeler.Set("file.C:\\Jobs\\1001\\preview.png", served);

            BriviViaJobInformation jobInfo = _pcom.GetJobInformation(1001);
            // These values come from job 1001's record as the reset state holds it.
            Assert.Equal("Bracket", jobInfo.JobTitle);
            Assert.Equal(3600, jobInfo.BuildEstimate);

            string saved = Path.GetTempFileName();
            // GetFile writes to the given local path. The bytes must match exactly.
            Assert.True(_pcom.GetFile(jobInfo.BuildPreviewImageFilePath, saved));
            Assert.Equal(png, File.ReadAllBytes(saved));
        }

        [Fact]
        public void JobStatusCountsTheSecondMaterialAsPartB()
        {
            // The record is replaced, so only the two material weights can supply these values.
            // "Material 2 Weight" has to come back as TotalWeightPartB.
            _modeler.Set("job.1001", "Job Key=1001\nName=part.stl\nMaterial 1 Weight=0.25\nMaterial 2 Weight=0.5\nTotal Support Weight=0.1\n");
            BriviViaJobInformation jobInfo = _pcom.GetJobInformation(1001);
            Assert.Equal(0.25, jobInfo.TotalWeightPart);
            Assert.Equal(0.5, jobInfo.TotalWeightPartB);
        }

        [Fact]
        public void LevelsAndWeightsAreReadTheSameWhateverTheRegionalSettings()
        {
            _modeler.Set("cubby.2", "Cubby=2\nInstalled=True\nActive=True\nState=ACTIVE\nType=S500\nBatch=1700000000\nExpiration=1760000000\nLevel=75.5\nColor=White\n");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so parsing "75.5" or "0.25" with the
            // current culture would give a different number or fail.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(75.5, _pcom.GetModelerMaterialInformation(2).level);
                // Relies on the reset record of job 1001 having a part weight of 0.25.
                Assert.Equal(0.25, _pcom.GetJobInformation(1001).TotalWeightPart);
            }
            finally
            {
                // The thread's culture is restored even if an assert fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SetStringParameterStoresTheTextUnderItsKey()
        {
            _pcom.SetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_COMPUTER_NAME, "SHARK2");
            // CSP_STRING_COMPUTER_NAME has the value 26, so the text is stored under str.26.
            Assert.Equal("SHARK2", _modeler.Get("str.26"));
            Assert.Equal("SHARK2", _pcom.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_COMPUTER_NAME).TrimEnd('\0'));
        }

        [Fact]
        public void MovePlacesAJobBeforeAnother()
        {
            // JobMove(1003, 1001) places 1003 directly before 1001.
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
            // "buttons" holds the codes of the buttons received, comma-separated. BTN_ONLINE's
            // code is 1.
            Assert.Equal("1", _modeler.Get("buttons"));
            Assert.Equal((int)JalnoRiaEnums.MODELER_STATUS.MODELER_ONLINE, _pcom.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_MODELER_STATUS));
        }

        [Fact]
        public void DiscoveryGivesThePrintersNameVersionAndAddress()
        {
            // Exactly one machine must answer the broadcast. Only the IP is checked for being
            // non-empty, because it depends on the host.
            JalnoRiaEnums.MachineBroadcastData printer = Assert.Single(_pcom.SendRecvMachineBroadcast());
            Assert.Equal(_modeler.Get("name"), printer.name);
            Assert.Equal(_modeler.Get("version"), printer.version);
            Assert.NotEmpty(printer.ip);
        }

        [Fact]
        public void ErrorRepliesAreReportedByEachKindOfRequest()
        {
            // Job 4242 is not in the modeler state.
            Exception noJob = Assert.Throws<Exception>(() => _pcom.GetJobInformation(4242));
            Assert.Contains("invalid jobID", noJob.Message);

            // An int reply of the wrong length (here none) throws for the interface table and gives
            // -1 for the communication table.
            Assert.Throws<Exception>(() => _pcom.GetModelerParameter((JalnoRiaEnums.MOD_INTERFACE)99));
            // 99 lies outside both enums, so the modeler has no value to send.
            Assert.Equal(-1, _pcom.GetModelerParameter((JalnoRiaEnums.COMMUNICATION_INTS)99));

            // A job command answered with a payload has failed.
            _modeler.Set("jobcmd.reply", "job is printing");
            // With jobcmd.reply set, every job command gets that text back as a payload.
            Assert.Equal(-1, _pcom.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Delete_Job, 1001));
            Assert.Equal(-1, _pcom.JobMove(1001, 1002));

            // A file the printer does not serve is answered with an error status.
            Assert.False(_pcom.GetFile("C:\\Jobs\\1002\\preview.png", Path.GetTempFileName()));
        }

        // The plain (non-TLS) socket class, run against a listener in the test.
        static readonly Type PlainSocket = typeof(BriviVia30003500Communication).Assembly.GetType("JalnoRia.BriviVia30003500CommunicationSocket");

        /// <summary>
        /// Looks up a public static method by name and picks the overload from the runtime types of
        /// the arguments. The reflection wrapper is removed, so Assert.Throws and IsType see the
        /// original exception with its stack trace.
        /// </summary>
        static void Plain(string method, params object[] args)
        {
            try { PlainSocket.GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(null, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static T PlainField<T>(string name)
        {
            // Reads a static field of the plain socket class, public or private.
            return (T)PlainSocket.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        static int Port(TcpListener listener)
        {
            // The listeners bind to port 0, so the real port is read after Start.
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void PlainSocketKeepsTheWholeReplyOnEitherPath()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The third argument chooses the receive path. With false, the reply is already in
                // response when Receive returns.
                Plain("CreateClient", "127.0.0.1", Port(listener), false);
                using (Socket printer = listener.AcceptSocket())
                {
                    // The printer sends before Receive is called, so the data is already waiting.
                    printer.Send(Encoding.ASCII.GetBytes("READY"));
                    Plain("Receive");
                    Assert.Equal("READY", PlainField<string>("response"));
                }

                // A reply longer than one 256-byte read, on a connection that stays open.
                string reply = "STATUS " + new string('x', 300);
                Plain("CreateClient", "127.0.0.1", Port(listener), true);
                using (Socket printer = listener.AcceptSocket())
                {
                    printer.Send(Encoding.ASCII.GetBytes(reply));
                    // Waits up to 100 × 50 ms for all 307 bytes to arrive, so a single Receive has
                    // to gather a reply longer than one 256-byte read.
                    for (int i = 0; i < 100 && PlainField<Socket>("client").Available < reply.Length; i++) Thread.Sleep(50);
                    Plain("Receive");
                    // On this path the reply is complete only once receiveDone is signalled.
                    Assert.True(PlainField<ManualResetEvent>("receiveDone").WaitOne(5000));
                    Assert.Equal(reply, PlainField<string>("response"));
                }
            }
            finally
            {
                // The static client is closed even when an assert fails.
                Plain("EndClient");
                listener.Stop();
            }
        }

        [Fact]
        public void PlainSocketReportsARefusedConnectAndAResetConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A listener is started and stopped to get a port that nothing listens on, so the
            // connect is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int refusing = Port(closed);
            closed.Stop();
            try
            {
                // The connect runs on a task so that a connect which never returns fails the
                // assert after five seconds instead of hanging the test.
                Task connect = Task.Run(() => Plain("CreateClient", "127.0.0.1", refusing, true));
                Assert.True(((IAsyncResult)connect).AsyncWaitHandle.WaitOne(5000), "the connect never ends");
                // Task.Exception wraps what the task threw, so the SocketException is its inner
                // exception.
                Assert.IsType<SocketException>(connect.Exception.InnerException);

                Plain("CreateClient", "127.0.0.1", Port(listener), true);
                Socket printer = listener.AcceptSocket();
                Plain("Receive");
                // A zero-second linger makes Close send a reset instead of a normal close. The
                // test requires only that receiveDone is signalled.
                printer.LingerState = new LingerOption(true, 0);
                printer.Close();
                Assert.True(PlainField<ManualResetEvent>("receiveDone").WaitOne(5000));
            }
            finally
            {
                Plain("EndClient");
                listener.Stop();
            }
        }

        [Fact]
        public void PlainSocketWaitsForASecondAsyncConnect()
        {
            // Both listeners accept connections into their backlog, but only the second is
            // accepted in code.
            TcpListener first = new TcpListener(IPAddress.Loopback, 0), second = new TcpListener(IPAddress.Loopback, 0);
            first.Start();
            second.Start();
            try
            {
                Plain("CreateClient", "127.0.0.1", Port(first), true);
                Plain("CreateClient", "127.0.0.1", Port(second), true);
                // The four bytes must go out on the connection from the later CreateClient.
                Plain("Send", new byte[] { 5, 0, 0, 0 });
                using (Socket printer = second.AcceptSocket())
                {
                    byte[] got = new byte[4];
                    // A missing send fails after five seconds instead of blocking.
                    printer.ReceiveTimeout = 5000;
                    Assert.Equal(4, printer.Receive(got));
                    Assert.Equal(new byte[] { 5, 0, 0, 0 }, got);
                }
            }
            finally
            {
                Plain("EndClient");
                first.Stop();
                second.Stop();
            }
        }
    }
}
