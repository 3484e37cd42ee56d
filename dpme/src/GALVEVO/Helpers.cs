/*
 * Static helpers for the GUI: they locate the program data, executable and product data folders,
 * trim a path to an existing folder, turn Unix-epoch seconds into local time text, and map numeric
 * event-log codes for task status, operation type, component and severity to display strings and
 * colors. They also find another instance of this program in the same session and bring its window
 * forward through user32 calls, decide from the command line and the configuration whether to show
 * the window, and check for administrator membership. The two operation-type labels come from the
 * CppWraper resource table when the class is first used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Drawing;
using System.Windows.Forms;

namespace GALVEVO
{
    public class Helpers
    {
        /// <summary>
        /// An exception from this lookup surfaces as TypeInitializationException on every use of
        /// Helpers.
        /// </summary>
        static String OpTypeBeam = CppWraper.RcmgrGetstring("GUI", "STR_GUI_BEAM");
        static String OpTypeProject = CppWraper.RcmgrGetstring("GUI", "STR_GUI_PROJECT");

        [DllImport("user32.dll", EntryPoint = "ShowWindow", CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "IsIconic", CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 IsIconic(IntPtr hWnd);

        /// <summary>
        /// Win32 ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        public static string ProgramDataPath
        {
            get
            {
                // Empty when the system has no such folder, which ProductDataPath checks.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        public static String ExecutablePath
        {
            get
            {
                return Path.GetDirectoryName(Application.ExecutablePath);
            }
        }

        public static bool IsdBeamerDPMInstalled()
        {
            // Program Files as seen by this process, so a 32-bit process on 64-bit Windows gets
            // the x86 folder; only the existence of the fixed executable path below it is tested.
            string strBinPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            strBinPath += string.Format("\\{0}\\{1}\\{2}", DTOEM.OEMConstants.VERS_COMPANYNAME_SHORT_STR, "dBeamerDPM", "dpme2.exe");
            bool bInstalled = false;

            if (File.Exists(strBinPath))
            {
                bInstalled = true;
            }

            return bInstalled;


        }
        public static String ProductDataPath
        {
            get
            {
                // Both branches end with a backslash, so callers can append a file name directly;
                // e.g. C:\ProgramData becomes C:\ProgramData\<short company>\<short product>\.
                String dir = ProgramDataPath;
                if (dir.Length == 0)
                {
                    dir = ExecutablePath + @"\";
                }
                else
                {
                    dir += String.Format("\\{0}\\{1}\\",
                         DTOEM.OEMConstants.VERS_COMPANYNAME_SHORT_STR,
                         DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR);

                }
                return dir;
            }
        }

        //Get the current folder from the path.
        //For example:	//c:\log\log.txt   ==> c:\log
        //		//c:\log\test	   ==> c:\log\test
        public static String GetFolder(String path)
        {
            if (path == null)
                return "";

            String folder = path;
            // Walks up one backslash at a time until a folder exists; if none does it stops at the
            // first segment, e.g. a\b with neither existing gives a. An empty path, or one whose
            // only backslash is its first character, comes back unchanged.
            while (folder.Length > 0)
            {
                if (Directory.Exists(folder))
                {
                    return folder;
                }
                int index = folder.LastIndexOf('\\');
                if (index > 0)
                {
                    folder = folder.Substring(0, index);
                }
                else
                {
                    return folder;
                }
            }
            return folder;
        }

        public static String GetTimeString(uint convertTime)
        {
            if (convertTime == 0)
                return "";

            // Zero returns an empty string instead of the epoch; otherwise the seconds are added
            // to the epoch, which ToLocalTime treats as UTC, e.g. 3600 is one hour after the epoch
            // in UTC, shifted to the local zone and formatted with the current culture.
            TimeSpan convertSpan = new TimeSpan(0, 0, (int)convertTime);
            DateTime utcTime = new DateTime(1970, 1, 1);
            utcTime = utcTime.Add(convertSpan);
            utcTime = utcTime.ToLocalTime();

            return utcTime.ToString();
        }

        public static String GetTaskStatusString(uint status)
        {
            String retVal = "Unknown";
            // The cast accepts any number; codes not named below stay Unknown.
            switch ((task_status_t)status)
            {
                case task_status_t.ELOG_TASK_SUCCESS:
                    retVal = "Success";
                    break;
                case task_status_t.ELOG_TASK_FAILED:
                    retVal = "Failed";
                    break;
                case task_status_t.ELOG_TASK_CANCELED:
                    retVal = "Canceled";
                    break;
                case task_status_t.ELOG_TASK_IN_PROGRESS:
                    retVal = "In Progress";
                    break;
                case task_status_t.ELOG_TASK_COMPLETE:
                    retVal = "Complete";
                    break;
                case task_status_t.ELOG_TASK_PAUSE:
                    retVal = "Pause";
                    break;
            }
            return retVal;
        }

        public static String GetOperationTypeString(int operationType)
        {
            String retVal = "Unknown";
            // Only beam and view map to text, both taken from the resource table; any other code
            // gives Unknown.
            switch ((operation_type_t)operationType)
            {
                case operation_type_t.OPERATION_TYPE_BEAM:
                    retVal = OpTypeBeam;
                    break;
                case operation_type_t.OPERATION_TYPE_VIEW:
                    retVal = OpTypeProject;
                    break;
            }
            return retVal;
        }

        public static String GetComponentString(uint compID)
        {
            String retVal = "Unknown";
            // Several labels differ from their enum names, e.g. COMP_DTT shows DTTASK and COMP_IOF
            // shows DTIOF; unlisted codes give Unknown.
            switch ((comp_id_t)compID)
            {
                case comp_id_t.COMP_RSLT:
                    retVal = "RSLT";
                    break;
                case comp_id_t.COMP_SYST:
                    retVal = "SYST";
                    break;
                case comp_id_t.COMP_UTIL:
                    retVal = "UTIL";
                    break;
                case comp_id_t.COMP_ELOG:
                    retVal = "ELOG";
                    break;
                case comp_id_t.COMP_NPIPE:
                    retVal = "NPIPE";
                    break;
                case comp_id_t.COMP_MSDF:
                    retVal = "MSDF";
                    break;
                case comp_id_t.COMP_SOLTERO:
                    retVal = "SOLTERO";
                    break;
                case comp_id_t.COMP_DTCMD:
                    retVal = "DTCMD";
                    break;
                case comp_id_t.COMP_DTEE:
                    retVal = "DTEE";
                    break;
                case comp_id_t.COMP_DTXML:
                    retVal = "DTXML";
                    break;
                case comp_id_t.COMP_DTMGR:
                    retVal = "DTMGR";
                    break;
                case comp_id_t.COMP_DTT:
                    retVal = "DTTASK";
                    break;
                case comp_id_t.COMP_DTMON:
                    retVal = "DTMON";
                    break;
                case comp_id_t.COMP_DTSDK:
                    retVal = "DTSDK";
                    break;
                case comp_id_t.COMP_IOF:
                    retVal = "DTIOF";
                    break;
                case comp_id_t.COMP_DTLIC:
                    retVal = "DTLIC";
                    break;
                case comp_id_t.COMP_SRCM:
                    retVal = "DTSRCM";
                    break;
            }
            return retVal;
        }

        public static String GetServerityString(uint serverity)
        {
            String retVal = "Unknown";
            switch ((elog_serverity_t)serverity)
            {
                case elog_serverity_t.ELOG_DEBUG_LOUD:
                    retVal = "Debug_Loud";
                    break;
                case elog_serverity_t.ELOG_DEBUG:
                    retVal = "Debug";
                    break;
                case elog_serverity_t.ELOG_INFO:
                    retVal = "Info";
                    break;
                case elog_serverity_t.ELOG_WARNING:
                    retVal = "Warning";
                    break;
                case elog_serverity_t.ELOG_ERROR:
                    retVal = "Error";
                    break;
                case elog_serverity_t.ELOG_FATAL:
                    retVal = "Fatal";
                    break;
                case elog_serverity_t.ELOG_OFF:
                    retVal = "Off";
                    break;
            }
            return retVal;
        }

        public static uint GetServerityID(string serverity)
        {
            // Comparison ignores letter case, so warning gives ELOG_WARNING; null, Unknown and any
            // other text fall back to ELOG_OFF, making this the inverse of GetServerityString for
            // its seven labels.
            elog_serverity_t retVal = elog_serverity_t.ELOG_OFF;
            if (string.Compare(serverity, "Debug_Loud", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_DEBUG_LOUD;
            }
            else if (string.Compare(serverity, "Debug", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_DEBUG;
            }
            else if (string.Compare(serverity, "Info", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_INFO;
            }
            else if (string.Compare(serverity, "Warning", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_WARNING;
            }
            else if (string.Compare(serverity, "Error", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_ERROR;
            }
            else if (string.Compare(serverity, "Fatal", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_FATAL;
            }
            else if (string.Compare(serverity, "Off", true) == 0)
            {
                retVal = elog_serverity_t.ELOG_OFF;
            }
            return (uint)retVal;
        }

        //Double instances running of the application is not allowed.
        public static Process PriorProcess()
        {
            Process curr = Process.GetCurrentProcess();
            // Every process with this process's name, in any session, including this one.
            Process[] procs = Process.GetProcessesByName(curr.ProcessName);

            foreach (Process p in procs)
            {
                // A process whose properties can't be read, for example one that has exited, is
                // skipped.
                try
                {
                    // If the process is the same, but it's not this process, 
                    // Determine if any instances of program are already open.
                    // GetCurrentProcess() gets the one that is being executed.

                    if ((p.SessionId == curr.SessionId)
                        && (p.Id != curr.Id)
                        && (p.ProcessName == curr.ProcessName))
                    {
                        // The first match in the order returned is used.
                        return p;
                    }
                }
                catch (Exception ex)
                {
                    String mesg = ex.Message;
                }
            }

            return null;
        }

        public static bool LaunchPriorProcess()
        {
            Process ps = PriorProcess();
            if (ps != null)
            {
                IntPtr mWnd = ps.MainWindowHandle;
                // A zero handle, e.g. an instance with no main window yet, skips activation but
                // still counts as a prior instance.
                if (mWnd != IntPtr.Zero)
                {
                    // A minimized window is restored first so it appears at normal size when
                    // brought to the foreground.
                    if (IsIconic(mWnd) != 0)
                        ShowWindow(mWnd, SW_RESTORE);
                    SetForegroundWindow(mWnd);
                }

                return true;
            }
            return false;
        }

        public static Process GetProcess(string processName)
        {
            // Searches all sessions and may return this process itself when the names match.
            Process[] processList = Process.GetProcessesByName(processName);

            if (processList.Length > 0)
            {
                return processList[0];
            }
            else
            {
                return null;
            }
        }

        //If "dtee" is in the command line, and  autoDtprogPopup == "no"
        //The dpme will not popup when it's started as background process.
        public static bool AutoPopup(ConfigFileMgr configFileMgr)
        {
            Boolean bPopup = true;
            Boolean bFirst = true;
            // The first entry is the executable path and is skipped; only an argument equal to
            // dtee or dpme in exact case consults the configuration, and the first such argument
            // decides.
            foreach (string s in System.Environment.GetCommandLineArgs())
            {
                if (bFirst)
                {
                    bFirst = false;
                    continue;
                }

                if (string.Compare("dtee", s) == 0 || string.Compare("dpme", s) == 0)
                {
                    // A missing key is written as YES through GetOtherSettings, marking the
                    // configuration changed; any stored value other than yes, in any letter case,
                    // suppresses the popup, e.g. dpme with No gives false.
                    string strAutoPopup = configFileMgr.GetOtherSettings(GalvevoConstants.strAutoDtprogPopup, "YES");
                    if (string.Compare(strAutoPopup, "yes", true) == 0)
                    {
                        break; //popup.
                    }
                    else
                    {
                        bPopup = false;
                        break;
                    }
                }
            }
            return bPopup;
        }


        public static Color GetTaskStatusColor(uint taskStatus)
        {
            Color backColor = Color.White;
            // In Progress and unlisted codes stay white; success and complete share green.
            switch ((task_status_t)taskStatus)
            {
                case task_status_t.ELOG_TASK_CANCELED:
                    backColor = Color.Yellow;
                    break;
                case task_status_t.ELOG_TASK_COMPLETE:
                    backColor = Color.Green;
                    break;
                case task_status_t.ELOG_TASK_FAILED:
                    backColor = Color.Red;
                    break;
                case task_status_t.ELOG_TASK_SUCCESS:
                    backColor = Color.Green;
                    break;
                case task_status_t.ELOG_TASK_PAUSE:
                    backColor = Color.LightSkyBlue;
                    break;
            }
            return backColor;
        }

        public static bool HasAdministrativeRight()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Under UAC a non-elevated process run by an administrator returns false, since its
            // token has the Administrators group disabled.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
