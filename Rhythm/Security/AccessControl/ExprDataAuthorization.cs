/*
 * Result type that holds a lambda expression and a delegate; its IFormattable ToString ignores
 * format and provider and returns the default object text.
 */
using System;
using System.Linq.Expressions;

namespace Rhythm.Security.AccessControl
{
	[TypeDisplay(Name="数据权限")]
	public class ExprDataAuthorization:IFormattable
	{
		public LambdaExpression Expression
		{
			get;set;
		} 

		public Delegate ExpressionDelegate
		{
			get;set;
		}

		public	string ToString(string format, IFormatProvider formatProvider)
		{
			return base.ToString ();
		}
	}
}
