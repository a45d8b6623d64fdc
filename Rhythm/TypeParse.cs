/*
 * Parses a string into T once, at construction, through Utils.Convert.TryParse, and keeps the
 * outcome. IsNull reports a null or empty input, IsValid reports whether parsing succeeded, and
 * Default is the fallback that ValueOrDefault returns when parsing failed.
 */
using Rhythm.Diagnostics;
using System;
using System.Diagnostics;

namespace Rhythm
{
    [DebuggerDisplay("IsNull = {IsNull},IsValid = {IsValid},str = {str},value = {value},Default={Default}")]
    public class TypeParse<T>
    {
        private T value;
        private string str;

        public TypeParse() : this(null, default(T))
        {
 
        }
        public TypeParse(string str) :this(str, default(T))
        {
      
        }

        public TypeParse(string str, T defalut)
        {
            this.str = str;
            // IsNull and IsValid are independent, so an empty string is marked null while IsValid
            // still follows the result of TryParse.
            this.IsNull = string.IsNullOrEmpty(str);
            this.IsValid = Utils.Convert.TryParse<T>(str, out this.value);
            this.Default = defalut;
        }

        /// <summary>
        /// 获取值
        /// <remarks>
        /// 如果转换失败则抛出 ConvertException
        /// </remarks>
        /// </summary>
        /// <exception cref="ConvertException">如果转换失败则抛出该异常</exception>
        public T Value
        {
            get
            {
                if (!this.IsValid)
                {
                    throw new ConvertException(StringUtility.Format("无法将字符串 {0} 转换为\"{1}\"类型", str, typeof(T).FullName));
                }
                return this.value;
            }
            set
            {
                this.value = value;
                // Assigning always marks the value valid; for value types IsNull becomes false,
                // because a value type never equals null.
                this.IsNull = value == null;
                this.IsValid = true;
            }
        }
        /// <summary>
        /// 获取安全状态下的值 如果转换失败则返回 Default 值
        /// </summary>
        public T ValueOrDefault()
        {
            if (!this.IsValid)
            {
                return this.Default;
            }
            return this.value;
        }
        public bool IsNull { get; set; }
        public bool IsValid { get; set; }
        public T Default { get; set; }



    }
}
