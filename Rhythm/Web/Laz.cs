/*
 * Wraps a value with a flag that records whether it was ever set, which lets a null result be
 * cached. A default Laz<T> reads as unset, with a default Value.
 */
namespace Rhythm.Web
{
    public struct Laz<T>
    {
        private T value;

        private bool hasValue;
        private bool isNull;

        public Laz(T value)
        {
            this.value = value;
            this.hasValue = true;
            this.isNull = value == null;

        }

        public T Value => this.value;
        public bool HasValue => this.hasValue;
        public bool IsNull => this.isNull;

        /// <summary>
        /// Any assignment of a T, including null, produces a Laz whose HasValue is true.
        /// </summary>
        public static implicit operator Laz<T>(T value)
        {
            return new Laz<T>(value);
        }

        public static explicit operator T(Laz<T> value)
        {
            return value.value;
        }


    }
}
