/*
 * Reads file-type associations from HKEY_CLASSES_ROOT and turns them into icons.
 * GetFileTypeAndIcon follows each extension key's default value (a ProgID) to that ProgID's
 * DefaultIcon value, giving "file,index" strings. ExtractIconFromFile takes one such string and
 * loads an icon from its file part. The two methods share no state.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.Win32;

namespace FileTypeAndIcon
{
    /// <summary>
    /// File types registered under HKEY_CLASSES_ROOT and their icons.
    /// </summary>
    public static class RegisteredFileType
    {
        /// <summary>
        /// Extension (".txt") to its DefaultIcon value ("file,index"), for each registered type
        /// that names an icon.
        /// </summary>
        public static Hashtable GetFileTypeAndIcon()
        {
            Hashtable iconsInfo = new Hashtable();
            // Only top-level names starting with "." are extensions; ProgID and other keys are
            // skipped.
            foreach (string ext in Registry.ClassesRoot.GetSubKeyNames())
            {
                if (!ext.StartsWith("."))
                {
                    continue;
                }
                using (RegistryKey extKey = Registry.ClassesRoot.OpenSubKey(ext))
                {
                    // The extension key's unnamed default value names the ProgID; a key that
                    // cannot be opened yields null and is skipped.
                    string progId = extKey == null ? null : extKey.GetValue("") as string;
                    if (String.IsNullOrEmpty(progId))
                    {
                        continue;
                    }
                    using (RegistryKey iconKey = Registry.ClassesRoot.OpenSubKey(progId + "\\DefaultIcon"))
                    {
                        object value = iconKey == null ? null : iconKey.GetValue("");
                        if (value != null)
                        {
                            // Stored as the raw registry object, not converted to a string.
                            iconsInfo[ext] = value;
                        }
                    }
                }
            }
            return iconsInfo;
        }

        /// <summary>
        /// The icon of "file,index"; null when the file is missing.
        /// </summary>
        public static Icon ExtractIconFromFile(string fileAndParam, bool isLarge)
        {
            EmbeddedIconInfo info = new EmbeddedIconInfo();
            // The text after the last comma is dropped, and quotes around the path are trimmed;
            // ExtractAssociatedIcon ignores any icon index.
            int comma = fileAndParam.LastIndexOf(',');
            info.FileName = (comma < 0 ? fileAndParam : fileAndParam.Substring(0, comma)).Trim('"');
            if (!File.Exists(info.FileName))
            {
                return null;
            }
            Icon icon = Icon.ExtractAssociatedIcon(info.FileName);
            // The small variant requests the 16x16 image from the extracted icon.
            return isLarge ? icon : new Icon(icon, 16, 16);
        }
    }
}
