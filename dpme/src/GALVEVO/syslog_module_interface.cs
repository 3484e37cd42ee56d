/*
 * Defines component, log severity, result code and operation type enumerations, most numbered
 * implicitly from zero.
 */
namespace GALVEVO
{
    enum comp_id_t
    {
        /// <summary>
        /// COMP_ALL is 0, the components number 1 through 17, and COMP_LAST takes 18.
        /// </summary>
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
        COMP_LAST,
    };

    enum elog_serverity_t
    {
        /// <summary>
        /// Values rise from 0, with ELOG_OFF at 6 and PROG, STAT and LICENCE after it at 7 to 9.
        /// </summary>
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
    }

    enum rslt_code_t
    {
        RSLT_SUCCESS = 0,
        RSLT_NOT_SUCCESS = 1,
        /// <summary>
        /// Explicit sparse values group codes by prefix, with UTIL at 6017 to 6022 and DTCMD at
        /// 16000.
        /// </summary>
        UTIL_ERR_SEND_NPIPE_MESSAGE = 6017,
        UTIL_CREATE_TASK_MESSAGE = 6018,
        UTIL_INSUFFICIENT_PRIVILEGE_CREATE_TASK = 6019,
        UTIL_ERR_CREATE_TASK_ELEVATION = 6020,
        UTIL_ERR_MONITOR_ELEVATED_DTCMD = 6021,
        UTIL_ERR_RELAY_IPC = 6022,
        DTCMD_ERR_RELAY_IPC = 16000,
        // DTLIC specific error code 
        DTLIC_LICENSE_EXPIRED = 32000,
        DTLIC_LICENSE_INVALID_KEY = 32001,
        DTLIC_LICENSE_INVALID_PACKAGE = 32002,
        DTLIC_LICENSE_CANNOT_SAVE = 32003,
       
    };

    enum operation_type_t
    {
        OPERATION_TYPE_BEAM = 0,
        /// <summary>
        /// OPERATION_TYPE_VIEW is 1 and OPERATION_TYPE__UNKNOWN is 2.
        /// </summary>
        OPERATION_TYPE_VIEW,
        OPERATION_TYPE__UNKNOWN
    };
}
