/*
 * Wraps native exports of dtsl.dll and dpmc.dll, plus user32 SendMessage, behind static C#
 * methods. These methods turn managed strings into null-terminated char arrays, allocate COM task
 * memory cells for out-values, read the results back, and return native strings and arrays to the
 * library's own release functions. The logging methods share one static ELOG handle that is opened
 * lazily by Connect on first use. The catch blocks in the task and DPMC wrappers write errors
 * through that same handle, via LogException or LogDpmException. The DPMC methods take the handle
 * produced by DpmcConnect; from it they get the machine, data-source and version lists, a mount,
 * and file handles opened under that mount, with clean, close and unmount wrappers to release
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;


namespace GALVEVO
{
    /// <summary>
    /// This class wraps functions of DTSL.
    /// </summary>
    internal class CppWraper
    {
        public static int RF_CANCEL_CLICK = 0xa0a3;
        public static int RF_RESUME_CLICK = 0xa0a4;
        /// <summary>
        /// Finds the process through Helpers and does nothing if no process is returned. Otherwise
        /// the message goes to that process's main window through the user32 import below, and the
        /// native return value is discarded.
        /// </summary>
        public static void SendMessage(string processName, int Msg, int wParam, IntPtr lParam)
        {
            Process process = Helpers.GetProcess(processName);
            if(process != null)
            {
                // wParam is widened to IntPtr to match the native signature. MainWindowHandle is
                // zero for a process without a main window, and then user32 has no target window.
                SendMessage(process.MainWindowHandle, Msg, (IntPtr)wParam, lParam);
            }
        }

        /// DLL imports
        #region RF utils
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 SendMessage(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.U4)] int Msg,
            IntPtr wParam,
            IntPtr lParam);
        #endregion

        #region ELOG

        /// internal data members.
        private static IntPtr handle;

        /// ELOG blocks.
        /// HelperReleaseString
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern void HelperReleaseString(IntPtr pStrToRelease);

        /// <summary>
        /// Frees wide strings returned by dtsl.dll. Each Rcmgr, Util and HelperGetLongPathName
        /// result below is passed here only after it has been copied into a managed string, because
        /// the pointer is unusable afterwards.
        /// </summary>
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern void HelperReleaseWstring(IntPtr pStrToRelease);

        /// <summary>
        /// Returns a native wide string, or zero; GetLongPathName below falls back to its input
        /// path when it gets zero.
        /// </summary>
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr HelperGetLongPathName(string shortPath);


        /// ElogConnect  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ElogConnectWrapper();

        /// <summary>
        /// Stores the ELOG session pointer in the shared static handle. The logging and retrieval
        /// methods below call it whenever handle is still zero, and a second call simply overwrites
        /// the stored value.
        /// </summary>
        public static void Connect()
        {
            handle = ElogConnectWrapper();
        }

        /// ElogDisconnect  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern int ElogDisconnectWrapper(IntPtr handle);

        /// <summary>
        /// Returns 0 without any native call when no session was ever opened; otherwise it returns
        /// the native disconnect status. The field keeps its value after this call.
        /// </summary>
        public static int Disconnect()
        {
            if (handle == IntPtr.Zero)
            {
                return 0;
            }
            return ElogDisconnectWrapper(handle);
        }

        /// ElogLog  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern int ElogLogWrapper(IntPtr handle, elog_serverity_t serverity, comp_id_t comp_id, char[] message);

        /// <summary>
        /// Connects on first use, then appends an explicit null terminator, because a char[]
        /// argument is marshalled as a bare array with no terminator of its own. The native return
        /// code is passed straight back.
        /// </summary>
        public static int Log(elog_serverity_t serverity, comp_id_t compID, string message)
        {
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            return ElogLogWrapper(handle, serverity, compID, (message + "\0").ToCharArray());
        }
        /// Used for logging DPM related exceptions

        public static ResultCode LogDpmException(Exception ex)
        {
            // This error message indicats the disconnection of the session with DSS
            if(ex.Message.IndexOf("External component has thrown an exception") > -1)
            {
                // Only an exception whose message contains the phrase above takes this branch. The
                // message box is modal, so the calling thread waits until the user dismisses it,
                // and this case is not written to ELOG.
                System.Windows.Forms.MessageBox.Show("This session is disconnected, please try to connect again.");
                return ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR;
            }
            // Every other exception is logged and mapped to DPMC_RC_UNKNOWN. Every DPMC wrapper's
            // catch block therefore returns one of these two codes.
            LogException(ex);

            return ResultCode.DPMC_RC_UNKNOWN;
        }
        /// Used to log general exception in the UI.
        public static int LogException(Exception ex)
        {
            // Uses the same lazy-connect rule as Log, so an exception can be logged before
            // anything else has opened the session.
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            // The GUI_ERR_EXCEPTION resource text is resolved through the single-argument
            // RcmgrGetstring overload and used as a format string, with {0} set to the message and
            // {1} to the stack trace. string.Format throws FormatException if that text uses an
            // index above 1.
            string message = string.Format(RcmgrGetstring("GUI_ERR_EXCEPTION"), ex.Message, ex.StackTrace);
            // Written as ELOG_ERROR under COMP_SOLTERO whatever code raised the exception, with
            // the same explicit terminator as Log.
            return ElogLogWrapper(handle, elog_serverity_t.ELOG_ERROR, comp_id_t.COMP_SOLTERO, (message + "\0").ToCharArray());
        }

        /// ElogSendEmail  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern int ElogSendEmail(IntPtr handle, string subject, string message);

        /// <summary>
        /// Subject and body go as plain string parameters, which the marshaller null-terminates
        /// itself, so no manual terminator is added here.
        /// </summary>
        public static int SendEmail(string subject, string message)
        {
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            return ElogSendEmail(handle, subject, message);
        }

        /// ElogSendHome  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern int ElogSendHome(IntPtr handle, string filter);

        /// <summary>
        /// Same lazy connect as SendEmail; the filter string passes through unchanged and the
        /// native status is returned.
        /// </summary>
        public static int SendHome(string filter)
        {
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            return ElogSendHome(handle, filter);
        }

        /// ElogRetrieveOperationData
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ElogRetrieveOperationDataWrapper(
                                        IntPtr handle, 
                                        string filter,
                                        [In, Out] IntPtr lastRetrieveTime,
                                        [In, Out] IntPtr count);

        /// <summary>
        /// Takes back the pointer array from ElogRetrieveOperationDataWrapper together with the
        /// count that call reported.
        /// </summary>
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern void ElogReleaseOperationData(IntPtr pObjs, int nObjs);

        /// <summary>
        /// Value carried between calls: it is written into the in/out cell before each retrieval
        /// and replaced by what the native call writes back, so the next call continues from there.
        /// bRefresh sets it back to 0.
        /// </summary>
        private static int lastRetrieveOperationTime = 0;
        /// <summary>
        /// Clears list, then adds one OperationData for each non-null record pointer and returns
        /// the count the native side reported, which can exceed list.Count. Example: blockSize 50,
        /// native count 3, entries [p1, zero, p3]; the list gets two items and the method returns
        /// 3.
        /// </summary>
        public static int GetOperationDatas(string filter, ref List<OperationData> list, int blockSize, bool bRefresh)
        {
            list.Clear();
            if(blockSize == -1)
            {
                // -1 means no practical limit; the cap 2100000000 stays just below Int32.MaxValue
                // (2147483647).
                blockSize = 2100000000;
            }
            int getCount = 0;
            if(bRefresh)
            {
                lastRetrieveOperationTime = 0;
            }
            // Two 4-byte cells carry in/out values. The first takes the stored value in and brings
            // the updated one back; the second takes the block size in and brings back the number
            // of entries actually returned.
            IntPtr lastTimePtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32)));
            IntPtr dataCountPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32)));
            Marshal.WriteInt32(lastTimePtr, lastRetrieveOperationTime);
            Marshal.WriteInt32(dataCountPtr, blockSize);
            // Connect runs after the cells are written but before the native call, so the
            // retrieval is never issued with a zero handle unless Connect itself stored zero.
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            IntPtr pointerArray = ElogRetrieveOperationDataWrapper(handle, filter, lastTimePtr, dataCountPtr);
            // Both values are read back before the cells are freed, because reading after
            // FreeCoTaskMem would touch released memory.
            lastRetrieveOperationTime = Marshal.ReadInt32(lastTimePtr);
            getCount = Marshal.ReadInt32(dataCountPtr);
            Marshal.FreeCoTaskMem(lastTimePtr);
            Marshal.FreeCoTaskMem(dataCountPtr);

            IntPtr item = pointerArray;
            int index = 0;
            // The result is an array of getCount pointer-sized entries. A zero array pointer skips
            // the loop entirely, and index keeps the walk within the reported count.
            while (item != IntPtr.Zero && index < getCount)
            {
                IntPtr recordPtr = Marshal.ReadIntPtr(item);
                // The walk moves on before a null entry is passed over.
                item = item + Marshal.SizeOf(typeof(IntPtr));
                index++;
                if (recordPtr == IntPtr.Zero)
                {
                    continue;
                }
                OperationData data = new OperationData();
                // PtrToStructure with an object target copies the native record into the fields of
                // an existing class instance. The managed copy stays valid after the native memory
                // is released below.
                Marshal.PtrToStructure(recordPtr, data);

                list.Add(data);
            }

            // The array is released only after every entry has been copied, and the count read
            // back from the native call is handed over with it.
            ElogReleaseOperationData(pointerArray, getCount);
            return getCount;
        }
        /// ElogRetrieveEventData
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ElogRetrieveEventDataWrapper(
                                        IntPtr handle, 
                                        string filter,
                                        [In, Out] IntPtr lastRetrieveTime,
                                        [In, Out] IntPtr count);

        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern void ElogReleaseEventData(IntPtr pObjs, int nObjs);

        /// <summary>
        /// Separate value from lastRetrieveOperationTime, so operation and event retrievals advance
        /// independently of each other.
        /// </summary>
        private static int lastRetrieveEventTime = 0;
        /// <summary>
        /// Mirrors GetOperationDatas step for step: bRefresh resets lastRetrieveEventTime, a
        /// blockSize of -1 lifts the limit, and zero entries are counted but not added. The native
        /// count is returned.
        /// </summary>
        public static int GetEventDatas(string filter, ref List<EventData> list, int blockSize, bool bRefresh)
        {
            list.Clear();
            if (blockSize == -1)
            {
                blockSize = 2100000000;
            }
            int getCount = 0;
            if (bRefresh)
            {
                lastRetrieveEventTime = 0;
            }
            IntPtr lastTimePtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32)));
            IntPtr dataCountPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32)));
            Marshal.WriteInt32(lastTimePtr, lastRetrieveEventTime);
            Marshal.WriteInt32(dataCountPtr, blockSize);
            if (handle == IntPtr.Zero)
            {
                Connect();
            }
            IntPtr pointerArray = ElogRetrieveEventDataWrapper(handle, filter, lastTimePtr, dataCountPtr);
            lastRetrieveEventTime = Marshal.ReadInt32(lastTimePtr);
            getCount = Marshal.ReadInt32(dataCountPtr);
            Marshal.FreeCoTaskMem(lastTimePtr);
            Marshal.FreeCoTaskMem(dataCountPtr);

            IntPtr item = pointerArray;
            int index = 0;
            while (item != IntPtr.Zero && index < getCount)
            {
                IntPtr recordPtr = Marshal.ReadIntPtr(item);
                // The walk moves on before a null entry is passed over.
                item = item + Marshal.SizeOf(typeof(IntPtr));
                index++;
                if (recordPtr == IntPtr.Zero)
                {
                    continue;
                }
                EventData data = new EventData();
                Marshal.PtrToStructure(recordPtr, data);

                list.Add(data);
            }

            // Release happens after the copy loop with the reported count, matching the retrieval
            // call above.
            ElogReleaseEventData(pointerArray, getCount);
            return getCount;
        }
        #endregion

        /// <summary>
        /// Get the long name of the last element of a short path
        /// </summary>
        /// <param name="shortPath"></param>
        /// <returns></returns>
        public static string GetLongPathName(string shortPath)
        {
            // Starts from the input, so when the native helper returns zero the last element of
            // the original path is still produced.
            string LongName = shortPath;

            IntPtr data = HelperGetLongPathName(shortPath);
            if (data != IntPtr.Zero)
            {
                // The native string is copied before it is released; LongName never refers to
                // native memory.
                LongName = Marshal.PtrToStringAuto(data);
                HelperReleaseWstring(data);
            }

            // Only the text after the last backslash is kept. A name with no backslash is returned
            // whole, and a path ending in a backslash yields an empty string.
            int index = LongName.LastIndexOf("\\");
            if (index <= -1)
            {
                return LongName;
            }
            // Length - index - 1 is exactly the number of characters after the separator. For
            // example, in "C:\Dir\Name" index is 6, the length is 11, and 4 characters ("Name")
            // are taken.
            LongName = LongName.Substring(index + 1, LongName.Length - index - 1);
            return LongName;
        }
        
        /// Resource Manager  
        /// RcmgrInitialize  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern int RcmgrInitializeWrapper();
        /// <summary>
        /// Returns the native status unchanged; ResourcesManagerUninit is the matching teardown
        /// call.
        /// </summary>
        public static int ResourcesManagerInit()
        {
            return RcmgrInitializeWrapper();
        }

        /// RcmgrGetString  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr RcmgrGetString(
                                        string strComponent,
                                        string strID);

        /// <summary>
        /// Looks a string up by component and id, converts literal backslash-n sequences into real
        /// newlines, then frees the native copy. The release comes after ReplaceLineFree has worked
        /// on the managed copy.
        /// </summary>
        public static string RcmgrGetstring(string strComponent, string strID)
        {
            IntPtr pStr = RcmgrGetString(strComponent, strID);
            string rstStr = Marshal.PtrToStringAuto(pStr);
            rstStr = ReplaceLineFree(rstStr);
            HelperReleaseWstring(pStr);
            return rstStr.ToString();
        }

        /// RcmgrGetErrorStringByID  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr RcmgrGetErrorStringByID(string strID);

        /// <summary>
        /// Overload used by LogException: resolves an error string by id through
        /// RcmgrGetErrorStringByID, with the same newline conversion and release order as above.
        /// </summary>
        public static string RcmgrGetstring(string strID)
        {
            IntPtr pStr = RcmgrGetErrorStringByID(strID);
            string rstStr = Marshal.PtrToStringAuto(pStr);
            rstStr = ReplaceLineFree(rstStr);
            HelperReleaseWstring(pStr);
            return rstStr.ToString();
        }

        /// RcmgrGetErrorStringByCode  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr RcmgrGetErrorStringByCode(UInt32 errorCode);
        /// <summary>
        /// Overload keyed by a numeric error code, which is passed by value; the result is handled
        /// like the other two overloads.
        /// </summary>
        public static string RcmgrGetstring(UInt32 errorCode)
        {
            IntPtr pStr = RcmgrGetErrorStringByCode(errorCode);
            string rstStr = Marshal.PtrToStringAuto(pStr);
            rstStr = ReplaceLineFree(rstStr);
            HelperReleaseWstring(pStr); 
            return rstStr.ToString();
        }
        /// <summary>
        /// Handle string with "\\n"
        /// </summary>
        /// <param name="oldString"></param>
        /// <returns></returns>
        public static string ReplaceLineFree(string oldString)
        {
            // Replaces each two-character sequence of a backslash and n with a real newline
            // character. Input without that sequence is returned as the same instance. Example:
            // the text Line1, backslash, n, Line2 splits into ["Line1", "Line2"] and is joined
            // back with one newline.
            string resultStr = "";
            if (oldString.IndexOf("\\n") == -1)
            {
                return oldString;
            }
            // StringSplitOptions.None keeps empty pieces, so repeated or trailing sequences still
            // become newlines. For example, "A" followed by two sequences gives ["A", "", ""] and
            // then A with two newlines.
            string[] strArray = oldString.Split(new string[] { "\\n" }, StringSplitOptions.None);
            int i = 0;
            for (i = 0; i < strArray.Length - 1; i++)
            {
                resultStr += strArray[i] + "\n";
            }
            // After the loop, i equals Length - 1, so the final piece is appended without a
            // trailing newline.
            resultStr += strArray[i];
            return resultStr;
        } 
        
        /// RcmgrUninitialize  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern int RcmgrUninitializeWrapper();
        /// <summary>
        /// Returns the native teardown status unchanged.
        /// </summary>
        public static int ResourcesManagerUninit()
        {
            return RcmgrUninitializeWrapper();
        }

        /// NamePipeClient  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr UtilNpipeClient(char[] pipeId, char[] message,[In, Out] IntPtr pResult);

        /// <summary>
        /// 通过npipe向dtmgr发送请求
        /// </summary>
        /// <param name="taskString">请求信息</param>
        /// <param name="result">返回结果</param>
        /// <returns></returns>
        public static string NamePipeClient(string taskString, ref int result)
        {
            // Starts empty and is returned as is if anything in the try throws; result then keeps
            // whatever value the caller passed in.
            string sResponse = "";
            try
            {
                // Fixed pipe identifier. It and the task string are both sent as null-terminated
                // char arrays.
                string pipeId = "dorritec_dt.dtmgr";                

                // An int-sized cell receives the native status code; it is read into result before
                // the cell is freed.
                IntPtr pResult = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                IntPtr resultPtr = UtilNpipeClient((pipeId + "\0").ToCharArray(), (taskString + "\0").ToCharArray(), pResult);

                // The response is copied into a managed string before HelperReleaseWstring frees
                // the native buffer, because the pointer is invalid after the release.
                sResponse = Marshal.PtrToStringAuto(resultPtr);
                result = Marshal.ReadInt32(pResult);
                Marshal.FreeCoTaskMem(pResult);
                HelperReleaseWstring(resultPtr);//特殊释放
            }
            catch (Exception ex)
            {
                // Failures are logged through ELOG instead of being rethrown, so callers only see
                // the empty response.
                LogException(ex);
            }
            return sResponse;
        }

        /// UtilRaiseUserPrivileges  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern int UtilRaiseUserPrivilegesWrapper(IntPtr pOriginalState, IntPtr pNewState);
        /// <summary>
        /// Passes both state pointers through untouched. This wrapper allocates nothing for them,
        /// so the caller supplies whatever they point to.
        /// </summary>
        public static int RaiseUserPrivileges(IntPtr pOriginalState, IntPtr pNewState)
        {
            return UtilRaiseUserPrivilegesWrapper(pOriginalState, pNewState);
        }

        /// UtilCreateTask  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr UtilCreateTask(
                                            char[] dtcmd,
                                            char[] task_info_xml,
                                            [In, Out] IntPtr pResult);

        /// <summary>
        /// Builds the dtcmd.exe path from Helpers.ExecutablePath and sends it with the task XML.
        /// The native text response is returned and its status is written to result; if an
        /// exception is thrown, the method returns an empty string and leaves result unchanged.
        /// </summary>
        public static string CreateTask(string taskInfoXml, ref int result)
        {
            string resultCsv = "";
            try
            {
                // Set the command line of dtcmd.exe 
                string dtcmd = Helpers.ExecutablePath + "\\dtcmd.exe";

                IntPtr pResult = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                // Both arguments get explicit terminators because char[] parameters are marshalled
                // as bare arrays.
                IntPtr resultPtr = UtilCreateTask((dtcmd + "\0").ToCharArray(), (taskInfoXml + "\0").ToCharArray(), pResult);

                resultCsv = Marshal.PtrToStringAuto(resultPtr);
                result = Marshal.ReadInt32(pResult);
                Marshal.FreeCoTaskMem(pResult);
                HelperReleaseWstring(resultPtr);//特殊释放
                
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return resultCsv;
        }
       
        /// UtilKillTask  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr UtilKillTask(
                                            char[] dtcmd,
                                            char[] task_id,
                                            [In, Out] IntPtr pResult);
        /// <summary>
        /// Same shape as CreateTask, but with a task id in place of the XML; the same
        /// copy-then-release order and exception handling apply.
        /// </summary>
        public static string KillTask(string taskid, ref int result)
        {
            string resultCsv = "";
            try
            {
                string dtcmd = Helpers.ExecutablePath + "\\dtcmd.exe";

                IntPtr pResult = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                IntPtr resultPtr = UtilKillTask((dtcmd + "\0").ToCharArray(), (taskid + "\0").ToCharArray(), pResult);

                resultCsv = Marshal.PtrToStringAuto(resultPtr);
                result = Marshal.ReadInt32(pResult);
                Marshal.FreeCoTaskMem(pResult);
                HelperReleaseWstring(resultPtr);//特殊释放
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return resultCsv;
        }

        /// UtilResumeTask  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr UtilResumeTask(
                                            char[] task_id,
                                            [In, Out] IntPtr pResult);
        /// <summary>
        /// Unlike CreateTask and KillTask, passes no dtcmd.exe path, only the terminated task id
        /// and the status cell.
        /// </summary>
        public static string ResumeTask(string taskid, ref int result)
        {
            string resultCsv = "";
            try
            {
                IntPtr pResult = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                IntPtr resultPtr = UtilResumeTask((taskid + "\0").ToCharArray(), pResult);

                resultCsv = Marshal.PtrToStringAuto(resultPtr);
                result = Marshal.ReadInt32(pResult);
                Marshal.FreeCoTaskMem(pResult);
                HelperReleaseWstring(resultPtr);//特殊释放
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return resultCsv;
        }

        /// UtilEstimateRAMRequirement  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        private static extern int UtilEstimateRAMRequirement(
                                            char[] task_info_xml,
                                            bool bShowDlg);
        public static int EstimateRAMRequirement(string taskInfoXml, bool bShowDlg)
        {
            // -2 is what callers get when the native call throws; otherwise the native return
            // value passes through unchanged.
            int nCluster = -2;
            try
            {
                // bShowDlg is marshalled as a 4-byte Win32 BOOL, the P/Invoke default for bool
                // parameters.
                nCluster = UtilEstimateRAMRequirement((taskInfoXml + "\0").ToCharArray(), bShowDlg);
            }
            catch(Exception ex)
            {
                LogException(ex);
            }
            return nCluster;
        }

        

        /// <summary>
        /// Makes no native call and returns a new empty list on each call.
        /// </summary>
        public static List<PropertyItem> GetPropertyList()
        {
            return new List<PropertyItem>();
        }


        /// DtlicClientValidateActkeyDate  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern int DtlicClientValidateActkeyDateWrapper();

        /// <summary>
        /// A plain enum cast with no range check, so a native code not listed in LicStatus becomes
        /// an enum value without a name.
        /// </summary>
        public static LicStatus ValidateKey()
        {
            return (LicStatus)DtlicClientValidateActkeyDateWrapper();
        }

        /// DtlicClientGetExpirationDate  
        [DllImport("dtsl.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 DtlicClientGetExpirationDateWrapper();

        /// <summary>
        /// Returns the native UInt32 unchanged.
        /// </summary>
        public static UInt32 ExpirationDate()
        {
            return DtlicClientGetExpirationDateWrapper();
        }

        /// DtlicClientGetCid 
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr DtlicClientGetCid();
        /// <summary>
        /// Uses the ANSI conversion to match the CharSet.Ansi import, and frees the result with
        /// HelperReleaseString rather than the wide-string release used for Unicode results.
        /// </summary>
        public static string GetContract()
        {
            IntPtr pCont = DtlicClientGetCid();
            string cont = Marshal.PtrToStringAnsi(pCont);
            HelperReleaseString(pCont);
            return cont;
        }

        /// DtlicClientSaveCid  
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern void DtlicClientSaveCid(string cid);
        /// <summary>
        /// Passes the id through as an ANSI string parameter; there is no return value.
        /// </summary>
        public static void SaveContract(string cid)
        {
            DtlicClientSaveCid(cid);
        }

        /// DtlicClientSetSchemeID  
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern void DtlicClientSetSchemeID(int schemeID);
        /// <summary>
        /// Passes the int through by value.
        /// </summary>
        public static void SetSchemeID(int schemeID)
        {
            DtlicClientSetSchemeID(schemeID);
        }

        /// DtlicClientMakeActPackage  
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern int DtlicClientMakeActPackage(string contractID);
        /// <summary>
        /// Returns the native status for the given contract id unchanged.
        /// </summary>
        public static int MakeActiveKey(string contractID)
        {
            return DtlicClientMakeActPackage(contractID);
        }

        /// DtlicEncript  
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr DtlicEncript(string str);

        /// <summary>
        /// Follows the same copy-then-release pattern as GetContract for the ANSI string the native
        /// call returns.
        /// </summary>
        public static string Encript(string str)
        {
            IntPtr pCont = DtlicEncript(str);
            string cont = Marshal.PtrToStringAnsi(pCont);
            HelperReleaseString(pCont);
            return cont;
        }

        /// DtlicDecript  
        [DllImport("dtsl.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr DtlicDecript(string str);

        /// <summary>
        /// Same ANSI copy-then-release pattern as Encript.
        /// </summary>
        public static string Decript(string str)
        {
            IntPtr pCont = DtlicDecript(str);
            string cont = Marshal.PtrToStringAnsi(pCont);
            HelperReleaseString(pCont);
            return cont;
        }

        /// DtlicClientGetValueIntWrapper  
        [DllImport("dtsl.dll")]
        public static extern int DtlicClientGetValueIntWrapper(int id);

        /// <summary>
        /// This import declares no CharSet; the id passes by value and the int result is returned
        /// as is.
        /// </summary>
        public static int LicenseValueInt(int id)
        {
            return DtlicClientGetValueIntWrapper(id);
        }

        // DTPM OS Protection DPMC DTSL EXPORTS
        #region DPMC 

        private static string dpmServer = "";
        
        /// dpmc_connect  
        [DllImport("dpmc.dll", CharSet = CharSet.Ansi)]
        private static extern ResultCode dpmc_connect(
                                        char[] dpm_server_name,
                                        [In, Out] IntPtr dpmc_handle);
        /// <summary>
        /// Records the server name in dpmServer before connecting, whether or not the connection
        /// succeeds. dpmcHandle is written only on DPMC_RC_NO_ERR, so a failure leaves the caller's
        /// value as it was.
        /// </summary>
        public static ResultCode DpmcConnect(string dpm_server_name, ref IntPtr dpmcHandle)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                // A pointer-sized cell receives the native connection handle; it is freed after
                // the read.
                IntPtr ptrDPMcHandle = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
                dpmServer = dpm_server_name;

                rc = dpmc_connect((dpm_server_name + "\0").ToCharArray(), ptrDPMcHandle);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    dpmcHandle = Marshal.ReadIntPtr(ptrDPMcHandle);
                }
                Marshal.FreeCoTaskMem(ptrDPMcHandle);
            }
            catch (Exception ex)
            {
                // An exception anywhere in the try, including in the marshalling calls, becomes
                // the code chosen by LogDpmException.
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_disconnect  
        [DllImport("dpmc.dll", CharSet = CharSet.Unicode)]
        private static extern ResultCode dpmc_disconnect(IntPtr dpmc_handle);
        /// <summary>
        /// Treats a zero handle as no connection and reports success without calling native code.
        /// </summary>
        public static ResultCode DpmcDisconnect(IntPtr dpmc_handle)
        {
            if (dpmc_handle == IntPtr.Zero)
            {
                return ResultCode.DPMC_RC_NO_ERR;
            }

            return dpmc_disconnect(dpmc_handle);
        }

        /// dpmc2_refresh
        [DllImport("dpmc.dll", CharSet = CharSet.Unicode)]
        private static extern ResultCode dpmc2_refresh(IntPtr dpmc_handle);
        /// <summary>
        /// Passes the handle straight through; unlike DpmcDisconnect, there is no zero check.
        /// </summary>
        public static ResultCode DpmcRefresh(IntPtr dpmc_handle)
        {
            return dpmc2_refresh(dpmc_handle);
        }

        /// dpmc_get_machine_list  
        [DllImport("dpmc.dll", CharSet = CharSet.Unicode)]
        private static extern ResultCode dpmc_get_machine_list(
                                        IntPtr dpmc_handle,
                                        [In, Out] IntPtr count,
                                        [In, Out] IntPtr machines);
        /// <summary>
        /// Appends to machine_list without clearing it first. The native call fills a count cell
        /// and a cell holding a pointer to a contiguous record array. Each record is copied in
        /// order, and the array goes to dpmc_clean_machine_list only when the call succeeded.
        /// </summary>
        public static ResultCode DpmcGetMachineList(IntPtr dpmc_handle, ref List<DpmcRefhandleName> machine_list)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                IntPtr pCount = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                IntPtr pmachines = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                rc = dpmc_get_machine_list(dpmc_handle, pCount, pmachines);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    // The count is read as a 16-bit value, matching DpmcGetDsList and the Int16
                    // count of the version list.
                    int nCount = Marshal.ReadInt16(pCount);
                    IntPtr item = Marshal.ReadIntPtr(pmachines);
                    for (int i = 0; i < nCount; i++)
                    {
                        DpmcRefhandleName info = new DpmcRefhandleName();
                        Marshal.PtrToStructure(item, info);
                        machine_list.Add(info);
                        // Steps by the Marshal.SizeOf of the managed type, so the type's layout
                        // must match the native record size. For example, three 24-byte records
                        // are read at offsets 0, 24 and 48.
                        item = item + Marshal.SizeOf(typeof(DpmcRefhandleName));
                    }
                    // The array pointer is read again from the cell, so the start of the array is
                    // released rather than the advanced item pointer.
                    dpmc_clean_machine_list(Marshal.ReadIntPtr(pmachines));
                }
                Marshal.FreeCoTaskMem(pCount);
                Marshal.FreeCoTaskMem(pmachines);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_clean_machine_list  
        [DllImport("dpmc.dll", CharSet = CharSet.Unicode)]
        private static extern ResultCode dpmc_clean_machine_list(IntPtr pmachines);

        /// dpmc_get_ds_list  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_get_ds_list(
                                            IntPtr dpmc_h,
                                            int machine_handle,
                                            [In, Out] IntPtr count,
                                            [In, Out] IntPtr pdslist);
        /// <summary>
        /// Same walk as DpmcGetMachineList, but over DataSourceRefhandleName records for one
        /// machine handle; it appends to ds_list and releases the array through dpmc_clean_ds_list.
        /// </summary>
        public static ResultCode DpmcGetDsList(IntPtr dpmc_handle, int MachineHandle, ref List<DataSourceRefhandleName> ds_list)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                IntPtr pCount = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int16)));
                IntPtr pdslist = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                rc = dpmc_get_ds_list(dpmc_handle, MachineHandle, pCount, pdslist);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    int nCount = Marshal.ReadInt16(pCount);
                    IntPtr item = Marshal.ReadIntPtr(pdslist);
                    for (int i = 0; i < nCount; i++)
                    {
                        DataSourceRefhandleName info = new DataSourceRefhandleName();
                        Marshal.PtrToStructure(item, info);
                        ds_list.Add(info);
                        item = item + Marshal.SizeOf(typeof(DataSourceRefhandleName));
                    }
                    dpmc_clean_ds_list(Marshal.ReadIntPtr(pdslist));
                }
                Marshal.FreeCoTaskMem(pCount);
                Marshal.FreeCoTaskMem(pdslist);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_clean_ds_list  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_clean_ds_list(IntPtr pdslist);

        /// dpmc_get_ds_type  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_get_ds_type(
                                            IntPtr dpmc_h,
                                            int ds_handle,
                                            [In, Out] IntPtr typecode,
                                            [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder type_name);

        /// <summary>
        /// typeID and typeNname are set only on success. The StringBuilder is pre-sized to 256
        /// characters as the buffer the native side writes the wide type name into.
        /// </summary>
        public static ResultCode DpmcGetDsType(IntPtr dpmcHandle, int dsHandle, ref DpmcDsType typeID, ref string typeNname)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                IntPtr pTypeCode = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
                System.Text.StringBuilder typeName = new System.Text.StringBuilder(256);

                rc = dpmc_get_ds_type(dpmcHandle, dsHandle, pTypeCode, typeName);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    // The type code is read as 32 bits and cast to DpmcDsType.
                    typeID = (DpmcDsType)Marshal.ReadInt32(pTypeCode);
                    typeNname = typeName.ToString();
                }
                Marshal.FreeCoTaskMem(pTypeCode);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_get_version_list  
        /// 
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_get_version_list(
                                            IntPtr dpmc_h,
                                            int ds_handle,
                                            ref Int16 count,
                                            [In, Out] IntPtr pversionlist);

        /// <summary>
        /// Here the count comes back through a ref Int16 instead of an allocated cell; the record
        /// walk, appending and cleanup follow the other list methods.
        /// </summary>
        public static ResultCode DmpcGetVersionList(IntPtr dpmc_handle, int DsHandle, ref List<VersionRefhandleName> Version_list)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                Int16 nCount = 0;
                IntPtr pVersionlist = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                rc = dpmc_get_version_list(dpmc_handle, DsHandle, ref nCount, pVersionlist);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    IntPtr item = Marshal.ReadIntPtr(pVersionlist);
                    for (int i = 0; i < nCount; i++)
                    {
                        VersionRefhandleName info = new VersionRefhandleName();
                        Marshal.PtrToStructure(item, info);
                        Version_list.Add(info);
                        item = item + Marshal.SizeOf(typeof(VersionRefhandleName));
                    }

                    dpmc_clean_version_list(Marshal.ReadIntPtr(pVersionlist));
                }
                Marshal.FreeCoTaskMem(pVersionlist);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_clean_version_list  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_clean_version_list([In, Out] IntPtr pversionlist);

        /// dpmc_mount_version  
        ///
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mount_version(
                                            IntPtr dpmc_h,
                                            int ds_handle,
                                            int version_handle,
                                            [In, Out] IntPtr mp_handle);

        /// <summary>
        /// On success, mp_handle receives the mount handle taken by the file and root-path
        /// functions below; DmpcUnmountVersion releases it.
        /// </summary>
        public static ResultCode DmpcMountVersion(IntPtr dpmc_h, int ds_handle, int version_handle, ref IntPtr mp_handle)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                IntPtr ptrMpHandle = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                rc = dpmc_mount_version(dpmc_h, ds_handle, version_handle, ptrMpHandle);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    mp_handle = Marshal.ReadIntPtr(ptrMpHandle);
                }
                Marshal.FreeCoTaskMem(ptrMpHandle);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_unmount_version  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_unmount_version(IntPtr mp_handle);

        /// <summary>
        /// Takes the connection handle and a native root-path pointer instead of a mount handle.
        /// </summary>
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_unmount_version_byname(IntPtr dpmc_h, IntPtr mp_root_path);

        /// dpmc_mp_create_handle  
        [DllImport("dpmc.dll")]
        public static extern IntPtr dpmc_mp_create_handle(IntPtr mp_root_path);

        /// dpmc_mp_get_root_path  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_get_root_path(IntPtr mp_handle, ref IntPtr root_path, ref Int16 root_path_len);

        /// dpmc_mp_clean_root_path  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_clean_root_path(IntPtr root_path);

        /// dpmc_mp_file_open  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_open(
                                            IntPtr mp_handle,
                                            IntPtr parent_file_handle,
                                            [MarshalAs(UnmanagedType.LPWStr)] string child_path,
                                            [In, Out] IntPtr fh);

        /// dpmc_mp_file_close  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_close(IntPtr mp_handle, IntPtr fh);

        /// dpmc_mp_file_getattr  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_getattr(IntPtr fh, ref DpmcFileAttr file_attr);

        /// dpmc_mp_file_getpath  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_getpath(IntPtr fh, [In, Out] ref IntPtr filepath, ref Int16 pathlen);

        /// dpmc_mp_file_cleanpath  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_cleanpath(IntPtr filepath);

        /// dpmc_mp_file_getfirst  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_getfirst(IntPtr fh, [In, Out] IntPtr file_attr);

        /// dpmc_mp_file_getnext  
        [DllImport("dpmc.dll")]
        public static extern ResultCode dpmc_mp_file_getnext(IntPtr fh, [In, Out] IntPtr file_attr);
        /// <summary>
        /// Opens parentPath under the handle passed in fh, replaces fh with the opened directory
        /// handle, and appends one DpmcFileInfo per child found by getfirst and getnext.
        /// Enumeration stops at the first code other than success, and the result is then reported
        /// as success. With bCloseHandle, the directory handle is closed and the close result
        /// returned; otherwise fh stays open for the caller.
        /// </summary>
        public static ResultCode DmpcFileGetRootChildren(
                                        IntPtr mp_Handle,
                                        string parentPath,
                                        ref List<DpmcFileInfo> ListFAtt,
                                        ref IntPtr fh,
                                        bool bCloseHandle,
                                        bool bFetchPath)
        {
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                // The incoming fh is kept as the parent for the open, because DmpcOpenFile
                // overwrites fh with the new handle.
                IntPtr hFileRoot = fh;

                rc = DmpcOpenFile(mp_Handle, hFileRoot, parentPath, ref fh);
                if (rc != ResultCode.DPMC_RC_NO_ERR)
                {
                    // If the open fails, the list is untouched and fh keeps its incoming value,
                    // since DmpcOpenFile writes only on success.
                    return rc;
                }
                
                // Child paths are built by appending the name after a backslash. For example,
                // parentPath "\Data" with child "a.txt" gives "\Data\a.txt"; with bFetchPath the
                // result is "\a.txt" whatever the parent.
                parentPath = parentPath + "\\";

                IntPtr pFileAttr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(DpmcFileAttr)));

                DpmcFileAttr fAttr = new DpmcFileAttr();
                DpmcFileInfo fInfo = new DpmcFileInfo();

                // getfirst writes into unmanaged memory, which is then copied into fAttr. If it
                // fails, nothing is listed and its code is returned, unless the close result
                // replaces it.
                rc = dpmc_mp_file_getfirst(fh, pFileAttr);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    Marshal.PtrToStructure(pFileAttr, fAttr);
                    fInfo.attr = fAttr.attr;
                    fInfo.name = fAttr.name;
                    if(bFetchPath)
                    {
                        fInfo.path = @"\" + fInfo.name;
                    }
                    else
                    {
                        fInfo.path = parentPath + fInfo.name;
                    }

                    ListFAtt.Add(fInfo);

                    while (true)
                    {
                        // Later entries go through DmpcFileGetNext, which allocates and frees its
                        // own attribute buffer on each call.
                        rc = DmpcFileGetNext(fh, ref fAttr);
                        if (rc != ResultCode.DPMC_RC_NO_ERR)
                        {
                            break;
                        }
                        // Each later entry gets a new DpmcFileInfo, so list items never share one
                        // object.
                        DpmcFileInfo tmpFI = new DpmcFileInfo();

                        tmpFI.attr = fAttr.attr;
                        tmpFI.name = fAttr.name;
                        if (bFetchPath)
                        {
                            tmpFI.path = @"\" + tmpFI.name;
                        }
                        else
                        {
                            tmpFI.path = parentPath + tmpFI.name;
                        }

                        ListFAtt.Add(tmpFI);
                    }

                    // No more file so return "DPMC_RC_END_OF_OBJECT" but we return DPMC_RC_NO_ERROR 
                    rc = ResultCode.DPMC_RC_NO_ERR;
                }
                // The attribute buffer is freed whether or not getfirst succeeded.
                Marshal.FreeCoTaskMem(pFileAttr);

                if (bCloseHandle)
                {
                    // The close result replaces the enumeration result, so a successful listing
                    // followed by a failed close reports the close failure.
                    rc = DmpcCloseFile(mp_Handle, fh);
                }
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// dpmc_restore  
        [DllImport("dpmc.dll", CharSet = CharSet.Unicode)]
        public static extern ResultCode dpmc_restore(
                                            char[] root_path,
                                            char[] task_info_xml,
                                            char[] dtprog_path,
                                            Int32 is_post_restore);
        /// <summary>
        /// This funciton launch Data Transfer for restore.
        /// </summary>
        /// <param name="rootPath"></param>
        /// <param name="taskInfoXml"></param>
        /// <param name="isNoRecovery"></param>
        /// <returns></returns>
        public static ResultCode DpmcRestore(string rootPath, string taskInfoXml, bool isNoRecovery)
        {
            // Success is returned as the native code; any exception is mapped by LogDpmException.
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                // The dtprog.exe path is taken from Helpers.ExecutablePath. It goes with the root
                // path and task XML as terminated char arrays, and isNoRecovery becomes the Int32
                // flag 1 or 0.
                string dtprogPath = Helpers.ExecutablePath + "\\dtprog.exe";
                rc = dpmc_restore((rootPath + "\0").ToCharArray(), (taskInfoXml + "\0").ToCharArray(), (dtprogPath + "\0").ToCharArray(), isNoRecovery ? 1 : 0);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }


        /// <summary>
        /// This function is used to close the file handle.
        /// </summary>
        /// <param name="mp_handle"></param>
        /// <param name="FileHandle"></param>
        /// <returns></returns>
        public static ResultCode DmpcCloseFile(IntPtr mp_handle, IntPtr FileHandle)
        {
            // Returns the native close status unchanged; there is no zero check on either handle.
            return dpmc_mp_file_close(mp_handle, FileHandle);
        }


        /// <summary>
        /// This function is used to open the file by name.
        /// </summary>
        /// <param name="mp_Handle"></param>
        /// <param name="Parent_File_Handle"></param>
        /// <param name="ChildPath"></param>
        /// <param name="FileHandle"></param>
        /// <returns></returns>
        public static ResultCode DmpcOpenFile(IntPtr mp_Handle, IntPtr Parent_File_Handle, string ChildPath, ref IntPtr FileHandle)
        {
            // FileHandle is written only on success. ChildPath is marshalled as LPWStr by the
            // import, so no manual terminator is needed here.
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                IntPtr ptrFileHandle = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
                rc = dpmc_mp_file_open(mp_Handle, Parent_File_Handle, ChildPath, ptrFileHandle);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    FileHandle = Marshal.ReadIntPtr(ptrFileHandle);
                }
                Marshal.FreeCoTaskMem(ptrFileHandle);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// <summary>
        /// Open this file handle to get the next file.
        /// </summary>
        /// <param name="FAtt"></param>
        /// <param name="fh"></param>
        /// <returns></returns> 
        public static ResultCode DmpcFileGetNext(IntPtr fh, ref DpmcFileAttr FAtt)
        {
            // Allocates and frees a fresh unmanaged attribute buffer on every call. FAtt gets a
            // new object only on success, so when enumeration ends the caller's last record stays
            // in place.
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                IntPtr ptrFileAttr;
                ptrFileAttr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(DpmcFileAttr)));

                rc = dpmc_mp_file_getnext(fh, ptrFileAttr);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    FAtt = new DpmcFileAttr();
                    Marshal.PtrToStructure(ptrFileAttr, FAtt);
                }
                Marshal.FreeCoTaskMem(ptrFileAttr);
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// <summary>
        /// This function is used to unmount this DpmcRefHandle.
        /// </summary>
        /// <param name="mp_handle"></param>
        /// <returns></returns>
        public static ResultCode DmpcUnmountVersion(IntPtr mp_handle)
        {
            // Returns the native unmount status unchanged.
            return dpmc_unmount_version(mp_handle);
        }

        /// <summary>
        /// This function is used to get complete path by giving its name and fileHandle.
        /// </summary>
        /// <param name="mp_handle"></param>
        /// <param name="fileHandle"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string FetchPath(IntPtr mp_handle, IntPtr fileHandle, string name)
        {
            // Opens name relative to fileHandle, reads its full path, and closes the opened handle
            // again. Returns an empty string if the open fails; otherwise it returns whatever
            // DmpcFileGetPath produced, whose status code is not checked here.
            string filePath = "";
            short pathLength = 0;
            IntPtr destHandle = IntPtr.Zero;
            ResultCode rc = DmpcOpenFile(mp_handle, fileHandle, name, ref destHandle);
            if (rc != ResultCode.DPMC_RC_NO_ERR)
            {
                return filePath;
            }

            DmpcFileGetPath(destHandle, ref filePath, ref pathLength);
            DmpcCloseFile(mp_handle, destHandle);
            return filePath;
        }
        /// <summary>
        /// This function is used to get complete path by fileHandle directly.
        /// </summary>
        /// <param name="fileHandle"></param>
        /// <param name="filePath"></param>
        /// <param name="pathLength"></param>
        /// <returns></returns>
        public static ResultCode DmpcFileGetPath(IntPtr fileHandle, ref string filePath, ref short pathLength)
        {
            // filePathPtr receives a pointer to a native string, which is copied into filePath on
            // success.
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;

            try
            {
                IntPtr filePathPtr = IntPtr.Zero;
                rc = dpmc_mp_file_getpath(fileHandle, ref filePathPtr, ref pathLength);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    filePath = Marshal.PtrToStringAuto(filePathPtr);
                    // The native path is released only when the reported length is positive.
                    if (pathLength > 0)
                    {
                        dpmc_mp_file_cleanpath(filePathPtr);
                    }
                }
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }

        /// <summary>
        /// This function is used to get the root path of this mount handle.
        /// </summary>
        /// <param name="mpHandle"></param>
        /// <param name="rootPath"></param>
        /// <returns></returns>
        public static ResultCode DmpcGetRootPath(IntPtr mpHandle, ref string rootPath)
        {
            // rootPath is cleared up front, so a failed call leaves it empty rather than holding
            // an earlier value.
            ResultCode rc = ResultCode.DPMC_RC_NO_ERR;
            try
            {
                IntPtr rootPathPtr = IntPtr.Zero;
                short rootPathLength = 0x00;
                rootPath = "";
                rc = dpmc_mp_get_root_path(mpHandle, ref rootPathPtr, ref rootPathLength);
                if (rc == ResultCode.DPMC_RC_NO_ERR)
                {
                    // The copy runs up to the null terminator rather than being sized by the
                    // reported length, and the native string is released right after it.
                    rootPath = Marshal.PtrToStringAuto(rootPathPtr);
                    int length = rootPath.Length;
                    dpmc_mp_clean_root_path(rootPathPtr);
                }
            }
            catch (Exception ex)
            {
                rc = LogDpmException(ex);
            }
            return rc;
        }
        #endregion
    }
}
