/*
 * Plain data holder with a tag, a value and a declared value type, and no behavior.
 */
using System;

namespace Rhythm.Security.AccessControl
{
	public class Stub
	{
		public	string Tag{get;set;}
		
		public	object Value{get;set;}

		public Type ValueType{get;set;}
	}
}
