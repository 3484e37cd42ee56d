using System;
using System.Runtime.InteropServices;

namespace GALVEVO
{
    /// <summary>
    /// One protected machine as dpmc_get_machine_list returns it: { int32 handle; UTF-16 name[256]; }.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class DpmcRefhandleName
    {
        public int handle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string name;

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// One data source of a machine, same layout as DpmcRefhandleName.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class DataSourceRefhandleName : DpmcRefhandleName
    {
    }

    /// <summary>
    /// One recovery point of a data source, same layout as DpmcRefhandleName; name is its time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class VersionRefhandleName : DpmcRefhandleName
    {
    }

    /// <summary>
    /// One directory entry as dpmc_mp_file_getfirst/getnext write it: { int32 attr; UTF-16 name[1024]; }.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class DpmcFileAttr
    {
        public DmpcFileAttrEnum attr;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string name;
    }

    /// <summary>
    /// A listed entry with its path below the mount root.
    /// </summary>
    public class DpmcFileInfo
    {
        public DmpcFileAttrEnum attr;
        public string name;
        public string path;

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Unused by the programs: GetPropertyList always returns an empty list.
    /// </summary>
    public class PropertyItem
    {
    }
}
