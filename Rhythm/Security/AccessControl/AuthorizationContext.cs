/*
 * Carries one authorization request to every matching handler: identity, operation, permission and
 * caller state; SubResults fills as handlers run, Result holds the combined value.
 */
using System.Collections.Generic;

using System.Security.Principal;

namespace Rhythm.Security.AccessControl
{
	public class AuthorizationContext<TResult>
	{
		public string IdentityId{get;set;}

		public object State{get;set;}

		public List<TResult> SubResults{get;set;}

		public TResult Result{get;set;}
		public	IPrincipal Principal{get;set;}

		public	IOperation Operation{get;set;}
		public	Permission Permission{get;set;}
	}
}
