/*
 * Declares internal enums for operation kinds, task states, component identifiers, result codes,
 * log severities, status bar message kinds and tab positions. Members without an explicit value
 * count up from the previous one, starting at zero.
 */
namespace GALVEVO
{
    enum operation_type_t
    {
        OPERATION_TYPE_BEAM,
        OPERATION_TYPE_VIEW,
        OPERATION_TYPE__UNKNOWN,
    }
    
    enum task_status_t
    {
        /// <summary>
        /// The explicit zero makes success the default value; the members that follow take the
        /// values 1 to 6.
        /// </summary>
        ELOG_TASK_SUCCESS = 0,
        ELOG_TASK_FAILED,
        ELOG_TASK_CANCELED,
        ELOG_TASK_PAUSE,
        ELOG_TASK_IN_PROGRESS,
        ELOG_TASK_COMPLETE,
        ELOG_TASK_UNKNOWN,
    }

    enum comp_id_t
    {
        /// <summary>
        /// COMP_ALL is 0 and each following member adds one, so COMP_SRCM is 17 and COMP_LAST is
        /// 18.
        /// </summary>
        COMP_ALL,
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
        COMP_LAST,
    }

    enum rslt_code_t
    {
        /// <summary>
        /// Only the first two codes are consecutive (0 and 1); the rest jump to explicit values in
        /// separate ranges.
        /// </summary>
        RSLT_SUCCESS = 0,
        RSLT_NOT_SUCCESS,
        UTIL_ERR_SEND_NPIPE_MESSAGE = 6017,
        UTIL_CREATE_TASK_MESSAGE = 6018,
        UTIL_INSUFFICIENT_PRIVILEGE_CREATE_TASK = 6019, 								// Insufficient right to create task
        UTIL_ERR_CREATE_TASK_ELEVATION = 6020, 										// Failed to create task because of failure in process elevation
        UTIL_ERR_MONITOR_ELEVATED_DTCMD = 6021, 										// Failed to monitor elevated DTCmd
        UTIL_ERR_RELAY_IPC = 6022, 													// Failed to handle IPC between parent and elevated DTCmd
        DTCMD_ERR_RELAY_IPC = 16000,	// DTCMD
        DTLIC_LICENSE_EXPIRED = 32000,  // DTLIC & DTT
        /// <summary>
        /// These take values that follow on from 32000, so they are 32001, 32002 and 32003.
        /// </summary>
        DTLIC_LICENSE_INVALID_KEY,
        DTLIC_LICENSE_INVALID_PACKAGE,
        DTLIC_LICENSE_CANNOT_SAVE
    }

    internal enum elog_serverity_t 
    {
        /// <summary>
        /// Values run from 0 for ELOG_DEBUG_LOUD to 5 for ELOG_FATAL, then 6 for ELOG_OFF, up to 10
        /// for ELOG_UNKNOWN.
        /// </summary>
        ELOG_DEBUG_LOUD,
        ELOG_DEBUG,
        ELOG_INFO,
        ELOG_WARNING,
        ELOG_ERROR,
        ELOG_FATAL,
        ELOG_OFF,
        ELOG_PROG,
        ELOG_STAT,
        ELOG_LICENCE,
        ELOG_UNKNOWN,
    }

    internal enum StatusbarMessageType
    {
        SBMT_LICENSE_INVALID = 0,
        SBMT_LICENSE_EXPIRED,           
        SBMT_LICENSE_EXPIRING_IN,
        SBMT_SOFTWARE_READY_UPGRADE,
        SBMT_SUCCESS
    }

    internal enum TabOrder
    {
        TO_COMMAND = 0,
        TO_OPERATION,
        TO_EVENT,
        TO_SETUP,
        TO_LICENSE,
        TO_HELP,
        /// <summary>
        /// TO_COUNT is 6, equal to the number of tabs declared before it, so it stays correct only
        /// while it remains last.
        /// </summary>
        TO_COUNT
    }
}
