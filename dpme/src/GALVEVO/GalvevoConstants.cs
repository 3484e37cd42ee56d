/*
 * Names the element keys stored in the configuration sections, plus file names and a default log
 * folder. Keys are passed to CreateElement as element names, so they must stay valid XML names,
 * and renaming one leaves values saved under the old name unread. The file names are built from
 * the short product name when the class is first used.
 */
using DTOEM;

namespace GALVEVO
{
    public class GalvevoConstants
    {
        public static string strScriptRootPath = "ScriptRootPath";
        public static string strFrontInterval = "FrontInterval";
        public static string strBackInterval = "BackInterval";
        /// <summary>
        /// Not in UI. Maintain GALVEVO constructor's compatibility.
        /// </summary>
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
        public static string strLicenseDuration = "LicenseDuration"; // for display remain license
        public static string LogFileName = "Dtmon.db";
        public static string ConfigFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + ".Config";
        public static string HelpFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + "-UserGuide.chm";
        /// <summary>
        /// A relative path, resolved against the process's current directory when used.
        /// </summary>
        public static string DefaultEventLogPath = @".";
    }
}
