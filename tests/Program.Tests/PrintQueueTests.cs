/*
 * Drives the print queue against the simulated printer. A JobThreadPoller runs single passes of
 * the job thread and the tests read the events each pass raised. JobQueue edits run through
 * Modeler.Call and are then checked against the pending list they left on the printer. After a
 * poll, pauseUpdates(true) keeps later passes from replacing the list being edited. The failure
 * test runs edits with no connection, on a thread it keeps alive, so it can check whether
 * THREAD_MUTEX is still held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JalnoRia;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Print tab: job queue polling (JobThread), the queue edits the queue editor, print screen and
    /// Job Info make through JobQueue, and the job preview.
    /// </summary>
    [Collection("Modeler")]
    public class PrintQueueTests : IClassFixture<JobThreadPoller>
    {
        /// <summary>
        /// xUnit builds this class anew for every test, while the fixture poller is one per class.
        /// Modeler.Reset in the constructor therefore gives each test the same starting printer.
        /// </summary>
        readonly Modeler _modeler = Modeler.Shared;
        readonly JobThreadPoller _poller;
        readonly JobQueue _queue = JobQueue.Instance;

        public PrintQueueTests(JobThreadPoller poller)
        {
            _poller = poller;
            _modeler.Reset();
        }

        /// <summary>A pass of the job thread, resumed as the print screens resume it.</summary>
        Pass Poll()
        {
            // Resuming inside whileHeld undoes an earlier pauseUpdates(true), so the pass can
            // replace the queue list again.
            return _poller.NextPass(whileHeld: () => _queue.pauseUpdates(false));
        }

        [Fact]
        public void PollingListsTheQueueAndTheCurrentJob()
        {
            _modeler.Set("queue.pending", "1001,1003");
            _modeler.Set("queue.building", "1002");

            Pass pass = Poll();

            // Single requires jobRecieved to be raised exactly once. Pending jobs come first in
            // printer order, then the building job: 1001, 1003, then 1002.
            List<JobRecord> jobs = pass.All<List<JobRecord>>("jobRecieved").Single();
            Assert.Equal(new[] { "Bracket", "clip.stl", "Housing" }, jobs.Select(j => j.JobName));
            Assert.Equal(new double[] { 3600, 1800, 7200 }, jobs.Select(j => j.BTE));
            Assert.Equal(new[] { JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING, JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING, JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILDING },
                jobs.Select(j => j.JobStatus).ToArray());
            Assert.Equal(jobs.Select(j => j.JobID), _queue.Select(j => j.JobID));

            // The current-job events describe job 1002, the building one.
            Assert.Equal("Housing", pass["BuildNameRecieved"]);
            Assert.Equal(7200, pass["BuildTimeEstimateRecieved"]);
            Assert.Equal("UHD", pass["BuildModeRecieved"]);
            Assert.Equal("alice", pass["BuildSubmitterRecieved"]);
            Assert.Equal(1002, JobThread.Instance.CurrentJob.JobID);
        }

        [Fact]
        public void TheCurrentJobIsTheOneInSupportGenerationElseTheBuildingOneElseNone()
        {
            _modeler.Set("queue.pending", "1001");
            _modeler.Set("queue.supportgen", "1003");
            _modeler.Set("queue.building", "1002");
            // Job 1003, named clip.stl in the first test's listing, wins over the building job
            // 1002.
            Assert.Equal("clip.stl", Poll()["BuildNameRecieved"]);

            _modeler.Set("queue.supportgen", "");
            _modeler.Set("queue.building", "");
            // With neither queue holding a job, the pass reports a placeholder name and the mode
            // text from str.45.
            Pass idle = Poll();
            Assert.Equal("Waiting For Job...", idle["BuildNameRecieved"]);
            Assert.Equal(_modeler.Get("str.45"), idle["BuildModeRecieved"]);
        }

        [Fact]
        public void DeleteAndCopyLeaveThePrintersQueueAsTheScreenShowsIt()
        {
            Poll();
            _queue.pauseUpdates(true);

            _modeler.Call(() => _queue.DeleteJob(_queue.Single(j => j.JobID == 1002)));
            Assert.Equal("1001,1003", _modeler.Get("queue.pending"));

            _modeler.Call(() => _queue.CopyJob(_queue.Single(j => j.JobID == 1001)));
            // The copy gets the next free ID, 1004, at the end of the pending list, with a job
            // record titled like its source.
            Assert.Equal("1001,1003,1004", _modeler.Get("queue.pending"));
            Assert.Equal(new[] { "Bracket", "clip.stl", "Bracket" }, _queue.Select(j => j.JobName));
            Assert.Contains("Title=Bracket", _modeler.Get("job.1004"));
        }

        [Fact]
        public void MovesLeaveThePrintersQueueInTheOrderTheScreenShows()
        {
            _modeler.Set("queue.pending", "1000,1001,1002,1003");
            Poll();
            _queue.pauseUpdates(true);

            System.Action[] moves =
            {
                () => _queue.MoveJobDown(0),
                () => _queue.MoveJobUp(2),
                () => _queue.MoveJob(0, 2),
                () => _queue.MoveJob(3, 1),
                () => _queue.MoveJob(1, 3),
                () => _queue.MoveJobToTop(2),
            };
            // After every move the printer's pending list must equal the local order, so a move
            // that shifts the two lists differently fails at that step.
            foreach (System.Action move in moves)
            {
                _modeler.Call(move);
                Assert.Equal(string.Join(",", _queue.Select(j => j.JobID)), _modeler.Get("queue.pending"));
            }
        }

        [Fact]
        public void TheFirstJobMovedToTheBottomEndsLastOnThePrinter()
        {
            _modeler.Set("queue.pending", "1000,1001,1002");
            Poll();
            _queue.pauseUpdates(true);

            _modeler.Call(() => _queue.MoveJobToBottom(0));

            // Moving index 0 of three to the bottom turns 1000,1001,1002 into 1001,1002,1000, both
            // locally and on the printer.
            Assert.Equal(new[] { 1001, 1002, 1000 }, _queue.Select(j => j.JobID));
            Assert.Equal("1001,1002,1000", _modeler.Get("queue.pending"));
        }

        [Fact]
        public void AQueueEditThatFailsLeavesThePrinterToTheNextPass()
        {
            _modeler.Set("queue.pending", "1000,1001,1002");
            Poll();
            _queue.pauseUpdates(true);

            // The printer is gone (nothing connected): each edit fails on the screen's thread,
            // which lives on, and the printer must still be free for the next pass.
            System.Action[] edits =
            {
                () => _queue.MoveJobUp(1),
                () => _queue.DeleteJob(_queue[0]),
                () => _queue.MoveJobToTop(1),
                () => _queue.MoveJobToBottom(1),
                () => _queue.CopyJob(_queue[0]),
            };
            foreach (System.Action edit in edits)
            {
                // failed and done carry results back from the screen thread. end keeps that thread
                // alive until the mutex check is over, because a mutex still held by a thread that
                // has exited would be abandoned rather than stay held.
                Exception failed = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                ManualResetEventSlim end = new ManualResetEventSlim();
                Thread screen = new Thread(() =>
                {
                    // The edit runs outside Modeler.Call, so no printer is connected and it is
                    // expected to throw.
                    try { edit(); } catch (Exception e) { failed = e; }
                    done.Set();
                    end.Wait();
                });
                screen.Start();
                try
                {
                    Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the edit did not return");
                    Assert.NotNull(failed);
                    // Taking the named system mutex within ten seconds shows the failed edit let
                    // it go. It is released at once so the next pass can take it.
                    using (Mutex mutex = Mutex.OpenExisting("THREAD_MUTEX"))
                    {
                        bool free = mutex.WaitOne(TimeSpan.FromSeconds(10));
                        if (free) mutex.ReleaseMutex();
                        Assert.True(free, "the failed edit still holds THREAD_MUTEX");
                    }
                }
                finally
                {
                    // Releasing and joining the screen thread before the next edit keeps the
                    // threads from overlapping.
                    end.Set();
                    screen.Join();
                }
            }

            // The final pass still lists the original order, so none of the failed edits reached
            // the printer.
            Assert.Equal(new[] { 1000, 1001, 1002 }, Poll().All<List<JobRecord>>("jobRecieved").Single().Select(j => j.JobID));
        }

        [Fact]
        public void JobPreviewFetchesThePrintersImageIntact()
        {
            // The seeded generator gives the same 9000 bytes on every run. The file. key maps the
            // printer-side path to the temp file the simulated printer serves.
            byte[] png = new byte[9000];
            new System.Random(3).NextBytes(png);
            string served = Path.GetTempFileName();
            File.WriteAllBytes(served, png);
            _modeler.Set("file.C:\\Jobs\\1002\\preview.png", served);

            string saved = null;
            _modeler.Call(() => saved = JobThread.Instance.JobPreview("C:\\Jobs\\1002\\preview.png"));

            Assert.EndsWith("preview.png", saved);
            Assert.Equal(png, File.ReadAllBytes(saved));
        }
    }
}
