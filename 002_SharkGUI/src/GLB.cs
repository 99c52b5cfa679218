/*
 * Declares shared enumerations and event delegate signatures for the SharkGUI namespace. The
 * explicit zeros match C#'s default numbering, so later members count up by one from there. The
 * delegates fix the argument types that raisers and handlers must agree on: integers, doubles,
 * strings, job records and material information.
 */
using System.Collections.Generic;
using System.Windows;
using JalnoRia;

namespace SharkGUI
{
    /// TOOLS
    #region Tools
    public enum JOBSTATUS
    {
        /// <summary>
        /// Print is 0 and each following member adds one, so Error is 4.
        /// </summary>
        Print = 0,
        Complete,
        Aborted,
        Deleted,
        Error
    }

    public enum MATERIALMODE
    {
        Multi = 0,
        Upper,
        Lower
    }

    public enum MACHINEMODE
    {
        /// <summary>
        /// HD is 0 and UHD is 1; the lone comma line is only the separator.
        /// </summary>
        HD = 0
        ,
        UHD
    }

    public enum LANGUAGE
    {
        /// <summary>
        /// This is the only member, so it is also the value of any unset LANGUAGE field.
        /// </summary>
        English = 0,
    }

    public enum COLORSCHEME
    {
        Default = 0,
    }

    public enum STATUS
    {
        /// <summary>
        /// With no explicit values, Idle is 0 and Paused is 3, so an unset STATUS reads as Idle.
        /// </summary>
        Idle,
        Standby,
        Building,
        Paused
    }

    public enum DATETIMEFORMAT
    {
        FullShortTime = 0,
        FullLongTime,
        GeneralShortTime,
        GeneralLongTime
    }

    public enum FILTERFANSPEED
    {
        /// <summary>
        /// High is 0, so an unset FILTERFANSPEED reads as High rather than Low.
        /// </summary>
        High,
        Medium,
        Low
    }

    public enum NETWORKCONFIG
    {
        Dynamic = 0, 
        Static,
        /// <summary>
        /// Unknown is 2, not 0, so a default NETWORKCONFIG reads as Dynamic.
        /// </summary>
        Unknown
    }

    public enum SCREENTYPE
    {
        History = 0,
        Aborted,
        Deleted,
        Test,
        Last
    }

    public enum LISTLOCATION
    {
        SINGLE,
        FIRST,
        MIDDLE,
        LAST
    }
    #endregion

    /// EVENTS
    #region Event Handlers

    public delegate void SliderButtonEventHandler(object sender, bool OnState);
    /// <summary>
    /// This matches the RoutedEventHandler signature, so one WPF click handler method can be bound
    /// to either delegate.
    /// </summary>
    public delegate void DLGButton_ClickEventHandler(object sender, RoutedEventArgs e);
    public delegate void IntegerRecievedDelegate(object sender, IntEventArgs eventArgs);
    public delegate void DoubleRecievedDelegate(object sender, DoubleEventArgs eventArgs);
    public delegate void MessageRecievedDelegate(object sender, StringEventArgs eventArgs);
    /// <summary>
    /// This passes the whole job list on each raise, while ModifyJobQueueEventHandler passes a
    /// single record.
    /// </summary>
    public delegate void JobQueueRecievedDelegate(object sender, List<JobRecord> jobRecords);
    public delegate void ModifyJobQueueEventHandler(object sender, JobRecord jobRecord);
    public delegate void UpdateQueueEventHandler(object sender);
    public delegate void ScreenUpdate_EventHandler(object sender, ScreenEventArgs e);
    public delegate void MaterialInfoRecievedDelegate(object sender, BriviViaMaterialInformation info);
    public delegate void ShowDLGIntEventHandler(object sender, IntEventArgs Event_Args);
    public delegate void ShowDLGStringEventHandler(object sender, StringEventArgs Event_Args);
    public delegate void ShowDLGEventHandler(object sender, ShowDLGEventArgs Event_Args);
    public delegate void UpdateUserEmailEventHandler(object sender);
    public delegate void UpdateMachineEmailEventHandler(object sender);
    #endregion
}
