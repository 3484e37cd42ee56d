/*
 * Defines numeric result codes and the zero-based positions of the GUI tabs.
 */
namespace GALVEVO
{
    public enum ResultCode
    {
        DPMC_RC_NO_ERR = 0,
        /// <summary>
        /// Same value as DPMC_RC_NO_ERR, so both names mean success.
        /// </summary>
        DPMC_RC_SUCCESS = 0,
        /// <summary>
        /// Takes 1 implicitly, and COMM_FAILURE takes 2.
        /// </summary>
        DPMC_RC_NOT_CONNECTED_TOSRVR,
        DPMC_RC_COMM_FAILURE,
        /// <summary>
        /// Restarts at 10, and the members after it take 11 to 26, so the explicit 27 follows
        /// directly.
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

        //	DPME GUI internal
        DPMC_RC_ERR = 27,
        DPMC_RC_DPMI_BUSY = 28,
        DPMC_RC_DPMI_ERR = 29,

        DPMC_RC_UNKNOWN = 98,
        DPMC_RC_NOT_IMPLEMENTED = 99
    }

    enum TabOrder
    {
        TO_COMMAND = 0,
        TO_OPERATION = 1,
        TO_EVENT = 2,
        TO_SETUP = 3,
        TO_LICENSE = 4,
        TO_HELP = 5,

        /// <summary>
        /// Count of the tabs above, which use 0 through 5.
        /// </summary>
        TO_COUNT = 6
    }
}
