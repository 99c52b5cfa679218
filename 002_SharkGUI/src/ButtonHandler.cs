/*
 * Turns GUI button presses into single commands sent to the printer connection taken from
 * Preferences.Instance. Every push method follows one pattern. It builds a fresh
 * BriviVia30003500Communication and takes the named THREAD_MUTEX through the inherited
 * WorkerThread.Lock. It then connects and sends one JalnoRiaButtonEnums.BUTTON value
 * (pushSendTestEmail requests a test email instead), closes the connection in finally and releases
 * the mutex. Exceptions from connecting or sending are caught and only logged, so callers get no
 * error signal. pushOnline and pushWarmup do this on a new thread and return at once; the other
 * methods block their caller until the mutex is acquired and the exchange ends.
 */
using System;
using System.Threading;
using System.Diagnostics;
using JalnoRia;

namespace SharkGUI
{
    /// <summary>
    /// Client call to server
    /// </summary>
    class ButtonHandler : WorkerThread
    {
        /// <summary>
        /// Captured once in the constructor. PrinterConnection is read from it anew on each command
        /// rather than cached in this class.
        /// </summary>
        Preferences preferences;

        /// <summary>
        /// business logic to call server button press
        /// </summary>
        public ButtonHandler()
        {
            preferences = Preferences.Instance;
        }

        /// <summary>
        /// Sends BTN_ONLINE from a new thread and returns at once; the caller never learns whether
        /// the command succeeded.
        /// </summary>
        public void pushOnline()
        {
            // The work runs on a new foreground thread, so pushOnline returns before the mutex is
            // taken or the command sent. A press made while another command holds THREAD_MUTEX
            // waits on this thread instead of on the caller's.
            Thread t1 = new Thread(delegate() {
                // A new connection object per call; nothing is reused between commands, so each
                // press opens and closes its own connection.
                BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

                // Lock and UnLock are both called on this new thread because a Mutex can only be
                // released by the thread that acquired it. With either call moved outside the
                // delegate, ReleaseMutex would throw, UnLock would only log it, and the mutex
                // would stay held.
                Lock();
                try
                {
                    // If Connect throws, SendCommand is skipped, the catch below logs the failure,
                    // and finally still calls Close on the object.
                    clientCommunication.Connect(false);
                    clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_ONLINE);
                }
                catch (Exception ex)
                {
                    // Debug.WriteLine is removed from builds without the DEBUG symbol, so in such
                    // builds a failed command is not recorded anywhere.
                    Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
                }
                finally
                {
                    clientCommunication.Close(false);
                }
                // Reached after finally whether or not the command failed, because the catch
                // swallows the exception.
                UnLock();
            });
            // Nothing joins or keeps t1, and it is not stored in WorkerThread's _thread, so
            // isRunning and Stop do not see it.
            t1.Start();
        }

        /// <summary>
        /// Same pattern as pushOnline: BTN_WARMUP is sent on a new thread and the call returns
        /// before the printer replies.
        /// </summary>
        public void pushWarmup()
        {
            // The same threading and locking as pushOnline, differing only in the BUTTON value; a
            // change to that pattern has to be made in both methods.
            Thread t1 = new Thread(delegate() {
                BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

                Lock();
                try
                {
                    clientCommunication.Connect(false);
                    clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_WARMUP);
                }
                catch (Exception ex)
                {
                    // The logged text names pushOnline although this is the warmup path; a search
                    // of the log by method name will not separate the two.
                    Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
                }
                finally
                {
                    clientCommunication.Close(false);
                }
                UnLock();
            });
            t1.Start();
        }

        /// <summary>
        /// Runs on the calling thread, so when called from the UI thread the UI waits through the
        /// mutex, the connect and the send.
        /// </summary>
        public void pushOffline()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            // Taken before Connect, so two commands using this mutex name, from this process or
            // another on the same machine, never talk to the printer at once; the second one waits
            // here.
            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_OFFLINE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sent the same way as any other command: if another command currently holds THREAD_MUTEX,
        /// the abort waits until that one has closed its connection and released the mutex.
        /// </summary>
        public void pushAbort()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_ABORT);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_REPEAT_JOB; this client picks no job, only the command.
        /// </summary>
        public void pushRepeatLastJob()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                // Only the BUTTON value is sent; there is no job name or identifier in the call.
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_REPEAT_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_PAUSE. The matching command sent by pushResume is BTN_CONTINUE, and no paused
        /// state is kept here, so calling either method twice sends the command twice.
        /// </summary>
        public void pushPause()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_PAUSE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// The value sent is BTN_CONTINUE; the enum has no value named after "resume" in this call.
        /// </summary>
        public void pushResume()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_CONTINUE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_YES, and pushNo sends BTN_NO. Only the button value is passed, with no
        /// reference to which question is being answered.
        /// </summary>
        public void pushYes()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_YES);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this failure goes to Console.WriteLine with
                // ex.ToString(), which includes type, message and stack trace. Because of that it
                // is not removed from builds without DEBUG.
                Console.WriteLine("Command(pushYes) to client failed: " + ex.ToString());
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Same pattern as pushYes except that a failure is logged through Debug.WriteLine with the
        /// message only.
        /// </summary>
        public void pushNo()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_NO);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Starts the job by command alone: no file or parameters leave this client, only
        /// BTN_TEST_PRINT.
        /// </summary>
        public void pushStartTestPrint()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_TEST_PRINT);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Like pushStartTestPrint, only a BUTTON value is sent, here BTN_DEMO_JOB.
        /// </summary>
        public void pushStartDemoPrint()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_DEMO_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_DROPVOL1_JOB; pushStartDropMass2 sends BTN_DROPVOL2_JOB through the same
        /// sequence.
        /// </summary>
        public void pushStartDropMass()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_DROPVOL1_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Differs from pushStartDropMass only in sending BTN_DROPVOL2_JOB.
        /// </summary>
        public void pushStartDropMass2()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_DROPVOL2_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_DROP_JVP_JOB; the support counterpart below sends BTN_DROP_JVS_JOB.
        /// </summary>
        public void pushStartPartVerification()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_DROP_JVP_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// The support counterpart of pushStartPartVerification, sending BTN_DROP_JVS_JOB.
        /// </summary>
        public void pushStartSupportVerification()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_DROP_JVS_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_TAGTEST_PART_JOB for this button.
        /// </summary>
        public void pushStartPartTagTest()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            // Blocks here if an earlier press, from any method of any WorkerThread-derived object,
            // still holds THREAD_MUTEX.
            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_TAGTEST_PART_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_TAGTEST_SUPPORT_JOB for this button.
        /// </summary>
        public void pushStartSupportTagTest()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            // Lock opens THREAD_MUTEX on first use by this object. Its constructor passes false,
            // so the mutex is opened or created without being owned, and WaitOne then acquires it.
            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_TAGTEST_SUPPORT_JOB);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_NOSE_WIPE for this button.
        /// </summary>
        public void pushStartNoseWipe()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            // The mutex is held through Connect, SendCommand and Close, so a slow or unreachable
            // printer keeps every other command waiting for that whole time.
            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_NOSE_WIPE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_SHUTDOWN for this button.
        /// </summary>
        public void pushShutdown()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                // As with every command here, success is not reported: a shutdown the printer
                // rejects or never receives looks the same to the caller as one that was accepted.
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_SHUTDOWN);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_RESTART_WINDOWS; pushRestartService sends BTN_RESTART_SERVICE instead.
        /// </summary>
        public void pushRestart()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                // Sending this command does not wait for or confirm the restart; the method
                // returns once Close has run.
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_RESTART_WINDOWS);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_RESTART_SERVICE; pushRestart sends BTN_RESTART_WINDOWS through the same steps.
        /// </summary>
        public void pushRestartService()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_RESTART_SERVICE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Returns whatever SendTestEmail returns once connected. If Connect or SendTestEmail
        /// throws, uResponse keeps its initial 0, so a failure returns 0 just like a reply of 0.
        /// </summary>
        public int pushSendTestEmail()
        {
            int uResponse = 0;
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                uResponse = (clientCommunication.SendTestEmail());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
            // Returned after UnLock, so the mutex is already free when the caller sees the value.
            return uResponse;
        }

        /// <summary>
        /// Sends BTN_MATERIAL_CHANGEOUT_WIZARD. The two methods below send the upper and lower
        /// variants of the same command.
        /// </summary>
        public void pushMaterialChange()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_MATERIAL_CHANGEOUT_WIZARD);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Differs from pushMaterialChange only in sending BTN_MATERIAL_UPPER_CHANGEOUT_WIZARD.
        /// </summary>
        public void pushMaterialUpperChange()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_MATERIAL_UPPER_CHANGEOUT_WIZARD);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Differs from pushMaterialChange only in sending BTN_MATERIAL_LOWER_CHANGEOUT_WIZARD.
        /// </summary>
        public void pushMaterialLowerChange()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_MATERIAL_LOWER_CHANGEOUT_WIZARD);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_PH_MAINT for this button.
        /// </summary>
        public void pushPHMaint()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            // Each of the maintenance commands below is sent separately and waits for the mutex on
            // its own, so no sequence among them is enforced by this class.
            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_PH_MAINT);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_HMS_MAINT. Unlike head maintenance, this class has no matching completion or
        /// purge command for it.
        /// </summary>
        public void pushHMSMaint()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_HMS_MAINT);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            UnLock();
        }

        /// <summary>
        /// Sends BTN_PH_MAINT_COMPLETE to end the maintenance that pushPHMaint starts.
        /// </summary>
        public void pushPHMaintDone()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_PH_MAINT_COMPLETE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            // The connection was already closed in finally, so the next waiting command opens its
            // own connection once this release lets it in.
            UnLock();
        }

        /// <summary>
        /// Sends BTN_PH_MAINT_PURGE for this button.
        /// </summary>
        public void pushPHPurge()
        {
            BriviVia30003500Communication clientCommunication = new BriviVia30003500Communication(preferences.PrinterConnection);

            Lock();
            try
            {
                clientCommunication.Connect(false);
                clientCommunication.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_PH_MAINT_PURGE);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Modeler Connection failed(pushOnline): '" + ex.Message + "'");
            }
            finally
            {
                clientCommunication.Close(false);
            }
            // Released after Close like every other method, so commands run strictly one at a time
            // and none overlaps another's connection.
            UnLock();
        }
 }
}
