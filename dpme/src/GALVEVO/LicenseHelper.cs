/*
 * Declares the numeric codes for data source kinds, file attributes, license value ids, license
 * status and object types. Members without an explicit value continue from the one before, so
 * DPMC_DS_TYPE_FS is 1 and DPMC_DS_TYPE_HYPERV is 6.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace GALVEVO
{
    public enum DpmcDsType
    {
        DPMC_DS_TYPE_UNKNOWN = 0,
        DPMC_DS_TYPE_FS,
        DPMC_DS_TYPE_SQL,
        DPMC_DS_TYPE_EXCH,
        DPMC_DS_TYPE_MOSS_SERVICE,
        DPMC_DS_TYPE_MOSS_SEARCH,
        DPMC_DS_TYPE_HYPERV,
    }

    public enum DmpcFileAttrEnum
    {
        DPMC_FILE_ATTR_INVALID = 0,
        DPMC_FILE_ATTR_NORMAL = 1,
        DPMC_FILE_ATTR_DIRECTORY = 2,

    }

    enum LIC_VALUE_ID
    {
        LIC_VALUE_OBJ_COUNT = 0,
        LIC_VALUE_OBJ_TYPE = 1,
        LIC_VALUE_DURATION = 2,
        LIC_VALUE_UNKNOWN = 3,
    }

    enum LicStatus // Should match the definition
    {
        LIC_PASSED = 0,
        LIC_INVALID = 1,
        LIC_EXPIRED = 2,
        LIC_UNKNOWN = 3,

    }

    /// <summary>
    /// OBJ_TYPE_COUNT equals the number of non-negative members before it, while OBJ_TYPE_ALL sits
    /// at -1 outside that range.
    /// </summary>
    enum ObjectType
    {
        OBJ_TYPE_ALL = -1,
        OBJ_TYPE_NONE = 0,
        OBJ_TYPE_FILE = 1,
        OBJ_TYPE_DIR = 2,
        OBJ_TYPE_COUNT = 3,
    }
}
