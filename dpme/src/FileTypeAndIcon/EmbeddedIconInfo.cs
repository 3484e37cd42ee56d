/*
 * Pairs a file name with an icon index inside that file.
 */
using System;

namespace FileTypeAndIcon
{
    public struct EmbeddedIconInfo
    {
        public String FileName; // original file name
        public int IconIndex;
    }
}
