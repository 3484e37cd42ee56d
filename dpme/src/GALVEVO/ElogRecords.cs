using System;
using System.Runtime.InteropServices;

namespace GALVEVO
{
    /// <summary>
    /// One task as ElogRetrieveOperationDataWrapper returns it. Times are seconds since
    /// 1970-01-01 UTC; endTime is 0 while the task runs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class OperationData
    {
        public uint taskID;
        public uint processID;
        public int operationType;
        public uint taskStatus;
        public int progress;
        public uint startTime;
        public uint endTime;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string operationName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string userName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string message;
    }

    /// <summary>
    /// One logged event as ElogRetrieveEventDataWrapper returns it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class EventData
    {
        public uint taskID;
        public uint componentID;
        public uint serverity;
        public uint enterTime;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string message;
    }
}
