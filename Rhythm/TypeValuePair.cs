/*
 * Holds one settable Value of type TValue. The first type parameter, named Type, appears in no
 * member and only makes the constructed type differ per argument.
 */
namespace Rhythm {

    /// <summary>
    /// 类型化的值对
    /// </summary>
    /// <typeparam name="Type"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class TypeValuePair<Type, TValue> {
        public TypeValuePair() { }
        public TypeValuePair(TValue value) {
            this.Value = value;
        }

        public TValue Value {
            get; set;
        }
    }
}
