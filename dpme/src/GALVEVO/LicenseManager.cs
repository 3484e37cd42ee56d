/*
 * Enumerates license scheme identifiers, numbered from 1, and the kinds of status bar message.
 */
namespace GALVEVO
{
    enum SchemeID
    {
        LIC_SCHEME_DT_0_9 = 1,
        LIC_SCHEME_DT_1_0 = 2,
        LIC_SCHEME_DPM = 3,
        LIC_SCHEME_UNKNOWN = 4
    }

    enum StatusbarMessageType
    {
        SBMT_LICENSE_INVALID,
        SBMT_LICENSE_EXPIRED,
        SBMT_LICENSE_EXPIRING_IN,
        SBMT_SOFTWARE_READY_UPGRADE,
        SBMT_SUCCESS
    }
}
