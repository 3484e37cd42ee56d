namespace DTOEM
{
    public class OEMConstants
    {
        public static string VERS_COMPANYNAME_STR = "Brightwell Systems Corp.";
        public static string VERS_COMPANYNAME_SHORT_STR = "Brightwell";

        public static string VERS_LEGALCOPYRIGHT_YEARS = "2009-2010";
        /// <summary>
        /// Static initializers run top to bottom, so the years field must stay above this one; the
        /// text is built once and later changes to the years field do not reach it.
        /// </summary>
        public static string VERS_LEGALCOPYRIGHT_STR = "Copyright (C) " + VERS_LEGALCOPYRIGHT_YEARS + " Brightwell Systems Corp.  All rights reserved.";

        public static string VERS_PRODUCTNAME_SHORT_STR = "dBeamer";

        public static string VERS_COMPANYLINK_STR = "http://www.brightwell.example";
    }
}
