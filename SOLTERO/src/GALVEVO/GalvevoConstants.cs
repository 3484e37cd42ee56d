/*
 * Collects setting key names and file names as public static strings. The config and help file
 * names are built during static initialization from the short product name in OEMConstants.
 */
using System;
using DTOEM;

namespace GALVEVO
{
    public class GalvevoConstants
    {
        /// <summary>
        /// The value of each str field is the text stored as the key, which may differ from the
        /// field's name.
        /// </summary>
        public static String strScriptRootPath = "ScriptRootPath";
        public static String strFrontInterval = "FrontInterval";
        public static String strBackInterval = "BackInterval";
        public static String strProgressInterval = "ProgressInterval";
        public static String strEventLogPath = "EventLogPath";
        public static String strEventLogSize = "EventLogSize";
        public static String strDebugLevel = "DebugLevel";
        public static String strSMTPServer = "SMTPServer";
        public static String strSMTPPort = "SMTPPort";
        public static String strSSL = "SSL";
        public static String strEmailID = "EmailID";
        public static String strPassword = "Psssword";
        public static String strRecipientEmail = "RecipientEmail";
        public static String strMaxTaskNum = "MaxTaskNum";
        public static String strMaxSourceTargetPairs = "MaxSourceTargetPairs";
        public static String strMaxPathLength = "MaxPathLength";
        public static String strCacheLocation = "CacheLocation";

        public static String strAutoCheckSoftware = "AutoCheckSoftware";
        public static String strAutoCheckLicense = "AutoCheckLicense";
        public static String strAutoDtprogPopup = "AutoDtprogPopup";
        public static String strGenerateDebugLog = "GenerateDebugLog";
        public static String strLicenseDuration = "LicenseDuration";


        public static String LogFileName = "Dtmon.db";
        /// <summary>
        /// Computed once when the type is first used. Changing the short product name afterwards
        /// leaves this value and HelpFileName unchanged.
        /// </summary>
        public static String ConfigFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + ".Config";
        public static String HelpFileName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR + "-UserGuide.chm";
        /// <summary>
        /// A dot is a relative path, which file APIs resolve against the process's current
        /// directory.
        /// </summary>
        static public String DefaultEventLogPath = ".";
    }

}
