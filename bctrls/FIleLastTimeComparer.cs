/*
 * Orders FileInfo objects by last write time, oldest first, when used to sort.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galrarix.Net;

namespace Galrarix.B
{
    public class FIleLastTimeComparer : IComparer<FileInfo>
    {
        public int Compare(FileInfo x, FileInfo y)
        {
            return x.LastWriteTime.CompareTo(y.LastWriteTime);
        }
    }
}
