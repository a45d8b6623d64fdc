/*
 * Wraps a CultureInfo and caches its hash code, string form, name and native name whenever the
 * CultureInfo property is set, so later reads never go back to the CultureInfo. The static
 * GetCulture overloads build a new wrapper from a thread's UI culture, a CultureInfo, a culture
 * name or a culture number. GetCurrentCulture hands out the shared Default instance. Equality
 * follows the wrapped CultureInfo and GetHashCode returns the cached hash, so the two agree.
 */
using System.Globalization;
using System.Threading;
using System;
using System.Diagnostics;

namespace Rhythm.Globalization
{
    [DebuggerDisplay("Name = {Name},NativeName = {NativeName}")]
    [Serializable]
    public class Culture
    {
        /// <summary>
        /// Static, so one value is shared by every thread; the Default getter fills it on first
        /// read.
        /// </summary>
        private static Culture @default;
        private string name;
        private string nativeName;
        private string tostring;
        private int hashCode;
        private CultureInfo cultureInfo;

        /// <summary>
        /// 如果未指定自定义值，则读取当前线程所在计算机的默认语言设置。
        /// </summary>
        public static Culture Default
        {
            // The first read with nothing assigned builds the culture from the machine's installed
            // UI culture, not the thread's culture. Assigning null makes the next read build it
            // again.
            get
            {
                if (@default == null)
                {
                    @default = Culture.GetCulture(CultureInfo.InstalledUICulture.Name);
                }
                return @default;
            }
            set
            {
                @default = value;
            }
        }

        /// <summary>
        /// 语言区域对象
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                return this.cultureInfo;
            }
            // Every cached field is recomputed here, which keeps Name, NativeName, ToString and
            // GetHashCode in step with the wrapped value. A null value gives hash 0, the text
            // "none" and null names.
            set
            {
                this.cultureInfo = value;
                if (value == null)
                {
                    hashCode = 0;
                    tostring = "none";
                    name = null;
                    nativeName = null;
                }
                else
                {
                    this.hashCode = value.GetHashCode();
                    this.tostring = value.ToString();
                    this.name = value.Name;
                    this.nativeName = value.NativeName;
                }
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string NativeName
        {
            get
            {
                return this.nativeName;
            }
        }

        /// <summary>
        /// Leaves every cached field at its default until CultureInfo is set, so ToString and Name
        /// return null.
        /// </summary>
        public Culture()
        {
        }

        public Culture(CultureInfo ci)
        {
            this.CultureInfo = ci;
        }

        public override int GetHashCode()
        {
            return this.hashCode;
        }

        /// <summary>
        /// Two wrappers whose CultureInfo is null compare equal, which matches their shared hash of
        /// 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Culture m = obj as Culture;
            if (m == null)
            {
                return false;
            }
            return object.Equals(m.cultureInfo, this.cultureInfo);
        }

        public override string ToString()
        {
            return tostring;
        }

        /// <summary>
        /// 获取当前语言区域设置
        /// </summary>
        /// <returns>当前语言区域设置</returns>
        public static Culture GetCurrentCulture()
        {
            return Culture.Default ?? Culture.GetCulture(Thread.CurrentThread);
        }

        public static Culture GetCulture(Thread thread)
        {
            return new Culture(thread.CurrentUICulture);
        }

        public static Culture GetCulture(CultureInfo cl)
        {
            return new Culture(cl);
        }

        public static Culture GetCulture(string name)
        {
            return new Culture(CultureInfo.GetCultureInfo(name));
        }

        public static Culture GetCulture(string name, string altName)
        {
            return new Culture(CultureInfo.GetCultureInfo(name, altName));
        }

        public static Culture GetCulture(int culture)
        {
            return new Culture(CultureInfo.GetCultureInfo(culture));
        }
    }
}
