/*
 * Chooses between two conflicting files by last write time. Compare returns 100 when x is newer
 * and -100 otherwise, so Arbitrate returns the older file, or x when both times are equal.
 */
using System;
using System.IO;

namespace Rhythm.Modular
{
    public class ConflictAssemblyArbitrate
    {
        public static int Compare(FileInfo x, FileInfo y)
        {
            if (x == null)
                throw new ArgumentNullException(nameof(x));
            if (y == null)
                throw new ArgumentNullException(nameof(y));
            if (x.LastWriteTime > y.LastWriteTime) return 100;
            return -100;
        }

        public static FileInfo Arbitrate(FileInfo x, FileInfo y)
        {
            if (Compare(x, y) <= 0) return x;
            else return y;
        }
    }
}
