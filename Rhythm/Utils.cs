/*
 * Static helpers grouped in nested classes: Convert turns strings into primitive, enum, Guid or
 * nullable values, or into comma-separated arrays of them; Date formats times, with relative
 * Chinese phrasing and weekday names; Encryption produces uppercase hex SHA-1 digests. The generic
 * TryParse<T> goes through TryParse(Type,...), which screens null and empty input, unwraps
 * Nullable<T> and then hands off to TryParseInternal. The array overload reuses TryParse<T> only
 * for booleans. Unparseable input returns false, while unsupported target types throw
 * ConvertException. The only shared state is a static splitter array.
 */
using Newtonsoft.Json;
using Rhythm.Code;
using System;
using System.Globalization;
using System.IO;

using System.Text;
using System.Web;

namespace Rhythm
{
	/// <summary>
	/// 工具类
	/// </summary>
	public static class Utils
	{

		/// <summary>
		/// 类型转换
		/// </summary>
		public static class Convert
		{
            /// <summary>
            /// 此方法从系统角度，以从指定类型转换出的结果类型，能否转换为指定类型
            /// </summary>
            public static bool CanConvert(Type convertType)
            {
                // Primitive types pass here, including IntPtr and UIntPtr, whose type code is
                // Object and would otherwise reach the default branch.
                if (convertType.IsPrimitive)
                {
                    return true;
                }
                // Enums are checked before the switch, although an enum's type code is that of its
                // underlying integer and would also pass there.
                if (convertType.IsEnum)
                {
                    return true;
                }

                // The remaining types pass by type code. Among Object-coded types only Guid is
                // accepted, so classes and other structs return false.
                switch (Type.GetTypeCode(convertType))
                {
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                    case TypeCode.Boolean:
                    case TypeCode.Char:
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.DateTime:
                    case TypeCode.String:
                        return true;
                    default:
                        if (TypeTable<Guid>.Type == convertType)
                        {
                            return true;
                        }

                        return false;
                }
            }


            /// <summary>
            /// 尝试将字符串转换为基元类型
            /// </summary>
            /// <param name="typeCode"></param>
            /// <param name="value"></param>
            /// <param name="result"></param>
            /// <returns>成功时返回true，否则为false</returns>
            public static bool TryParse(TypeCode typeCode, string value, out object result)
			{
				// result starts as null. Cases that fail to parse, and the Empty or DBNull cases,
				// end with result still null, so the method returns false.
				result = null;
				switch (typeCode)
				{
					case TypeCode.Empty:
						break;
					// Object-coded targets get the raw string back, so any non-null value succeeds
					// here.
					case TypeCode.Object:
						result = value;
						break;
					case TypeCode.DBNull:
						break;
					// Booleans first accept true or false. Next come integers, where only positive
					// values are true: "5" gives true, while "0" or "-3" give false. Last come ON
					// or OFF in any case.
					case TypeCode.Boolean:
						if (bool.TryParse(value, out bool b))
						{
							result = b;
						}
						else if (int.TryParse(value, out int num))
						{
							result = (num > 0);
						}
						else
						{
							// The null-conditional stops a null value from throwing; no word then
							// matches, and result stays null.
							var upper = value?.ToUpperInvariant();
							if ("ON".Equals(upper) || "TRUE".Equals(upper))
							{
								result = true;
							}
							else if ("OFF".Equals(upper) || "FALSE".Equals(upper))
							{
								result = false;
							}
						}
						break;
					case TypeCode.Char:
						if (char.TryParse(value, out char cVal))
						{
							result = cVal;
						}
						break;
					case TypeCode.SByte:
						if (sbyte.TryParse(value, out sbyte sbVal))
						{
							result = sbVal;
						}
						break;
					case TypeCode.Byte:
						if (byte.TryParse(value, out byte bVal))
						{
							result = bVal;
						}
						break;
					case TypeCode.Int16:
						if (Int16.TryParse(value, out short shVal))
						{
							result = shVal;
						}
						break;
					case TypeCode.UInt16:
						if (ushort.TryParse(value, out ushort ushVal))
						{
							result = ushVal;
						}
						break;
					case TypeCode.Int32:
						if (int.TryParse(value, out int iVal))
						{
							result = iVal;
						}
						break;
					case TypeCode.UInt32:
						if (uint.TryParse(value, out uint uiVal))
						{
							result = uiVal;
						}
						break;
					case TypeCode.Int64:
						if (Int64.TryParse(value, out long iVal64))
						{
							result = iVal64;
						}
						break;
					case TypeCode.UInt64:
						if (UInt64.TryParse(value, out ulong uiVal64))
						{
							result = uiVal64;
						}
						break;
					case TypeCode.Single:
						if (Single.TryParse(value, out float fVal))
						{
							result = fVal;
						}
						break;
					case TypeCode.Double:
						if (double.TryParse(value, out double dVal))
						{
							result = dVal;
						}
						break;
					case TypeCode.Decimal:
						if (decimal.TryParse(value, out decimal decVal))
						{
							result = decVal;
						}
						break;
					case TypeCode.DateTime:
						if (DateTime.TryParse(value, out DateTime dateVal))
						{
							result = dateVal;
						}
						break;
					case TypeCode.String:
						// A null value leaves result null, so the String case succeeds only for
						// non-null input.
						result = value?.ToString();
						break;
					// Type codes not listed above throw rather than return false.
					default:
						throw new ConvertException("System.TypeCode方式只能转换基元类型，如需转换其它类型，请考虑方法的其它重载。");
				}
				// Success means result is non-null, which holds for every parsed value because
				// each one is boxed.
				return result!=null;
			}
			/// <summary>
			/// 尝试将字符串转换为基元类型
			/// </summary>
			/// <param name="convertType"></param>
			/// <param name="str"></param>
			/// <param name="result"></param>
			/// <returns>成功时返回true，否则为false</returns>
			public static bool TryParse(Type convertType, string str, out object result)
			{
				// Null input fails for every target type, before any type is inspected.
				if (str == null)
				{
					result = null;
					return false;
				}

				// An empty string converts only to string. Numeric, enum and Nullable targets fail
				// instead of getting a default.
				if (str.Length == 0)
				{
					if (TypeTable.StringType == convertType)
					{
						result = str;
						return true;
					}

					result = null;
					return false;
				}

				// Nullable<T> is parsed as its T, so "5" for int? yields a boxed int, which
				// TryParse<T> then unboxes to int?.
				if (convertType.IsGenericType && convertType.GetGenericTypeDefinition() == typeof(Nullable<>))
				{					
					return TryParseInternal(convertType.GenericTypeArguments[0], str, out result);
				}

				return TryParseInternal(convertType, str, out result);
			}

			static bool TryParseInternal(Type convertType, string str, out object result)
			{
				// Enums must come before the type-code switch, because Type.GetTypeCode reports an
				// enum's underlying integer code and the value would be parsed as a plain number.
				// Enum.Parse ignores case and also accepts numeric strings, and any exception it
				// throws becomes false.
				if (convertType.IsEnum)
				{
					try
					{

						result = Enum.Parse(convertType, str, true);
						return true;
					}
					catch (Exception)
					{
						result = null;
						return false;
					}
				}

				TypeCode typeCode = Type.GetTypeCode(convertType);

				switch (typeCode)
				{
					// These are the same boolean rules as the TypeCode overload: true or false,
					// then integers with positives as true, then ON, OFF, TRUE or FALSE in any
					// case.
					case TypeCode.Boolean:
						if (bool.TryParse(str, out bool boolValue))
						{
							result = boolValue;
							return true;
						}
						if (int.TryParse(str, out int i))
						{
							result = (i > 0);
							return true;
						}

						// str is non-null here, because TryParse(Type,...) rejects null before it
						// calls in.
						string upper = str.ToUpperInvariant();

						if ("ON".Equals(upper) || "TRUE".Equals(upper))
						{
							result = true;
							return true;
						}
						if ("OFF".Equals(upper) || "FALSE".Equals(upper))
						{
							result = false;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Byte:
						if (byte.TryParse(str, out byte byteValue))
						{
							result = byteValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Char:
						if (char.TryParse(str, out char charValue))
						{
							result = charValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.DateTime:
						if (DateTime.TryParse(str, out DateTime dateTimeValue))
						{
							result = dateTimeValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Decimal:
						if (decimal.TryParse(str, out decimal decimalValue))
						{
							result = decimalValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Double:
						if (double.TryParse(str, out double doubleValue))
						{
							result = doubleValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Int16:
						if (Int16.TryParse(str, out short int16Value))
						{
							result = int16Value;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Int32:
						if (Int32.TryParse(str, out int int32Value))
						{
							result = int32Value;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Int64:
						if (Int64.TryParse(str, out long int64Value))
						{
							result = int64Value;
							return true;
						}
						result = null;
						return false;
					case TypeCode.SByte:
						if (sbyte.TryParse(str, out sbyte sbyteValue))
						{
							result = sbyteValue;
							return true;
						}
						result = null;
						return false;
					case TypeCode.Single:
						if (Single.TryParse(str, out float singleValue))
						{
							result = singleValue;
							return true;
						}
						result = null;
						return false;
					// Strings are returned as given. Only Object-coded types reach the default
					// branch.
					case TypeCode.String:
						result = str;
						return true;
					case TypeCode.UInt16:
						if (ushort.TryParse(str, out ushort uint16Value))
						{
							result = uint16Value;
							return true;
						}
						result = null;
						return false;
					case TypeCode.UInt32:
						if (uint.TryParse(str, out uint uint32Value))
						{
							result = uint32Value;
							return true;
						}
						result = null;
						return false;
					case TypeCode.UInt64:
						if (ulong.TryParse(str, out ulong uint64Value))
						{
							result = uint64Value;
							return true;
						}
						result = null;
						return false;
					default:
						// Guid has the Object type code, so it is matched explicitly.
						if (TypeTable<Guid>.Type == convertType)
						{
							if (Guid.TryParse(str, out Guid guProperutyValue))
							{
								result = guProperutyValue;
								return true;
							}
							result = null;
							return false;
						}
						else
						{
							// Other types are tried through a public static TryParse(string, out
							// T) found by reflection. MakeByRefType builds the out parameter's
							// type for the lookup.
							var mi = convertType.GetMethod("TryParse", new Type[] { TypeTable<string>.Type, convertType.MakeByRefType() });
							if (mi != null)
							{
								// Invoke writes by-ref arguments back into the array, so the null
								// slot receives the out value and is read after the call.
								object[] parameters = new object[] { str, null };

								var boolResult = mi.Invoke(null, parameters);

								// The out slot is read even when parsing fails, so result can hold
								// the type's default rather than null.
								result = parameters[1];

								// A return value that is not a bool counts as success, with
								// whatever the out slot holds.
								if(boolResult is bool)
								{
									return (bool)boolResult;
								}
								else
								{
									return true;
								}
							}
							else
							{
								// Types with no matching TryParse method throw rather than return
								// false.
								throw new ConvertException(string.Format(CultureInfo.InvariantCulture, "不支持到类型\"{0}\"的转换，只能转换基元类型。", convertType.FullName));
							}
						}
				}
			}
			/// <summary>
			/// 尝试将字符串转换为基元类型
			/// </summary>
			/// <typeparam name="T"></typeparam>
			/// <param name="value"></param>
			/// <param name="result"></param>
			/// <returns>成功时返回true，否则为false</returns>
			public static bool TryParse<T>(string value, out T result)
			{
				// The Type overload does the work, and the boxed result is cast to T. This also
				// covers Nullable<T>, because a boxed T unboxes to it.
				if(TryParse(TypeTable<T>.Type, value, out object r))
                {
					result = (T)r;
					return true;
                }
                else
                {
					// Failure gives default(T), for example 0 for int or null for int?.
					result = default(T);
					return false;
				}
			}

			/// <summary>
			/// A shared split set that is only read, used when empty entries are dropped.
			/// </summary>
			static char[] stringToArraySplitter = new char[] { ',' };
			/// <summary>
			/// 尝试将字符串转换为基元类型数组
			/// </summary>
			/// <typeparam name="T">数组项类型</typeparam>
			/// <param name="value"></param>
			/// <param name="result"></param>
			/// <param name="ignoreEmpty">是否忽略空白的项</param>
			/// <returns>成功时返回true，否则为false</returns>
			public static bool TryParse<T>(string value, out T[] result, bool ignoreEmpty = true)
			{
				// result stays null on every false return, including a failure partway through the
				// items.
				result = default(T[]);

				if (value == null)
				{
					return false;
				}

				Type eleType = TypeTable<T>.Type;

				// When T is itself an array type, its element type chooses the parse case.
				if (eleType.IsArray)
				{
					eleType = eleType.GetElementType();
				}

				TypeCode typeCode = Type.GetTypeCode(eleType);

				// Items are split on commas without trimming. With ignoreEmpty, "1,,2" gives two
				// items; without it, the empty middle item fails a numeric parse.
				var strSet = ignoreEmpty ? value.Split(stringToArraySplitter, StringSplitOptions.RemoveEmptyEntries) : value.Split(',');
				int len = strSet == null ? 0 : strSet.Length;
				// len is zero only when ignoreEmpty drops every piece, as with "" or ",,". Without
				// ignoreEmpty, "" yields one empty item.
				if (len == 0)
				{
					return false;
				}

				switch (typeCode)
				{
					case TypeCode.Boolean:
						bool[] boolArray = new bool[len];
						{
							for (int i = 0; i < len; i++)
							{
								// Booleans go through TryParse<bool>, so items such as "ON" or "1"
								// are accepted. The other cases use the stricter parser of their
								// own type.
								if (!TryParse(strSet[i], out bool res))
								{
									return false;
								}
								boolArray[i] = res;
							}
						}
						// The typed array is cast through Array to T[], which succeeds when T is
						// the element type matched by the type code, here bool.
						result = (T[])(Array)boolArray;
						return true;
					case TypeCode.Byte:
						byte[] byteArray = new byte[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!byte.TryParse(strSet[i], out byte res))
								{
									return false;
								}
								byteArray[i] = res;
							}

						}
						result = (T[])(Array)byteArray;
						return true;
					case TypeCode.Char:
						char[] charArray = new char[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Char.TryParse(strSet[i], out char res))
								{
									return false;
								}
								charArray[i] = res;
							}
						}
						result = (T[])(Array)charArray;
						return true;
					// DBNull breaks out of the switch and reaches the final return false.
					case TypeCode.DBNull:
						break;
					case TypeCode.DateTime:
						DateTime[] dateTimeArray = new DateTime[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!DateTime.TryParse(strSet[i], out DateTime res))
								{
									return false;
								}
								dateTimeArray[i] = res;
							}
						}
						result = (T[])(Array)dateTimeArray;
						return true;
					case TypeCode.Decimal:
						decimal[] decimalArray = new decimal[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Decimal.TryParse(strSet[i], out decimal res))
								{
									return false;
								}
								decimalArray[i] = res;
							}
						}
						result = (T[])(Array)decimalArray;
						return true;
					case TypeCode.Double:
						double[] doubleArray = new double[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!double.TryParse(strSet[i], out double res))
								{
									return false;
								}
								doubleArray[i] = res;
							}
						}
						result = (T[])(Array)doubleArray;
						return true;
					case TypeCode.Int16:
						short[] int16Array = new short[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Int16.TryParse(strSet[i], out short res))
								{
									return false;
								}
								int16Array[i] = res;
							}
						}
						result = (T[])(Array)int16Array;
						return true;
					case TypeCode.Int32:
						int[] int32Array = new int[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Int32.TryParse(strSet[i], out int res))
								{
									return false;
								}
								int32Array[i] = res;
							}
						}
						result = (T[])(Array)int32Array;
						return true;
					case TypeCode.Int64:
						long[] int64Array = new long[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Int64.TryParse(strSet[i], out long res))
								{
									return false;
								}
								int64Array[i] = res;
							}
						}
						result = (T[])(Array)int64Array;
						return true;
					case TypeCode.SByte:
						sbyte[] sbyteArray = new sbyte[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!sbyte.TryParse(strSet[i], out sbyte res))
								{
									return false;
								}
								sbyteArray[i] = res;
							}
						}
						result = (T[])(Array)sbyteArray;
						return true;
					case TypeCode.Single:
						float[] singleArray = new float[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!Single.TryParse(strSet[i], out float res))
								{
									return false;
								}
								singleArray[i] = res;
							}
						}
						result = (T[])(Array)singleArray;
						return true;
					// String items are copied as split, so "a, b" yields "a" and " b" with its
					// leading space.
					case TypeCode.String:
						string[] stringArray = new string[len];
						{
							for (int i = 0; i < len; i++)
							{
								stringArray[i] = strSet[i];
							}
						}
						result = (T[])(Array)stringArray;
						return true;
					case TypeCode.UInt16:
						ushort[] UInt16Array = new ushort[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!UInt16.TryParse(strSet[i], out ushort res))
								{
									return false;
								}
								UInt16Array[i] = res;
							}
						}
						result = (T[])(Array)UInt16Array;
						return true;
					case TypeCode.UInt32:
						uint[] UInt32Array = new uint[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!UInt32.TryParse(strSet[i], out uint res))
								{
									return false;
								}
								UInt32Array[i] = res;
							}
						}
						result = (T[])(Array)UInt32Array;
						return true;
					case TypeCode.UInt64:
						ulong[] UInt64Array = new ulong[len];
						{
							for (int i = 0; i < len; i++)
							{
								if (!UInt64.TryParse(strSet[i], out ulong res))
								{
									return false;
								}
								UInt64Array[i] = res;
							}
						}
						result = (T[])(Array)UInt64Array;
						return true;
					case TypeCode.Empty:
					default:
						// Enum items are parsed by name or number, ignoring case. A throw on any
						// item fails the whole array.
						if (eleType.IsEnum)
						{
							T[] enumArray = new T[len];
							{
								for (int i = 0; i < len; i++)
								{
									try
									{
										enumArray[i] = (T)Enum.Parse(eleType, strSet[i],true);
									}
									catch (Exception)
									{
										return false;
									}
								}
							}
							result = (T[])(Array)enumArray;
							return true;
						}
						else if (TypeTable<Guid>.Type == eleType)
						{
							Guid[] gArray = new Guid[len];
							{
								for (int i = 0; i < len; i++)
								{
									Guid g;
									try
									{
										// The Guid constructor throws on a malformed item, and
										// that exception is turned into false.
										g = new Guid(strSet[i]);
									}
									catch (Exception)
									{
										return false;
									}

									gArray[i] = g;
								}
							}
							result = (T[])(Array)gArray;
							return true;
						}
						else
						{
							// Any other element type throws ConvertException.
							throw new ConvertException(string.Format(CultureInfo.InvariantCulture, "不支持到类型\"{0}\"的转换，只能转换基元类型。", eleType.FullName));
						}
				}
				return false;
			}

			static bool IsPrimitiveType(TypeCode typeCode)
			{
				// Every type code except Object and Empty counts here, so DateTime, Decimal,
				// String and DBNull do too.
				return typeCode != TypeCode.Object && typeCode != TypeCode.Empty;
			}
		}

		/// <summary>
		/// 日期相关
		/// </summary>
		public static class Date
		{
            /// <summary>
            /// 获取当前日期时间值
            /// </summary>
            /// <returns></returns>
            public static DateTime GetNow()
            {
                // Returns local time, which FormatToFriendlyDateString compares against.
                return DateTime.Now;
            }

            /// <summary>
            /// 格式化日期为短日期格式
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static string FormatToShotDateString(DateTime value)
            {
                // The invariant culture fixes the Gregorian calendar, so a thread culture with
                // another calendar cannot change the year shown.
                return value.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// 以友好的方式格式化日期字符串
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static string FormatToFriendlyDateString(DateTime value)
            {
                DateTime now = Utils.Date.GetNow();
                // Only past values get relative text. A future value, or one equal to now, falls
                // through to the short date.
                if (value < now)
                {
                    TimeSpan ts = now - value;
                    // Days, Hours and Minutes are components of the span, not totals. A gap of 2
                    // hours 30 minutes gives hours 2 and "2小时前".
                    int days = ts.Days;
                    int hours = ts.Hours;
                    int minutes = ts.Minutes;
                    // From ten whole days back the short date is used instead, while 9 days 23
                    // hours still gives "九天前".
                    if (days < 10)
                    {
                        string dayNumber = string.Empty;
                        switch (days)
                        {
                            case 0:
                                // Less than an hour back shows minutes, e.g. 45 minutes gives
                                // "45分钟前", and under a minute gives "0分钟前".
                                if (hours == 0)
                                {
                                    return minutes.ToString(CultureInfo.InvariantCulture) + "分钟前";
                                }
                                else
                                {
                                    return hours.ToString(CultureInfo.InvariantCulture) + "小时前";
                                }

                            case 1:
                                dayNumber = "一";
                                break;
                            case 2:
                                dayNumber = "二";
                                break;
                            case 3:
                                dayNumber = "三";
                                break;
                            case 4:
                                dayNumber = "四";
                                break;
                            case 5:
                                dayNumber = "五";
                                break;
                            case 6:
                                dayNumber = "六";
                                break;
                            case 7:
                                dayNumber = "七";
                                break;
                            case 8:
                                dayNumber = "八";
                                break;
                            case 9:
                                dayNumber = "九";
                                break;
                        }
                        // Days 1 to 9 choose one numeral each, so 3 days 5 hours back gives "三天前".
                        return dayNumber + "天前";
                    }

                }
                return FormatToShotDateString(value);
            }
            /// <summary>
            /// 系统默认时间
            /// </summary>
            public static readonly DateTime Empty = new DateTime(1990, 1, 1);
            /// <summary>
            /// 星期几
            /// </summary>
            public static class DayOfWeek
            {
                /// <summary>
                /// 获取星期的名称
                /// </summary>
                /// <param name="dayOfWeek"></param>
                /// <param name="culture"></param>
                /// <returns></returns>
                public static string GetWeekDisplayText(System.DayOfWeek dayOfWeek, CultureInfo culture = null)
                {
                    // System.DayOfWeek numbers Sunday as 0 and Monday to Saturday as 1 to 6.
                    return GetWeekDisplayText((int)dayOfWeek,culture);
                }
                static string GetWeekDisplayText(int dayOfWeek, CultureInfo culture = null)
                {
                    // Sunday gets "天", forming "星期天"; Wednesday, numbered 3, becomes "星期三".
                    string weekNumberInLocal = dayOfWeek == 0 ? "天" : NumbericToLocal(dayOfWeek,culture);

                    return "星期" + weekNumberInLocal;
                }
                static string NumbericToLocal(int num, CultureInfo culture = null)
                {
                    int i = 0;
                    string baseStr = null;
                    // Digits 1 to 9 each map to one Chinese numeral, and GetWeekDisplayText passes
                    // only 1 to 6.
                    if (num <= 9)
                    {
                        if (num < 0)
                        {
                            i = -num;
                        }
                        else
                        {
                            baseStr = String.Empty;
                            i = num;
                        }
                    }
                    switch (i)
                    {
                        case 0:
                            baseStr = "零";
                            break;
                        case 1:
                            baseStr = "一";
                            break;
                        case 2:
                            baseStr = "二";
                            break;
                        case 3:
                            baseStr = "三";
                            break;
                        case 4:
                            baseStr = "四";
                            break;
                        case 5:
                            baseStr = "五";
                            break;
                        case 6:
                            baseStr = "六";
                            break;
                        case 7:
                            baseStr = "七";
                            break;
                        case 8:
                            baseStr = "八";
                            break;
                        case 9:
                            baseStr = "九";
                            break;
                    }

                    return baseStr;
                }
            }


        }

        /// <summary>
        /// 加密算法
        /// </summary>
        public static class Encryption
		{
            /// <summary>
            /// 加密
            /// </summary>
            /// <param name="encryptingString"></param>
            /// <param name="encryptFormat"></param>
            /// <returns></returns>
            public static string Encrypt(string encryptingString, string encryptFormat)
			{

				// Format names are compared ordinally, ignoring case, so "MD5" or "Sha1" also
				// match. Any other format returns the input unchanged.
				if (String.Compare(encryptFormat, "md5", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(encryptFormat, "sha1", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return GetSwcSHA1(encryptingString);
				}

				return encryptingString;
			}
            /// <summary>
            /// 安全加密算法
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static string GetSwcSHA1(string value)
			{
				System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
				// The UTF-8 bytes of value are hashed, and the loop turns each of the 20 hash
				// bytes into two uppercase hex digits, giving 40 characters.
				byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
				string result = "";
				for (int i = 0; i < hash.Length; i++)
				{
					result += hash[i].ToString("x2").ToUpperInvariant();
				}
				return result;
			}
            public static string EncryptMD5(string encryptingString)
            {
                return Encrypt(encryptingString, "md5");
            }
        }
    }
}
