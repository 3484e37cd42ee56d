/*
 * Declares the enums for result codes, task and log states, component ids, license data and UI
 * layout. ResultCode, DmpcFileAttrEnum and DpmcDsType are public; the rest are internal.
 */
namespace GALVEVO
{
    public enum ResultCode
    {
        DPMC_RC_NO_ERR,
        DPMC_RC_NOT_CONNECTED_TOSRVR,
        DPMC_RC_COMM_FAILURE,
        /// <summary>
        /// NO_ERR is 0 to COMM_FAILURE 2, and 3 to 9 are unused. Counting resumes here, so
        /// INVALID_REF_HANDLE is 11 and DPMI_ERR ends at 29.
        /// </summary>
        DPMC_RC_INVALID_DPMC_HANDLE = 10,
        DPMC_RC_INVALID_REF_HANDLE,
        DPMC_RC_INVALID_FILE_HANDLE,
        DPMC_RC_NO_CHILD,
        DPMC_RC_FILE_NOT_FOUND,
        DPMC_RC_INVALID_PARAMETER,
        DPMC_RC_ERR_OPEN_DPM_META_FILE,
        DPMC_RC_INVALID_DPM_META_FILE,
        DPMC_RC_ERR_VSS_PRE_RESTORE,
        DPMC_RC_ERR_VSS_POST_RESTORE,
        DPMC_RC_VSS_NOT_INITIALIZED,
        DPMC_RC_INVALID_TASK_INFO,
        DPMC_RC_ERR_DELETE_TARGET,
        DPMC_RC_ERR_BEAM,
        DPMC_RC_ERR_ACCESS_BEAMED_TARGET,
        DPMC_RC_ERR_VERSION_NOMATCH,
        DPMC_RC_ERR_INVALID_SERVER_LIC,
        DPMC_RC_ERR,
        DPMC_RC_DPMI_BUSY,
        DPMC_RC_DPMI_ERR,

        /// <summary>
        /// Explicit 98 and 99 stay fixed, so members added before this line keep their own values
        /// until the list reaches 97.
        /// </summary>
        DPMC_RC_UNKNOWN = 98,
        DPMC_RC_NOT_IMPLEMENTED = 99
    };

    enum rslt_code_t
    {
        RSLT_SUCCESS = 0,
        RSLT_NOT_SUCCESS = 1,
        //create_task err
        UTIL_ERR_SEND_NPIPE_MESSAGE = 6017,
        /// <summary>
        /// Each create-task code is set explicitly from 6017 to 6022, so reordering these lines
        /// keeps their values.
        /// </summary>
        UTIL_CREATE_TASK_MESSAGE = 6018,
        UTIL_INSUFFICIENT_PRIVILEGE_CREATE_TASK = 6019,
        UTIL_ERR_CREATE_TASK_ELEVATION = 6020,
        UTIL_ERR_MONITOR_ELEVATED_DTCMD = 6021,
        UTIL_ERR_RELAY_IPC = 6022,


        //dtcmd error code (add 16000)
        DTCMD_ERR_RELAY_IPC = 16000,


        //dtlic error code (add 32000)
        DTLIC_LICENSE_EXPIRED = 32000,
        /// <summary>
        /// Counts up from the line above: INVALID_KEY is 32001, INVALID_PACKAGE 32002 and
        /// CANNOT_SAVE 32003.
        /// </summary>
        DTLIC_LICENSE_INVALID_KEY,
        DTLIC_LICENSE_INVALID_PACKAGE,
        DTLIC_LICENSE_CANNOT_SAVE,
    };

    /// <summary>
    /// Implicit values run from SUCCESS 0 to UNKNOWN 6, so inserting a member shifts every later
    /// value.
    /// </summary>
    enum task_status_t
    {
        ELOG_TASK_SUCCESS,
        ELOG_TASK_FAILED,               // failed to complete the task
        ELOG_TASK_CANCELED,             // task execution aborted
        ELOG_TASK_PAUSE,                // task execution paused
        ELOG_TASK_IN_PROGRESS,          // still running
        ELOG_TASK_COMPLETE,             // task finished

        ELOG_TASK_UNKNOWN
    };

    enum operation_type_t
    {
        OPERATION_TYPE_BEAM,
        OPERATION_TYPE_VIEW,

        OPERATION_TYPE__UNKNOWN
    };

    /// <summary>
    /// INVALID is 0, so a field left at its default reads as invalid.
    /// </summary>
    public enum DmpcFileAttrEnum
    {
        DPMC_FILE_ATTR_INVALID = 0,
        DPMC_FILE_ATTR_NORMAL,
        DPMC_FILE_ATTR_DIRECTORY
    };

    /// <summary>
    /// UNKNOWN is 0 and therefore the default; FS is 1 through HYPERV 6.
    /// </summary>
    public enum DpmcDsType
    {
        DPMC_DS_TYPE_UNKNOWN,
        DPMC_DS_TYPE_FS,
        DPMC_DS_TYPE_SQL,
        DPMC_DS_TYPE_EXCH,
        DPMC_DS_TYPE_MOSS_SERVICE,
        DPMC_DS_TYPE_MOSS_SEARCH,
        DPMC_DS_TYPE_HYPERV
    };

    /// <summary>
    /// COMP_LAST is 18, one past COMP_SRCM at 17, which equals the count of members before it.
    /// </summary>
    enum comp_id_t
    {
        COMP_ALL = 0,
        COMP_RSLT,
        COMP_SYST,
        COMP_UTIL,
        COMP_ELOG,
        COMP_NPIPE,
        COMP_MSDF,
        COMP_SOLTERO,
        COMP_DTCMD,
        COMP_DTEE,
        COMP_DTXML,
        COMP_DTMGR,
        COMP_DTT,
        COMP_DTMON,
        COMP_DTSDK,
        COMP_IOF,
        COMP_DTLIC,
        COMP_SRCM,
        COMP_LAST
    };

    /// <summary>
    /// Runs from DEBUG_LOUD 0 to FATAL 5, then OFF 6, followed by PROG, STAT and LICENCE at 7 to 9.
    /// </summary>
    enum elog_serverity_t
    {
        ELOG_DEBUG_LOUD = 0,
        ELOG_DEBUG,
        ELOG_INFO,
        ELOG_WARNING,
        ELOG_ERROR,
        ELOG_FATAL,
        ELOG_OFF,
        ELOG_PROG,
        ELOG_STAT,
        ELOG_LICENCE,
        ELOG_UNKNOWN
    };

    enum LicStatus
    {
        LIC_PASSED = 0,
        LIC_INVALID,
        LIC_EXPIRED,
        LIC_UNKNOWN
    }

    enum LIC_VALUE_ID
    {
        LIC_VALUE_OBJ_COUNT = 0,
        LIC_VALUE_OBJ_TYPE,
        LIC_VALUE_DURATION,
        LIC_VALUE_UNKNOWN
    }
    /// <summary>
    /// Starts at 1, so a default value of 0 matches no named scheme.
    /// </summary>
    enum SchemeID
    {
        LIC_SCHEME_DT_0_9 = 1,
        LIC_SCHEME_DT_1_0,
        LIC_SCHEME_DPM,
        LIC_SCHEME_UNKNOWN
    }

    enum ObjectType
    {
        /// <summary>
        /// ALL is -1, so NONE is 0, FILE 1, DIR 2 and COUNT 3, the count of NONE, FILE and DIR.
        /// </summary>
        OBJ_TYPE_ALL = -1,
        OBJ_TYPE_NONE,
        OBJ_TYPE_FILE,
        OBJ_TYPE_DIR,
        OBJ_TYPE_COUNT
    }

    enum StatusbarMessageType
    {
        SBMT_LICENSE_INVALID = 0,
        SBMT_LICENSE_EXPIRED,
        SBMT_LICENSE_EXPIRING_IN,
        SBMT_SOFTWARE_READY_UPGRADE,
        SBMT_SUCCESS
    }

    enum TabOrder
    {
        TO_COMMAND = 0,
        TO_OPERATION,
        TO_EVENT,
        TO_SETUP,
        TO_LICENSE,
        TO_HELP,
        /// <summary>
        /// TO_COUNT is 6, the number of entries before it.
        /// </summary>
        TO_COUNT
    }
}
