/*
 * Keeps the GUI's copy of the printer job queue and forwards queue edits to the printer. JobRecord
 * holds one job's name, mode, id, material use, extents, status and preview. JobQueue is a lazily
 * created singleton list, and initQueue(false) subscribes it to JobThread, whose messages replace
 * the whole list. The move, delete and copy methods change the list locally and send the matching
 * request through JobThread; most also raise UpdateQueue so listeners redraw. Methods that use
 * _jobThread need initQueue(false) to have run first, while initQueue(true) fills placeholder jobs
 * for testing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SharkGUI
{
    public class JobRecord
    {
        private String m_JobName = "";
        private int m_JobID;
        private String _BuildMode = "";
        private String _JobPreview = "";
        private double m_PartMaterialUse;
        private double m_PartBMaterialUse;
        private double m_SupportMaterialUse;
        private double m_BTE;
        private JalnoRia.BriviViaJobInformation.Extents _Extents;
        private JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES m_JobStatus;

        /// <summary>
        /// Name-only records leave every other field at its default. initQueue's test mode builds
        /// jobs this way.
        /// </summary>
        public JobRecord(String JobName)
        {
            this.m_JobName = JobName;
        }

        public JobRecord(String JobName, String mode, int id, double PartMaterialUse, double PartBMaterialUse, double SupportMaterialUse, double BTE, JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES JobStatus, JalnoRia.BriviViaJobInformation.Extents extents, String preview)
        {
            this.m_JobName = JobName;
            this._BuildMode = mode;
            this.m_JobID = id;
            this.m_PartMaterialUse = PartMaterialUse;
            this.m_PartBMaterialUse = PartBMaterialUse;
            this.m_SupportMaterialUse = SupportMaterialUse;
            this.m_BTE = BTE;
            this.m_JobStatus = JobStatus;
            this._Extents = extents;
            this._JobPreview = preview;
        }

        public String JobName
        {
            get { return m_JobName; }
            set { m_JobName = value; }
        }

        public String JobPreview
        {
            get { return _JobPreview; }
            set { _JobPreview = value; }
        }

        public String BuildMode
        {
            get { return _BuildMode; }
            set { _BuildMode = value; }
        }

        public int JobID
        {
            get { return m_JobID; }
            set { m_JobID = value; }
        }

        public double PartMaterialUse
        {
            get { return m_PartMaterialUse; }
            set { m_PartMaterialUse = value; }
        }

        public double PartBMaterialUse
        {
            get { return m_PartBMaterialUse; }
            set { m_PartBMaterialUse = value; }
        }

        public double SupportMaterialUse
        {
            get { return m_SupportMaterialUse; }
            set { m_SupportMaterialUse = value; }
        }

        public double BTE
        {
            get { return m_BTE; }
            set { m_BTE = value; }
        }

        /// <summary>
        /// The three extents are read-only views of the Extents value passed to the full
        /// constructor. CopyJob rebuilds an Extents from them.
        /// </summary>
        public double XExtent
        {
            get { return _Extents.X;  }
        }

        public double YExtent
        {
            get { return _Extents.Y; }
        }

        public double ZExtent
        {
            get { return _Extents.Z; }
        }

        /// <summary>
        /// JobStatus also marks which print queue a job belongs to. MoveJob compares it to keep a
        /// move inside one queue.
        /// </summary>
        public JalnoRia.JalnoRiaEnums.PRINT_QUEUE_TYPES JobStatus
        {
            get { return m_JobStatus; }
            set { m_JobStatus = value; }
        }
    }

    public class JobQueue : List<JobRecord>
    {

        public event UpdateQueueEventHandler UpdateQueue;

        /// <summary>
        /// Created on the first read of Instance and shared by every caller after that.
        /// </summary>
        private static JobQueue instance;

        private JobThread _jobThread;

        private ButtonHandler _buttonPush = new ButtonHandler();

        private JobQueue()
        {

        }

        public static JobQueue Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new JobQueue();
                }
                return instance;
            }
        }

        public void initQueue(bool isTest)
        {
            if (isTest)
            {
                int testJobCount = 3;
                // Only a list that does not hold exactly three jobs gets three more. Repeat test
                // calls on a filled list add nothing, but a list with some other count gains three
                // on top of what it already has.
                if (JobQueue.instance.Count != testJobCount)
                {
                    for (int i = 0; i < testJobCount; i++)
                    {
                        this.Add(new JobRecord(String.Format("Job #{0}", i)));
                    }
                }
                // UpdateQueue is invoked directly, so a listener must be attached before this
                // call.
                UpdateQueue(this);
            }
            else
            {
                // The guard subscribes to JobThread only once, however often initQueue(false) is
                // called.
                if (_jobThread == null)
                {
                    _jobThread = JobThread.Instance;
                    _jobThread.jobRecieved += new JobQueueRecievedDelegate(this._jobThread_MessageRecieved);
                }
            }
        }

        public void pauseUpdates(bool pause)
        {
            if (pause)
            {
                // _jobThread is set only by initQueue(false), so pausing or resuming needs that
                // call first.
                this._jobThread.Pause();
            }
            else
            {
                this._jobThread.Resume();
            }
        }

        public void forceUpdate()
        {
            UpdateQueue(this);
        }

        private void _jobThread_MessageRecieved(object sender, List<JobRecord> job)
        {
            try
            {
                // Each message carries the full queue, so the list is cleared and refilled rather
                // than merged. If this throws, the exception is logged and listeners are still
                // told to redraw with whatever the list then holds.
                this.Clear();
                this.InsertRange(0, job);
            }
            catch (Exception e)
            {
                Debug.WriteLine("_jobThread_MessageRecieved: '" + e.Message + "'");
            }
            UpdateQueue(this);
        }
        public void MoveJobUp(int idx)
        {
            // Swaps the job with the one above it and asks the printer to put it before that job.
            // At index 0 nothing moves, but UpdateQueue is still raised.
            if (idx > 0)
            {
                JobRecord temp = this[idx];
                int original = temp.JobID;

                this[idx] = this[idx - 1];
                int destination = this[idx].JobID;
                this[idx - 1] = temp;

                _jobThread.moveJob(original, destination);
            }
            UpdateQueue(this);
        }

        public void MoveJobDown(int idx)
        {
            // The last job cannot move down. UpdateQueue is raised either way.
            if (idx < this.Count - 1)
            {
                JobRecord temp = this[idx];
                int original = temp.JobID;

                this[idx] = this[idx + 1];
                int destination = this[idx].JobID;
                this[idx + 1] = temp;

                // The printer places a job before another, so the job from below is placed
                // before this one.
                _jobThread.moveJob(destination, original);
            }
            UpdateQueue(this);
        }

        public void MoveJobToTop(int idx)
        {
            if (idx > 0)
            {
                // RemoveAt followed by Insert at 0 shifts every job that was above idx down by
                // one. promoteJob tells the printer the same.
                JobRecord temp = this[idx];
                this.RemoveAt(idx);
                this.Insert(0, temp);

                _jobThread.promoteJob(temp.JobID);
            }
            UpdateQueue(this);
        }

        public void MoveJobToBottom(int idx)
        {
            if (idx < this.Count - 1)
            {
                // The job is appended after its removal, matching demoteJob on the printer side.
                JobRecord temp = this[idx];
                this.RemoveAt(idx);
                this.Add(temp);

                _jobThread.demoteJob(temp.JobID);
            }
            UpdateQueue(this);
        }

        /// <summary>
        /// Moves the job at orig to position dest. For example, [A,B,C,D,E] with orig 1 and dest 3 becomes [A,B,C,D,B,E] after the
        /// insert and [A,C,D,B,E] after the remove. With orig 3 and dest 1 it becomes [A,D,B,C,D,E]
        /// and then [A,D,B,C,E].
        /// </summary>
        public void MoveJob(int orig, int dest)
        {
            JobRecord work = this[orig];
            int original = work.JobID;
            if (orig < dest)
            {
                // Inserting at dest + 1 before removing the earlier orig entry leaves the job at
                // dest, because the removal shifts later items up by one.
                this.Insert(dest + 1, work);
                this.RemoveAt(orig);
            }
            else
            {
                // testIdx is where the original entry sits after the insert at dest. It is one
                // past orig because dest lies earlier in the list.
                int testIdx = orig + 1;
                if (this.Count + 1 > testIdx)
                {
                    this.Insert(dest, work);
                    this.RemoveAt(testIdx);
                }
            }
            // The printer places a job before another: the job that now follows it in its queue,
            // or the bottom of that queue when none does.
            int next = this.IndexOf(work) + 1;
            // Continuing the first summary case, B ends at index 3 in [A,C,D,B,E]. If E has B's
            // JobStatus, the request is moveJob(B, E). Otherwise B is demoted to the end of its
            // queue, as it also is when B is last in the list.
            if (next < this.Count && this[next].JobStatus == work.JobStatus)
                _jobThread.moveJob(original, this[next].JobID);
            else
                _jobThread.demoteJob(original);
            UpdateQueue(this);
        }

        public void DeleteJob(JobRecord jobRecord)
        {
            // The printer is told first. The record is then removed by reference, since JobRecord
            // does not override Equals.
            _jobThread.deleteJob(jobRecord.JobID);
            this.Remove(jobRecord);
        }

        public void CopyJob(JobRecord jobRecord)
        {
            // The local copy is appended at the end with the same JobID and fields, plus a fresh
            // Extents built from the source's three extents. The next JobThread message replaces
            // the whole list.
            _jobThread.copyJob(jobRecord.JobID);
            JalnoRia.BriviViaJobInformation.Extents ext = new JalnoRia.BriviViaJobInformation.Extents();
            ext.X = jobRecord.XExtent;
            ext.Y = jobRecord.YExtent;
            ext.Z = jobRecord.ZExtent;

            this.Add(new JobRecord(jobRecord.JobName, jobRecord.BuildMode, jobRecord.JobID, jobRecord.PartMaterialUse, jobRecord.PartBMaterialUse, jobRecord.SupportMaterialUse, jobRecord.BTE, jobRecord.JobStatus, ext, jobRecord.JobPreview));
            UpdateQueue(this);
        }

        public void PrintLastJob(JobRecord jobRecord)
        {
            // The record argument is not used; the request goes out as a repeat-last-job button
            // push.
            _buttonPush.pushRepeatLastJob();
        }

        public JobRecord GetJobRecord(int idx)
        {
            // Plain index access, so an index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            return this[idx];
        }
    }
}
