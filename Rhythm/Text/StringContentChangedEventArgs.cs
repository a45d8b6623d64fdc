/*
 * Carries one change to a string's content: what caused it and the text before and after;
 * FileBasedVolatileString sets ChangedBy to "set" or to "fileSystemChange:" with the watcher's
 * change type.
 */
using System;

namespace Rhythm.Text
{
    [System.Diagnostics.DebuggerDisplay("ChangedBy = {ChangedBy}, OldContent = {OldContent}, NewContent = {NewContent}")]
    public class StringContentChangedEventArgs : EventArgs
    {
        public string ChangedBy
        {
            get;
            set;
        }
        public string OldContent
        {
            get;
            set;
        }
        public string NewContent
        {
            get;
            set;
        }
    }

}
