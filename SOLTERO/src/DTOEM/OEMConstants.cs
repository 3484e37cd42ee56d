/*
 * Public static branding strings for the vendor and product. The fields are not readonly, so any
 * code can reassign them.
 */
using System;

namespace DTOEM
{
    /// <summary>
    /// VERS_PRODUCTNAME_SHORT_STR feeds the config and help file names in GalvevoConstants.
    /// </summary>
    public class OEMConstants
    {
        public static String VERS_COMPANYNAME_STR = "Dorritec Software Inc.";
        public static String VERS_COMPANYNAME_SHORT_STR = "Dorritec";
        public static String VERS_LEGALCOPYRIGHT_YEARS = "2009-2010";
        /// <summary>
        /// Built once during static initialization from the years field above it. Reassigning
        /// VERS_LEGALCOPYRIGHT_YEARS later leaves this string unchanged.
        /// </summary>
        public static String VERS_LEGALCOPYRIGHT_STR = "Copyright (C) " + VERS_LEGALCOPYRIGHT_YEARS + " Dorritec Software Inc.  All rights reserved.";
        public static String VERS_PRODUCTNAME_SHORT_STR = "dBeamer";
        public static String VERS_COMPANYLINK_STR = "http://www.dorritec.example";
    }
}
