/*
 * Wraps a value as a cached entry, records whether that value was non-null, and compares and
 * hashes entries by those flags and the wrapped value.
 */
namespace Rhythm
{
    using System;

    public struct Cache<T>
    {
        public Cache(T data)
        {
            this.Value = data;
            // For a value-type T this is true for every value, including the default that Empty is
            // built from.
            this.HasValue = data != null;
            Cached = true;
            IsCached = true;
            this.hashCode = 0;
        }

        public readonly bool IsCached;

        public readonly bool Cached;

        public readonly bool HasValue;

        public readonly T Value;

        private static readonly System.Type type = typeof(Cache<T>);

        public static readonly Cache<T> Empty = new Cache<T>(default(T));

        private int hashCode;

        public bool Equals(Cache<T> other)
        {
            if (other.Cached != this.Cached)
            {
                return false;
            }

            if (other.HasValue != this.HasValue)
            {
                return false;
            }

            // Null values on both sides count as equal; otherwise the wrapped value's own Equals
            // decides.
            if (other.Value == null)
            {
                return this.Value == null;
            }
            if (this.Value == null)
            {
                return false;
            }
            return this.Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Requires the exact runtime type Cache<T>, so a Cache with a different type argument
            // is never equal.
            if (obj.GetType() != type)
            {
                return false;
            }

            return this.Equals((Cache<T>)obj);
        }

        public override int GetHashCode()
        {
            // Zero means not yet computed; a null value hashes to the hash code of the Cache<T>
            // type itself.
            if (this.hashCode == 0)
            {
                this.hashCode = this.Value != null ? this.Value.GetHashCode() : type.GetHashCode();
            }

            return this.hashCode;
        }

        public static bool operator ==(Cache<T> left, Cache<T> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Cache<T> left, Cache<T> right)
        {
            return !left.Equals(right);
        }
    }
}
