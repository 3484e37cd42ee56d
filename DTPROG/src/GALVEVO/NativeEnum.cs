namespace GALVEVO
{
    /// <summary>
    /// Codes returned by the native layer; the explicit values fix gaps, so values 3 to 9 and 30 to
    /// 97 are unused.
    /// </summary>
    public enum ResultCode
    {
        DPMC_RC_NO_ERR = 0,
        DPMC_RC_NOT_CONNECTED_TOSRVR,
        DPMC_RC_COMM_FAILURE,
        /// <summary>
        /// Numbering restarts at 10, so the members that follow are 11, 12 and so on, up to 29 for
        /// DPMC_RC_DPMI_ERR.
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

        // Dmpc control IPC layer does not guarantee the backward compatibility
        // Manager should check the version of DPM Server and
        // notify user of the following error event
        DPMC_RC_UNKNOWN = 98,
        /// <summary>
        /// Inserting a member in the middle would shift every implicit value after it.
        /// </summary>
        DPMC_RC_NOT_IMPLEMENTED = 99
    }

    public enum DmpcFileAttrEnum
    {
        DPMC_FILE_ATTR_INVALID	= 0,
        DPMC_FILE_ATTR_NORMAL,
        DPMC_FILE_ATTR_DIRECTORY,
    }

    public enum DpmcDsType
    {
        DPMC_DS_TYPE_UNKNOWN = 0,
        DPMC_DS_TYPE_FS,
        DPMC_DS_TYPE_SQL,
        DPMC_DS_TYPE_EXCH,	// Exchange(partially supports 2003 and 2007) - common
        DPMC_DS_TYPE_MOSS_SERVICE,	// SharePoint (MOSS 2007 and WSS 3.0) - service database
        DPMC_DS_TYPE_MOSS_SEARCH, // SharePoint (MOSS 2007 only) - search service
        DPMC_DS_TYPE_HYPERV
    }

    /// <summary>
    /// The order sets the numeric values, starting at 0 for a passed license.
    /// </summary>
    internal enum LicStatus
    {
        LIC_PASSED = 0,
        LIC_INVALID,
        LIC_EXPIRED,
        LIC_UNKNOWN
    }

    internal enum LIC_VALUE_ID
    {
        LIC_VALUE_OBJ_COUNT = 0,
        LIC_VALUE_OBJ_TYPE,
        LIC_VALUE_DURATION,
        LIC_VALUE_UNKNOWN
    }

    // This should stay consistent with one declared one DLitCommon.hxx
    internal enum ObjectType
    {
        /// <summary>
        /// All is -1 so that it falls outside the real types counted from 0.
        /// </summary>
        OBJ_TYPE_ALL = -1,
        OBJ_TYPE_NONE = 0,
        OBJ_TYPE_FILE,
        OBJ_TYPE_DIR,
        /// <summary>
        /// The count equals the number of types before it, 3 here, so new types must be added
        /// before this member.
        /// </summary>
        OBJ_TYPE_COUNT   // this one must be the last one
    }

    /// <summary>
    /// Values start at 1, so 0 is not a valid scheme.
    /// </summary>
    internal enum SchemeID
    {
	    // Trial
	    LIC_SCHEME_DT_0_9 = 1,

	    // Commercial
	    LIC_SCHEME_DT_1_0,
	    LIC_SCHEME_DPM,

	    LIC_SCHEME_UNKNOWN
    }
}
