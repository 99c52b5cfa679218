using System;
using System.Threading;

namespace SharkGUI
{
    /// <summary>
    ///class which handles worker threads
    /// </summary>
    class WorkerThread
    {
        // actions to be executed on the worker thread
        private Action _method = null;

        // worker thread object
        private System.Threading.Thread _thread = null;

        // mutex for thread synchronization
        Mutex threadMutex = null;

        /// <summary>
        /// executes the input action on a thread
        /// only one thread will be running at a time
        /// </summary>
        /// <param name="method"> action to be executed </param>
        public void Run(Action method)
        {
            _method = method;

            lock(this)
            {
                if(this.threadMutex == null)
                {
                    // The mutex is named, so every WorkerThread in every process on the machine
                    // shares it. If it does not exist yet, it is created owned and released at
                    // once so that it starts out free.
                    try{ this.threadMutex = Mutex.OpenExisting("THREAD_MUTEX"); }
                    catch { this.threadMutex = new Mutex(true, "THREAD_MUTEX"); this.threadMutex.ReleaseMutex(); }
                }

                // Run starts a thread when none has been started or the last one has finished. A
                // later Run from that worker thread runs inline, and one from any other thread
                // while it is alive throws.
                if (this._thread == null || !this._thread.IsAlive)
                {
                    _thread = new System.Threading.Thread(this.RunThis);
                    _thread.Start();
                    return;
                }
                else if (_thread != System.Threading.Thread.CurrentThread)
                {
                    throw new Exception("thread is already running.");
                }
            }
            // Reached only when the caller is the worker thread itself, so the action runs
            // synchronously on it.
            RunThis();
        }

        /// <summary>
        /// thread wrapper for executing commands
        /// </summary>
        private void RunThis()
        {
            _method();
        }

        /// <summary>
        /// stopping the current thread
        /// </summary>
        public void Stop()
        {
            // Releases the mutex before aborting. ReleaseMutex succeeds only on the thread that
            // owns it; on any other thread it fails and the failure is only logged.
            this.UnLock();

            try
            {
                this._thread.Abort();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Worker Thread Stop Exception!");
            }
        }

        public void WakeUp()
        {
            this.Lock();

            try
            {
                // This tests the calling thread, not _thread.
                if (Thread.CurrentThread.ThreadState == ThreadState.WaitSleepJoin)
                {
                    Thread.CurrentThread.Interrupt();
                }
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Worker Thread Wake Exception!");
            }
            this.UnLock();
        }

        /// <summary>
        /// suspends the thread for the specified amount of time
        /// </summary>
        /// <param name="time"> how long the thread should be suspended </param>
        public void Wait(int time)
        {
            try
            {
                Thread.Sleep(time);
            }
            catch
            {
                //thread will do nothing
            }
        }

        /// <summary>
        /// function that returns true for if the thread is currently running. False otherwise
        /// </summary>
        public Boolean isRunning
        {
            // False both before the first Run and after the thread has finished.
            get { return ((_thread != null) && (_thread.IsAlive == true)); }
        }

        /// <summary>
        /// Blocks until the named mutex is acquired, opening it (or creating it before any Run has)
        /// once for this object. Failures are only logged; an abandoned mutex is still acquired.
        /// </summary>
        public void Lock()
        {
            // Wait until it is safe to enter.
            try
            {
                if (this.threadMutex == null) this.threadMutex = new Mutex(false, "THREAD_MUTEX");
                this.threadMutex.WaitOne();
            }
            catch 
            {
                System.Diagnostics.Debug.WriteLine("Wait Mutex Exception!");
            }
        }

        /// <summary>
        /// Must run on the same thread that called Lock, because mutex ownership is per thread.
        /// </summary>
        public void UnLock()
        {
            // Release the Mutex.
            try
            {
                this.threadMutex.ReleaseMutex();
            }
            catch 
            {
                System.Diagnostics.Debug.WriteLine("Release Mutex Exception!");
            }
        }
    }
}
