using System;
using System.Diagnostics;

namespace Rhythm.Data.Linq {
	[DebuggerDisplay("Text = {Text}, Junction = {Junction}, Value = {Value}, Type = {Type}")]
	public class ParsedCriterion {

		/// <summary>
		/// 值的类型
		/// </summary>
		public Type Type {
			// Set separately from Value and never derived from it, so it need not match Value's
			// runtime type.
			get;
			set;
		}

		/// <summary>
		/// 值
		/// </summary>
		/// <value>The value.</value>
		public object Value {
			get;
			set;
		}

		/// <summary>
		/// hql部分
		/// </summary>
		/// <value>The text.</value>
		public string Text {
			get;
			set;
		}

		/// <summary>
		/// Gets the junction type.
		/// </summary>
		/// <value>The junction type.</value>
		public JunctionType JunctionType {
			// Holds the enum's zero value when never set.
			get;
			set;
		}

	}
}
