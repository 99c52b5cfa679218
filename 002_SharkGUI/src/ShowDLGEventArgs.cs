/*
 * Event data that carries a job record, a name and material info in public, writable fields; each
 * constructor sets only its own fields and leaves the rest null.
 */
using System;

namespace SharkGUI
{
    public class ShowDLGEventArgs : EventArgs
    {
        public JobRecord Job_Record;
        public String _Name;
        public MatInfo _matInfo;

        public ShowDLGEventArgs()
        {
            Job_Record = null;
        }

        public ShowDLGEventArgs(JobRecord jobRecord)
        {
            Job_Record = jobRecord;
        }

        /// <summary>
        /// Job_Record and _Name stay null with this constructor.
        /// </summary>
        public ShowDLGEventArgs(MatInfo info)
        {
            _matInfo = info;
        }

        public ShowDLGEventArgs(String name, JobRecord jobRecord)
        {
            _Name = name;
            Job_Record = jobRecord;
        }

    }
}
