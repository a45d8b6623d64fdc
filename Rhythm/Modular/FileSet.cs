/*
 * Keeps files in a list for order and positional access, and a dictionary from file name to list
 * position for lookup by name. Lookups by string pass through Key, so a full path and a bare file
 * name find the same entry, while Add and the Contains overload taking a file use the file's Name
 * as it is. FileSetUtility builds a set from a FileInfo array by adding each file in array order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhythm.IO;

namespace Rhythm.Modular
{
    /// <summary>
    /// Files keyed by file name, in the order they were added; a path is looked up by its file
    /// name.
    /// </summary>
    public class FileSet
    {
        private readonly List<FileInfoExtra> files;
        /// <summary>
        /// Maps each name to its index in files; no member removes entries, so the stored indexes
        /// stay valid.
        /// </summary>
        private readonly Dictionary<string, int> indexes;

        public FileSet(int capacity, bool ignoreCase)
        {
            files = new List<FileInfoExtra>(capacity);
            // The comparer decides whether Foo.dll and foo.DLL are the same entry.
            indexes = new Dictionary<string, int>(capacity, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        }

        public int Count => files.Count;

        public FileInfoExtra this[int index] => files[index];

        public FileInfoExtra this[string name]
        {
            get => Find(name);
            set
            {
                // An existing name is replaced at its old position, keeping the order; a new name
                // is appended.
                if (indexes.TryGetValue(Key(name), out var index))
                {
                    files[index] = value;
                }
                else
                {
                    Add(value);
                }
            }
        }

        public void Add(FileInfoExtra file)
        {
            // The dictionary is filled first: a duplicate name makes Dictionary.Add throw before
            // the list changes, so the two collections stay in step.
            indexes.Add(file.Name, files.Count);
            files.Add(file);
        }

        public FileInfoExtra Find(string name)
        {
            return TryGet(name, out var file) ? file : null;
        }

        public bool TryGet(string name, out FileInfoExtra file)
        {
            if (indexes.TryGetValue(Key(name), out var index))
            {
                file = files[index];
                return true;
            }
            file = null;
            return false;
        }

        public bool Contains(string name)
        {
            return indexes.ContainsKey(Key(name));
        }

        public bool Contains(FileInfoExtra file)
        {
            return indexes.ContainsKey(file.Name);
        }

        private static string Key(string name)
        {
            // Drops any directory part: "bin/Foo.dll" becomes "Foo.dll".
            return Path.GetFileName(name);
        }
    }

    public static class FileSetUtility
    {
        public static FileSet CreateFileSet(int capacity, bool ignoreCase)
        {
            return new FileSet(capacity, ignoreCase);
        }

        public static FileSet CreateFileSet(FileInfo[] files, bool ignoreCase)
        {
            var set = new FileSet(files.Length, ignoreCase);
            for (int i = 0; i < files.Length; i++)
            {
                set.Add((FileInfoExtra)files[i]);
            }
            return set;
        }

        /// <summary>
        /// "Name" gives "Name.dll".
        /// </summary>
        public static string OfDllName(string name)
        {
            return name + ".dll";
        }
    }
}
