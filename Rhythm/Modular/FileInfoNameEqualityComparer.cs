/*
 * Counts two FileInfo objects as equal when their file names match ordinally, ignoring case,
 * whatever their directories. GetHashCode uses the same rule, so names that match fall into the
 * same bucket.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhythm.Modular
{
    public sealed class FileInfoNameEqualityComparer : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo x, FileInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
            
        }

        public int GetHashCode(FileInfo obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
        }
    }
}
