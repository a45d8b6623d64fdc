/*
 * Holds a read-only string that is either fixed on creation or produced on first read by a
 * delegate, which can be a UTF-8 file read. hasLoaded records whether content is current, so the
 * delegate runs at most once after it succeeds. Equals compares runtime type, load state, text and
 * delegate, while == and != compare only the stored text.
 */
using System;
using System.IO;
using System.Text;
using Rhythm.IO;

namespace Rhythm.Text
{
    [System.Diagnostics.DebuggerDisplay("content = {content}, hasLoaded = {hasLoaded}")]
    public class StringContent : IStringContent
    {
        private bool hasLoaded;

        protected string content;
        protected Func<string> func;

        protected bool Equals(StringContent other)
        {
            return hasLoaded == other.hasLoaded && string.Equals(content, other.content) && Equals(func, other.func);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Instances of different subclasses are never equal, even with the same text.
            if (obj.GetType() != GetType()) return false;
            return Equals((StringContent)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = hasLoaded.GetHashCode();
                // 397 is the multiplier that folds each field into the hash; a null field
                // contributes 0.
                hashCode = (hashCode * 397) ^ (content != null ? content.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (func != null ? func.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool IsReadonly { get { return true; } }

        public string Content
        {
            get
            {
                // If func throws, hasLoaded stays false, so the next read calls it again; a lazy
                // file read retries on each access until it succeeds.
                if (this.hasLoaded
                    == false)
                {
                    content = func();
                    hasLoaded = true;
                }

                return content;
            }
            set
            {
                // Setting marks the value loaded, so the delegate will not run afterwards.
                content = value;

                hasLoaded = true;
            }
        }

        public static bool operator ==(StringContent left, StringContent right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(StringContent left, StringContent right)
        {
            return !Equals(left, right);
        }

        private static bool Equals(StringContent left, StringContent right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return left is null && right is null;

            return left.content == right.content;
        }

        /// <summary>
        /// Reads the field directly, not Content, so the delegate is not run; a null reference here
        /// throws.
        /// </summary>
        public static implicit operator string(StringContent value) => value.content;

        public static implicit operator StringContent(string value) => FromString(value);

        public static StringContent FromString(string str)
        {
            return new StringContent() { content = str, hasLoaded = true };
        }


        public static StringContent FromString(Func<string> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));
            return new StringContent() { func = func };
        }


        public static StringContent FromFile(string file, bool isLazy = true)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));

            // The path is made absolute now, even for a lazy instance that reads the file later.
            var absFile = PathUtility.MapToAbsolutePath(file);

            if (isLazy == false)
                return new StringContent() { hasLoaded = true, content = Read(absFile) };


            return new StringContent()
            {
                func = () =>
                {
                    return Read(absFile);
                }
            };
        }

        protected static string Read(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
