namespace DTOEM
{
    public class OEMConstants
    {
        public static string VERS_COMPANYNAME_STR = "Dorritec Software Inc.";
        public static string VERS_COMPANYNAME_SHORT_STR = "Dorritec";
        public static string VERS_LEGALCOPYRIGHT_YEARS = "2009-2010";
		/// <summary>
		/// Built once at type initialization. Changing the years later does not update it.
		/// </summary>
		public static string VERS_LEGALCOPYRIGHT_STR = "Copyright (C) " + VERS_LEGALCOPYRIGHT_YEARS + " Dorritec Software Inc.  All rights reserved.";
        /// <summary>
        /// Part of the data folder path and of the config and help file names.
        /// </summary>
        public static string VERS_PRODUCTNAME_SHORT_STR = "dBeamerDPM";
        public static string VERS_PRODUCTNAME_STR = "dBeamer!DPM";
        public static string VERS_COMPANYLINK_STR = "http://www.dorritec.example";
    }
}
