/*
 * Polls a printer every two seconds on a background worker and republishes what it reads as events
 * for the GUI. Each cycle opens a fresh connection between Lock and UnLock and reads the display
 * message. From that message it derives a local progress value and tracks a material changeover
 * across cycles. It then reads status, the light, the job queue, build timing, material messages,
 * maintenance values and per-slot material data, and raises the matching events. Any exception in
 * a cycle publishes a disconnected state instead, and pushLight uses the same Lock/UnLock pair as
 * the poll cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using JalnoRia;



namespace SharkGUI
{
    /// <summary>
    /// Single process-wide poller; it is obtained only through Instance, and its polling loop
    /// begins only when Start is called.
    /// </summary>
    class MainThread : WorkerThread
    {
        /// <summary>
        /// Pause in milliseconds between poll cycles, passed to Wait at the end of each loop pass.
        /// </summary>
        private const int _threadTimeout = 2000;
        /// <summary>
        /// Created by Instance on first access and then kept for the rest of the process.
        /// </summary>
        private static MainThread _instance = null;

        #region Recieved
        /// <summary>
        /// Events carrying values read in each poll cycle; handlers run on the thread executing
        /// Worker, inside the Lock held for that cycle.
        /// </summary>
        public event MessageRecievedDelegate MessageRecieved;
        public event MessageRecievedDelegate AlertMsgRecieved;
        public event MessageRecievedDelegate AlertMaterialMsgRecieved;
        public event MessageRecievedDelegate MaterialMsgRecieved;
        public event MessageRecievedDelegate ProgressMsgRecieved;
        public event IntegerRecievedDelegate StatusRecieved;
        public event IntegerRecievedDelegate lightstatusRecieved;
        public event MessageRecievedDelegate BuildNameRecieved;
        public event IntegerRecievedDelegate BuildTimeEstimateRecieved;
        public event MessageRecievedDelegate BuildModeRecieved;
        public event MessageRecievedDelegate BuildSubmitterRecieved;
        public event IntegerRecievedDelegate BuildProgressRecieved;
        public event IntegerRecievedDelegate BuildTimeElapsedRecieved;
        public event IntegerRecievedDelegate BuildTimeRemainingRecieved;
        public event MessageRecievedDelegate PartMessageRecieved;
        public event MessageRecievedDelegate SupportMessageRecieved;
        public event MaterialInfoRecievedDelegate Cubby1Recieved;
        public event MaterialInfoRecievedDelegate Cubby2Recieved;
        public event MaterialInfoRecievedDelegate Cubby3Recieved;
        public event MaterialInfoRecievedDelegate Cubby4Recieved;
        public event MaterialInfoRecievedDelegate Cubby5Recieved;
        public event MaterialInfoRecievedDelegate Cubby6Recieved;
        public event MaterialInfoRecievedDelegate Cubby7Recieved;
        public event MaterialInfoRecievedDelegate Cubby8Recieved;
        public event IntegerRecievedDelegate Stage1Recieved;
        public event IntegerRecievedDelegate Stage2Recieved;
        public event IntegerRecievedDelegate Stage3Recieved;
        public event IntegerRecievedDelegate Stage4Recieved;
        public event IntegerRecievedDelegate Stage5Recieved;
        public event IntegerRecievedDelegate ChangeCompleteRecieved;
        public event IntegerRecievedDelegate PHMaintRecieved;
        public event IntegerRecievedDelegate HMSMaintRecieved;
        public event IntegerRecievedDelegate PHPurgingRecieved;
        public event IntegerRecievedDelegate PHFillingRecieved;

        #endregion

        /// <summary>
        /// Source of PrinterConnection, which is read every time a new communication object is
        /// built.
        /// </summary>
        private Preferences preferences = null;

        /// <summary>
        /// Private so that Instance is the only way to obtain the poller.
        /// </summary>
        private MainThread()
        {
            preferences = Preferences.Instance;
        }

        /// <summary>
        /// Returns the single instance, constructing it on the first call.
        /// </summary>
        public static MainThread Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MainThread();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Runs Worker through the base class only when it is not already running; an exception
        /// from Run is written to debug output and not rethrown.
        /// </summary>
        public void Start()
        {
            if (!isRunning)
            {
                try
                {
                    Run(new System.Action(Worker));
                }catch(Exception ex)
                {
                    Debug.WriteLine("Thread exception: '" + ex.Message + "'");
                }            
            }

        }

        /// <summary>
        /// Calls WakeUp while the thread is running; does nothing otherwise. WakeUp tests the
        /// calling thread, not the worker, so the worker's 2-second wait is not cut short.
        /// </summary>
        public void Trigger()
        {
            if (isRunning)
            {
                WakeUp();
            }

        }

        /// <summary>
        /// Opens its own short-lived connection just to switch the chamber light, between the same
        /// Lock and UnLock calls the poll loop wraps around each cycle. Connection errors are only
        /// written to debug output; the connection is closed in finally before the lock is
        /// released. The next poll cycle reads the light back and raises lightstatusRecieved.
        /// </summary>
        public void pushLight(bool on) //autonomously pushes printer light status, regardless of worker thread's state
        {
            JalnoRia.BriviVia30003500Communication comObj = new JalnoRia.BriviVia30003500Communication(preferences.PrinterConnection);
            Lock();
            try
            {
                comObj.Connect();
                comObj.SetChamberLight(on);
                
            }catch(Exception e)
            {
                Debug.WriteLine("Modeler Connection failed(pushLight): '" + e.Message + "'");
            }
            finally
            {
                comObj.Close();
            }
            UnLock();

        }

        /// <summary>
        /// Endless poll loop. State carried across passes is pVal, the locally derived progress
        /// shown when no build is running, and isChanging, which follows a material changeover from
        /// its start prompt until ONLINE, REMOVE PRINT or ABORT ends it. Each pass builds a new
        /// connection, reads everything, closes it, releases the lock and sleeps _threadTimeout.
        /// </summary>
        private void Worker()
        {
            string status = "";
            int iVal = 0;
            int pVal = 0;
            List<int> jobs;
            bool buildJob = true; //True when a job is currently printing

            // Set when a material changeover is detected and cleared when it completes or aborts;
            // it keeps its value across cycles, including cycles that end in the catch block.
            bool isChanging = false;

            // Initial delay of 5 seconds before the first poll.
            Wait(5000);

            while (true)
            {
                // Held for the whole cycle, including every event handler called below, and
                // released only after the connection is closed.
                Lock();
            
                // A new connection object is built every cycle from the current PrinterConnection
                // setting.
                JalnoRia.BriviVia30003500Communication comObj = new JalnoRia.BriviVia30003500Communication(preferences.PrinterConnection);
                try
                {
                    //get message
                    comObj.Connect();
                    status = comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_MESSAGE_MSG);

                    //String follows the format
                    //Warming 06:41 (waiting) 4/4 07:46
                    //COOLING = 27.0 Temperature = 114
                    if (status.Contains("Warming"))
                    {
                        // Only text before the first NUL is parsed; if the reply has no NUL,
                        // IndexOf returns -1, Substring throws and the cycle ends in the catch
                        // block.
                        string stat_mod = status.Substring(0, status.IndexOf('\0'));
                        string[] parser = stat_mod.Split(' ');

                        // Only a four-token reply is used, and tokens 2 and 3 must be integers.
                        // Example: tokens 2 and 3 of 2 and 400 give numer 600, denom 2000 and pVal
                        // (2600 / 4000) * 100 = 65. Any other token count leaves pVal unchanged
                        // and raises no progress message.
                        if (parser.Count() == 4)
                        {
                            int numer = 1000 - Convert.ToInt32(parser[3]);
                            int denom = 1000 * (4 - Convert.ToInt32(parser[2]));

                            pVal = (int)(((numer + denom) / 4000.0) * 100);
                            if (ProgressMsgRecieved != null) ProgressMsgRecieved(this, new StringEventArgs("Warming Complete"));

                        }
                    }
                    else if (status.Contains("COOLING"))
                    {
                        // Uses the last space-separated token; for 114, pVal = (1000 - 114) / 10 =
                        // 88 by integer division.
                        string stat_mod = status.Substring(0, status.IndexOf('\0'));
                        string parse = stat_mod.Split(' ').Last();
                        pVal = (1000 - Convert.ToInt32(parse)) / 10;
                        if (ProgressMsgRecieved != null) ProgressMsgRecieved(this, new StringEventArgs("Cooling Complete"));
                    }
                    else if (status.Contains("Shutdown"))
                    {
                        // Same calculation as the cooling branch, on the last token of the
                        // message.
                        string stat_mod = status.Substring(0, status.IndexOf('\0'));
                        string parse = stat_mod.Split(' ').Last();
                        pVal = (1000 - Convert.ToInt32(parse)) / 10;
                        if (ProgressMsgRecieved != null) ProgressMsgRecieved(this, new StringEventArgs("Shutdown Complete"));

                    }
                    else if (status.Contains("WAIT MATERIAL MELT"))
                    {
                        // The remaining count is the first token of the status message, and the
                        // total is the larger of two melt-time parameters. With a total of 600 and
                        // a count of 150, timeProg is 0.75 and pVal 75. A token that is not a
                        // number throws inside the inner try, which swallows it, so pVal keeps its
                        // previous value and no progress message is raised.
                        string statRaw = comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_STATUS_MSG);
                        string timeCount = statRaw.Split(' ').First();
                        int melttime_orig = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_SUPPORT_MELT_SECONDS); //Galil Time Advancing
                        int melttime_alt = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_PART_MELT_SECONDS); //Machine Time
                        int melttime = Math.Max(melttime_orig, melttime_alt);
                        try
                        {
                            double timeProg = ((double)(melttime - Convert.ToInt32(timeCount))) / (double)(melttime);
                            pVal = (int)(timeProg * 100);
                            if (ProgressMsgRecieved != null) ProgressMsgRecieved(this, new StringEventArgs("Material Melt Complete"));
                        }
                        catch (Exception)
                        {
                        }
                        
                    }
                    else if (status.Contains("WAIT PART UMB MELT"))
                    {
                        // Same calculation as the material melt branch, but the total comes from a
                        // single melt-time parameter.
                        string statRaw = comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_STATUS_MSG);
                        string timeCount = statRaw.Split(' ').First();
                        int melttime = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_PART_MELT_UMB_SECONDS);
                        try
                        {
                            double timeProg = ((double)(melttime - Convert.ToInt32(timeCount))) / (double)(melttime);
                            pVal = (int)(timeProg * 100);
                            if (ProgressMsgRecieved != null) ProgressMsgRecieved(this, new StringEventArgs("Part UMB Melt Complete"));
                        }
                        catch (Exception)
                        {
                        }

                    }

                    //PRE-JOB CHECKS substatus
                    else if (status.Contains("PRE-JOB CHECKS"))
                    {
                        // Stage 1 is marked done once the status message mentions removed.
                        string statRaw = Trim(comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_STATUS_MSG));
                        if (statRaw.Contains("removed")) Stage1Recieved(this, new IntEventArgs(100));
                    }

                    //Material Changeover stage
                    else if (status.Contains("MATERIAL CHANGEOVER"))
                    {
                        // ChangeCompleteRecieved(1) marks the start of a changeover and is raised
                        // only on the first cycle that shows this message, because isChanging then
                        // stays set.
                        if(!isChanging)  ChangeCompleteRecieved(this, new IntEventArgs(1));
                        isChanging = true;
                        Trim(comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_STATUS_MSG));
                        Stage1Recieved(this, new IntEventArgs(100));
                        Stage2Recieved(this, new IntEventArgs(100));
                        // A build message containing Cycle is split on spaces, and tokens 1 and 3
                        // give the ratio; tokens 3 and 12 give 25 percent, sent as stage 3 and
                        // stored as the local progress.
                        string matStat_L1 = Trim(comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_BUILD_MSG));
                        if (matStat_L1.Contains("Cycle"))
                        {
                            string[] str = matStat_L1.Split(' ');
                            int perc = (int)((Convert.ToDouble(str[1]) / Convert.ToDouble(str[3])) * 100);
                            Stage3Recieved(this, new IntEventArgs(perc));
                            pVal = perc;
                            ProgressMsgRecieved(this, new StringEventArgs("HMS Cycle"));
                        }
                        // Installing in the build message marks stage 4 done.
                        if (matStat_L1.Contains("Installing")) Stage4Recieved(this, new IntEventArgs(100));
                    }
                    else
                    {
                        // Any other display message resets the local progress to 0.
                        ProgressMsgRecieved(this, new StringEventArgs("Complete"));
                        pVal = 0;
                    }


                    // These checks still test the display message. Only the first matching keyword
                    // in this chain applies, so ABORT takes precedence over the stage keywords and
                    // ends the changeover with ChangeCompleteRecieved(-1).
                    if (isChanging)
                    {
                        if (status.Contains("ABORT"))
                        {
                            ChangeCompleteRecieved(this, new IntEventArgs(-1));
                            isChanging = false;
                        }
                        else if (status.Contains("PRINTING"))
                        {
                            Stage3Recieved(this, new IntEventArgs(100));
                        }
                        else if (status.Contains("WAIT TEMP"))
                        {
                            Stage2Recieved(this, new IntEventArgs(20));
                        }
                        else if (status.Contains("WAIT ADD"))
                        {
                            Stage2Recieved(this, new IntEventArgs(30));
                        }
                        else if (status.Contains("HOME")) Stage2Recieved(this, new IntEventArgs(60));

                    }

                    // Display text is the trimmed local message and the trimmed build message on
                    // two lines.
                    string MachineDisp = Trim(status) + "\n" + Trim(comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_BUILD_MSG));
                    // status is reused from here on and now holds CSP_LOCAL_STATUS_MSG, not the display
                    // message, so every later Contains test checks the print-status text.
                    status = comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_STATUS_MSG);
                    if (MessageRecieved != null) MessageRecieved(this, new StringEventArgs(MachineDisp));
                    // The print-status text is also sent as the alert message each cycle.
                    if (AlertMsgRecieved != null) AlertMsgRecieved(this, new StringEventArgs(Trim(status)));

                    // Either prompt starts changeover tracking, as the MATERIAL CHANGEOVER branch
                    // does, but here ChangeCompleteRecieved(1) is raised on every cycle the prompt
                    // is shown.
                    if (status.Contains("Is new part material type installed") || status.Contains("bottles removed"))
                    {
                        if (ChangeCompleteRecieved != null) ChangeCompleteRecieved(this, new IntEventArgs(1));
                        isChanging = true;
                    }

                    if (isChanging)
                    {
                        // REMOVE PRINT or ONLINE ends the changeover with
                        // ChangeCompleteRecieved(0). The empty-platform and empty-waste prompts
                        // mark stage 1 done and set stage 2 to 10.
                        if (status.Contains("REMOVE PRINT") || status.Contains("ONLINE"))
                        {
                            ChangeCompleteRecieved(this, new IntEventArgs(0));
                            isChanging = false;
                        }
                        else if(status.Contains("PLATFORM EMPTY") || status.Contains("Is HMS waste empty"))
                        {
                            Stage1Recieved(this, new IntEventArgs(100));
                            Stage2Recieved(this, new IntEventArgs(10));
                        }
                    }

                    iVal = comObj.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_MODELER_STATUS);
                    if (StatusRecieved != null) StatusRecieved(this, new IntEventArgs(iVal));

                    iVal = comObj.GetChamberLight();
                    if (lightstatusRecieved != null) lightstatusRecieved(this, new IntEventArgs(iVal));

                    // Jobs in the BUILDING queue take priority. The PENDING queue is read only
                    // when nothing is building, and buildJob records which queue the list came
                    // from.
                    jobs = comObj.GetModelerJobIDs(JalnoRiaEnums.PRINT_QUEUE_TYPES.BUILDING);
                    if (jobs.Count == 0)
                    {
                        buildJob = false;
                        jobs = comObj.GetModelerJobIDs(JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING);

                    }
                    else buildJob = true;

                    // With no jobs, or only pending jobs, the progress event carries the locally
                    // derived pVal; with a building job it carries the machine's build progress,
                    // followed by elapsed and remaining seconds.
                    if (jobs.Count == 0)
                    {
                        if (BuildProgressRecieved != null) BuildProgressRecieved(this, new IntEventArgs(pVal));
                    }
                    else if (buildJob)
                    {

                        iVal = comObj.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_BUILD_PROGRESS);
                        if (BuildProgressRecieved != null) BuildProgressRecieved(this, new IntEventArgs(iVal));
                        // During a changeover the build progress also drives stage 5.
                        if (isChanging) Stage5Recieved(this, new IntEventArgs(iVal));

                        iVal = comObj.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_ELAPSED_BUILD_SECONDS);
                        if (BuildTimeElapsedRecieved != null) BuildTimeElapsedRecieved(this, new IntEventArgs(iVal));

                        iVal = comObj.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_ESTIMATED_REMAIN_SECONDS);
                        if (BuildTimeRemainingRecieved != null) BuildTimeRemainingRecieved(this, new IntEventArgs(iVal));

                    }
                    else
                    {
                        if (BuildProgressRecieved != null) BuildProgressRecieved(this, new IntEventArgs(pVal));
                    }

                    // The material message is read only when both the part and the support
                    // handlers are subscribed.
                    if (PartMessageRecieved != null && SupportMessageRecieved != null)
                    {
                        status = Trim(comObj.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_LOCAL_MATERIAL_MSG));
                        // Segments are separated by ';'. Segments containing PART join the part
                        // message, and those containing SUPPORT or SUPP join the support message,
                        // each joined with '; '. An unlabelled first segment replaces the part
                        // message, and any later unlabelled segment replaces the support message.
                        // Example: 'A;PART x;SUPP y' gives part 'A; PART x' and support 'SUPP y'.
                        string[] parsed = status.Split(';');
                        if (parsed.Count() >= 1)
                        {
                            string partmsg = "";
                            string supportmsg = "";
                            for (int i = 0; i < parsed.Count(); i++)
                            {
                                if (parsed[i].Contains("PART"))
                                {
                                    if (partmsg.Count() > 0)
                                        partmsg += "; ";
                                    partmsg += parsed[i].Trim();
                                }
                                else if (parsed[i].Contains("SUPPORT") || parsed[i].Contains("SUPP"))
                                {
                                    if (supportmsg.Count() > 0)
                                        supportmsg += "; ";
                                    supportmsg += parsed[i].Trim();
                                }
                                else if (i == 0){
                                    partmsg = parsed[i].Trim();
                                }
                                else supportmsg = parsed[i].Trim();
                            }
                            // The alert carries the part message from the first occurrence of the
                            // phrase to its end; otherwise an empty string clears the alert.
                            if (partmsg.Contains("Material change required"))
                            {
                                string warningMsg = partmsg.Substring(partmsg.IndexOf("Material change required"));
                                if (AlertMaterialMsgRecieved != null) AlertMaterialMsgRecieved(this, new StringEventArgs(Trim(warningMsg)));
                            }
                            else
                            {
                                if (AlertMaterialMsgRecieved != null) AlertMaterialMsgRecieved(this, new StringEventArgs(""));
                            }
                                
                            PartMessageRecieved(this, new StringEventArgs(partmsg));
                            SupportMessageRecieved(this, new StringEventArgs(supportmsg));

                        }

                    }


                    // These four integer parameters are read every cycle, whether or not anyone is
                    // subscribed; only raising the events depends on subscribers.
                    iVal = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_PH_MAINTENANCE);
                    if (PHMaintRecieved != null) PHMaintRecieved(this, new IntEventArgs(iVal));

                    iVal = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_HMS_MAINTENANCE);
                    if (HMSMaintRecieved != null) HMSMaintRecieved(this, new IntEventArgs(iVal));

                    iVal = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_PH_FILLING);
                    if (PHFillingRecieved != null) PHFillingRecieved(this, new IntEventArgs(iVal));

                    iVal = comObj.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_PH_PURGING);
                    if (PHPurgingRecieved != null) PHPurgingRecieved(this, new IntEventArgs(iVal));

                    // Each slot is queried only when its event has a subscriber. The slot numbers
                    // passed for cubbies 1 to 8 are 2, 3, 10, 11, 4, 5, 12 and 13, so the calls
                    // below are not in cubby order. The returned object is passed directly as the
                    // event argument.
                    BriviViaMaterialInformation materialInfo = null;
                    if (Cubby1Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(2);
                        Cubby1Recieved(this, materialInfo);
                    }
                    if (Cubby2Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(3);
                        Cubby2Recieved(this, materialInfo);
                    }
                    if (Cubby5Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(4);
                        Cubby5Recieved(this, materialInfo);
                    }
                    if (Cubby6Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(5);
                        Cubby6Recieved(this, materialInfo);
                    }
                    if (Cubby3Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(10);
                        Cubby3Recieved(this, materialInfo);
                    }
                    if (Cubby4Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(11);
                        Cubby4Recieved(this, materialInfo);
                    }
                    if (Cubby7Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(12);
                        Cubby7Recieved(this, materialInfo);
                    }
                    if (Cubby8Recieved != null)
                    {
                        materialInfo = comObj.GetModelerMaterialInformation(13);
                        Cubby8Recieved(this, materialInfo);
                    }

                }
                catch (Exception e)
                {
                    // Any exception from connecting, reading, parsing or a handler lands here.
                    // Status is set to unknown, the message to Disconnected..., times and progress
                    // to 0, and the material alert is cleared. pVal and isChanging are left as
                    // they were for the next cycle.
                    if (StatusRecieved != null) StatusRecieved(this, new IntEventArgs((int)JalnoRiaEnums.MODELER_STATUS.MODELER_UNKNOWN_STATE));
                    if (MessageRecieved != null) MessageRecieved(this, new StringEventArgs("Disconnected..."));
                    if (BuildTimeRemainingRecieved != null) BuildTimeRemainingRecieved(this, new IntEventArgs(0));
                    if (BuildTimeElapsedRecieved != null) BuildTimeElapsedRecieved(this, new IntEventArgs(0));
                    if (BuildProgressRecieved != null) BuildProgressRecieved(this, new IntEventArgs(0));
                    if (AlertMaterialMsgRecieved != null) AlertMaterialMsgRecieved(this, new StringEventArgs(""));
                    Debug.WriteLine("Modeler Connection failed(MT): '" + e.Message + "'");
                }
                finally
                {
                    // Closed on every path before the lock is released.
                    comObj.Close();
                }
                UnLock();

                // Sleeps between cycles before the next Lock.
                Wait(_threadTimeout);
            }
        }

        /// <summary>
        /// Removes only trailing CR, LF and NUL characters, so 'ONLINE\0\0' becomes 'ONLINE';
        /// leading text and trailing spaces are kept, and a null argument throws.
        /// </summary>
        private string Trim(string raw)
        {
            return raw.TrimEnd(new char[] { '\r', '\n', '\0' });
        }
    }
}
