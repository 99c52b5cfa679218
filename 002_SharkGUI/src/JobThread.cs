/*
 * Runs a single background worker that polls the modeler and publishes its job queues to
 * listeners, and carries out the job commands the user issues. Each poll cycle opens a fresh
 * connection, reads every queue type except BUILD_LOG and ALL, and builds a JobRecord for each
 * job. It raises the build name, estimate, mode and submitter events for the active job, or idle
 * values when none is active, and then passes the full list to jobRecieved. The preview download
 * and the move, delete, promote, demote and copy commands each open their own connection inside
 * the same Lock/UnLock pair that brackets a poll cycle. The _updateRun flag gates polling: Pause
 * and Resume toggle it, and a connection failure clears it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using JalnoRia;

    namespace SharkGUI
    {

        //Communication w/ modeler thread

        class JobThread : WorkerThread
        {
            /// <summary>
            /// Receives the complete list of records gathered in one poll cycle, and only if
            /// polling was not paused before the cycle ended.
            /// </summary>
            public event JobQueueRecievedDelegate jobRecieved;
            public event IntegerRecievedDelegate ActiveJobIDRecieved;
            public event MessageRecievedDelegate BuildNameRecieved;
            public event IntegerRecievedDelegate BuildTimeEstimateRecieved;
            public event MessageRecievedDelegate BuildModeRecieved;
            public event MessageRecievedDelegate BuildSubmitterRecieved;
            /// <summary>
            /// Delay passed to Wait at the end of every worker loop iteration, including iterations
            /// that skip polling while paused.
            /// </summary>
            private const int _threadTimeout = 7500;

            /// <summary>
            /// Created on first access to Instance; every later read returns the same object.
            /// </summary>
            private static JobThread _instance;
            /// <summary>
            /// The worker sets this to the record of the active job. When no job is active it is
            /// left holding whatever it last held.
            /// </summary>
            private JobRecord _currentJob;
            private Preferences preferences;

            /// <summary>
            /// Starts true, so the first worker cycle polls without a call to Resume.
            /// </summary>
            private bool _updateRun = true;

            private JobThread()
            {
                this.preferences = Preferences.Instance;
            }

            public static JobThread Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new JobThread();
                    }
                    return _instance;
                }
            }

            public JobRecord CurrentJob
            {
                get
                {
                    return _currentJob;
                }
                set
                {
                    _currentJob = value;
                }
            }

            /// <summary>
            /// Copies the named file from the modeler into the application base directory, keeping
            /// only the part after the last backslash. For example, "C:\\jobs\\a.png" is saved as
            /// BaseDirectory + "a.png". With no backslash, LastIndexOf gives -1, so the whole name
            /// is kept.
            /// </summary>
            public string JobPreview(string name)
            {
                string destinationFilePath = AppDomain.CurrentDomain.BaseDirectory + name.Substring(name.LastIndexOf('\\') + 1);

                // Lock and UnLock bracket the transfer, just as they bracket each poll cycle and
                // each job command below.
                Lock();
                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);

                try
                {
                    communicator.Connect();
       
                    
                    communicator.GetFile(name, destinationFilePath);

                }
                catch (Exception ex)
                {
                    // Any failure returns an empty string in place of a path, so callers can tell
                    // that no file was fetched.
                    destinationFilePath = "";
                    Debug.WriteLine("Modeler Connection failed(JobPreview): '" + ex.Message + "'");
                }
                finally
                {
                    communicator.Close();
                }
                UnLock();

                return destinationFilePath;
            }

            public void Start()
            {
                // Start only launches the worker once; a second call while running does
                // nothing.
                if (!isRunning)
                {
                    try
                    {
                        // Run comes from the base class; Worker loops forever, so it is only
                        // entered once per Start.
                        Run(() => Worker());
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("Thread exception: '" + e.Message + "'");
                    }

                    // Re-enables polling when the worker is restarted, for example after a
                    // connection failure cleared the flag.
                    _updateRun = true;
                }
            }

            /// <summary>
            /// Only stops new cycles. A cycle already under way finishes, but its list is not
            /// published because jobRecieved is checked against the flag.
            /// </summary>
            public void Pause()
            {
                _updateRun = false;
            }

            public void Resume()
            {
                // Also the way to resume polling after a connection failure while the worker is
                // still running.
                _updateRun = true;
            }

            /// <summary>
            /// A failure in Connect or JobMove propagates to the caller after the connection is
            /// closed and the lock released; the same holds for the job commands below.
            /// </summary>
            public void moveJob(int id, int preid)
            {

                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                // id and preid go to JobMove unchanged; their meaning is defined by the modeler's
                // command.
                Lock();
                try
                {
                    communicator.Connect();
                    communicator.JobMove(id, preid);
                }
                finally
                {
                    communicator.Close();
                    UnLock();
                }
            }

            public void deleteJob(int id)
            {

                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                Lock();
                try
                {
                    communicator.Connect();
                    // The byte passed to JobFirstLastDelete selects the operation: Delete_Job here,
                    // Promote_Job, Demote_Job and Copy_Job below.
                    communicator.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Delete_Job, id);
                }
                finally
                {
                    communicator.Close();
                    UnLock();
                }
            }

            public void promoteJob(int id)
            {

                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                Lock();
                try
                {
                    communicator.Connect();
                    communicator.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Promote_Job, id);
                }
                finally
                {
                    communicator.Close();
                    UnLock();
                }
            }

            public void demoteJob(int id)
            {

                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                Lock();
                try
                {
                    communicator.Connect();
                    communicator.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Demote_Job, id);
                }
                finally
                {
                    communicator.Close();
                    UnLock();
                }
            }

            public void copyJob(int id)
            {

                BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                Lock();
                try
                {
                    communicator.Connect();
                    communicator.JobFirstLastDelete((byte)JalnoRiaEnums.TCP_CMD.Copy_Job, id);
                }
                finally
                {
                    communicator.Close();
                    UnLock();
                }
            }
            /// <summary>
            /// Strips trailing CR, LF and NUL characters only, so "ABC\r\n\0" becomes "ABC" and
            /// interior characters are untouched.
            /// </summary>
            string Trim(string raw)
            {
                return raw.TrimEnd(new char[] { '\r', '\n', '\0' });
            }

        /// <summary>
        /// The endless poll loop started by Start; each iteration polls once if enabled and then
        /// waits.
        /// </summary>
        private void Worker()
            {
                // Runs once before the first poll, not on every cycle.
                Common.cleanImageFiles();
    
                // Initial delay before the first poll; later iterations wait _threadTimeout.
                Wait(6000);

                while (true)
                {
                    // A new communicator is built on every iteration, even one that skips polling
                    // because the flag is off.
                    BriviVia30003500Communication communicator = new BriviVia30003500Communication(this.preferences.PrinterConnection);

                    if (_updateRun)
                    {
                        Lock();

                        try
                        {
                            communicator.Connect();
                            List<JobRecord> list = new List<JobRecord>();

                            /*Get active job id and build name*/
                            bool jobActive = false;
                            // The active job is looked up in the SUPPORT_GEN queue first and falls
                            // back to BUILDING if that queue is empty. Only the first id of the
                            // resulting list is treated as active.
                            List<int> activeJobIds = communicator.GetModelerJobIDs(JalnoRiaEnums.PRINT_QUEUE_TYPES.SUPPORT_GEN);
                            if (activeJobIds.Count == 0)
                                activeJobIds = communicator.GetModelerJobIDs(JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILDING);
                            /*Get job id's, populate records*/
                            foreach (JalnoRiaEnums.PRINT_QUEUE_TYPES jobType in Enum.GetValues(typeof(JalnoRiaEnums.PRINT_QUEUE_TYPES)))
                            {
                                //don't get all jobs, there are to many
                                if (jobType != JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILD_LOG && jobType != JalnoRiaEnums.PRINT_QUEUE_TYPES.ALL)
                                {
                                    // A job id returned by more than one queue type is added to
                                    // the list once per queue.
                                    List<int> jobIds = communicator.GetModelerJobIDs(jobType);
	                                if (jobIds.Count > 0)
	                                {
	                                    /*Get Job Informations*/
	                                    foreach (int jobId in jobIds)
	                                    {
                                            // Reset for each job so that only the record whose id
                                            // matches the active id becomes CurrentJob.
                                            jobActive = false;
                                            try
                                            {
                                                BriviViaJobInformation jobInfo = communicator.GetJobInformation(jobId);

                                                if (activeJobIds.Count > 0)
                                                {
                                                    // Calling First is safe here because the enclosing
                                                    // check guarantees at least one id.
                                                    if (jobId == activeJobIds.First())
                                                    {
                                                        if (BuildNameRecieved != null)
                                                        {
                                                            String buildName = jobInfo.JobName;
                                                            // A non-null JobTitle takes precedence over JobName
                                                            // for the displayed build name.
                                                            if (jobInfo.JobTitle != null)
                                                                buildName = jobInfo.JobTitle;
                                                            BuildNameRecieved.Invoke(this, new StringEventArgs(buildName));
                                                        }

                                                        if (BuildTimeEstimateRecieved != null)
                                                            BuildTimeEstimateRecieved.Invoke(this, new IntEventArgs(jobInfo.BuildEstimate));

                                                        if (BuildModeRecieved != null)
                                                            BuildModeRecieved.Invoke(this, new StringEventArgs(jobInfo.JobBuildMode));

                                                        if (BuildSubmitterRecieved != null)
                                                            BuildSubmitterRecieved.Invoke(this, new StringEventArgs(jobInfo.JobSubmitter));
                                                        jobActive = true;
                                                    } 
                                                }
                                                else
                                                {
                                                    // With no active job, these idle values are raised
                                                    // once for every job in every queue. If all queues
                                                    // are empty, no build events are raised at all.
                                                    if (BuildNameRecieved != null)
                                                        BuildNameRecieved.Invoke(this, new StringEventArgs("Waiting For Job..."));

                                                    if (BuildTimeEstimateRecieved != null)
                                                        BuildTimeEstimateRecieved.Invoke(this, new IntEventArgs(0));

                                                    if (BuildModeRecieved != null)
                                                    {
                                                        // When idle, the build mode shown is the modeler's
                                                        // default style parameter, trimmed of trailing
                                                        // line-end and NUL characters.
                                                        String raw = Trim(communicator.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_DEFAULT_STYLE));
                                                        BuildModeRecieved.Invoke(this, new StringEventArgs(raw));
                                                    }

                                                    if (BuildSubmitterRecieved != null)
                                                        BuildSubmitterRecieved.Invoke(this, new StringEventArgs(" "));
                                                }
                                                // Same title-over-name rule as the build name event.
                                                string displayName = jobInfo.JobName;
		                                        if (jobInfo.JobTitle != null)
                                                    displayName = jobInfo.JobTitle;
		                                        double partWeightModel = jobInfo.TotalWeightPart;
		                                        double partWeightSupport = jobInfo.TotalWeightPartB;
                                                double supportWeight = jobInfo.TotalWeightSupport;
                                                int buildEstimate = jobInfo.BuildEstimate;
                                                string buildMode = jobInfo.JobBuildMode;
                                                string annotation = jobInfo.JobSubmitter;
                                                string buildPreview = jobInfo.BuildPreviewImageFilePath;
                                                BriviViaJobInformation.Extents extents = jobInfo.extents;
                                                
                                                list.Add(new JobRecord(displayName, buildMode, jobId, partWeightModel, partWeightSupport, supportWeight, buildEstimate, jobType, extents, buildPreview));
                                                // Points CurrentJob at the record just added, which
                                                // is the last element of the list.
                                                if (jobActive)
                                                    CurrentJob = list.Last();
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure for one job drops only that job's
                                                // record; the rest of the queue is still read.
                                                Debug.WriteLine("Get Job Informtion Failed: '" + ex.Message + "'");
                                            }
                                        }
                                    }
                                }
                            }
                            // An empty list is still published when no jobs were found, provided
                            // polling was not paused during the cycle.
                            if (jobRecieved != null && _updateRun)
                                jobRecieved.Invoke(this, list);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("Modeler Connection failed(JT): '" + ex.Message + "'");
                            // Clearing the flag makes later iterations skip polling until Resume
                            // is called, or until Start is called while the worker is not running.
                            _updateRun = false;
                        }
                        finally
                        {
                            // The connection is closed at the end of every cycle, so the next
                            // cycle reconnects from scratch.
                            communicator.Close();
                        }

                        UnLock();
                    }
                    // Reached on every iteration, whether the cycle polled, failed or was skipped.
                    Wait(_threadTimeout);
                }
            }
        }
    }
