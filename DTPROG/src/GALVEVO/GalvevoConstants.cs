/*
 * Holds the key names used for configuration entries and the names of the log, config and help
 * files. The config and help file names are built from the product short name in the OEM
 * constants, which is why that namespace is imported. All fields are public static and not
 * readonly.
 */
using DTOEM;


namespace GALVEVO
{
    public class GalvevoConstants
    {
        // Config
        public static string strScriptRootPath = "ScriptRootPath";
        public static string strFrontInterval = "FrontInterval";
        public static string strBackInterval = "BackInterval";
        public static string strProgressInterval = "ProgressInterval";
        public static string strEventLogPath = "EventLogPath";
        public static string strEventLogSize = "EventLogSize";
        public static string strDebugLevel = "DebugLevel";
        public static string strSMTPServer = "SMTPServer";
        public static string strSMTPPort = "SMTPPort";
        public static string strSSL = "SSL";
        public static string strEmailID = "EmailID";
        public static string strPassword = "Psssword";
        public static string strRecipientEmail = "RecipientEmail";
        public static string strMaxTaskNum = "MaxTaskNum";
        public static string strMaxSourceTargetPairs = "MaxSourceTargetPairs";
        public static string strMaxPathLength = "MaxPathLength";
        public static string strCacheLocation = "CacheLocation";
        public static string strAutoCheckSoftware = "AutoCheckSoftware";
        public static string strAutoCheckLicense = "AutoCheckLicense";
        public static string strAutoDtprogPopup = "AutoDtprogPopup";
        public static string strGenerateDebugLog = "GenerateDebugLog";
        public static string strLicenseDuration = "LicenseDuration";      

        /// <summary>
        /// Fixed name, not built from the product short name, unlike the two fields below.
        /// </summary>
        public static string LogFileName = "Dtmon.db";
        /// <summary>
        /// Read once when this type is initialized, so a later change to the OEM short name does
        /// not change it; a short name X yields "X.Config".
        /// </summary>
        public static string ConfigFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + ".Config";
        public static string HelpFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + "-UserGuide.chm";
        /// <summary>
        /// A relative path, so it resolves against the process's current working directory.
        /// </summary>
        public static string DefaultEventLogPath = ".";
    }
}
