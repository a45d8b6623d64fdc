/*
 * Base for handlers whose permission keeps a TRights value in its Rights map. Process returns
 * default when Rights is null or empty, has no entry under the type for TRights, or that entry is
 * null; otherwise it passes the value to Parse.
 */
using System;
namespace Rhythm.Security.AccessControl
{
	public abstract class AuthorizationHandlerBase<TResourceConstraint,TResult,TRights>:IAuthorizationHandler<TResourceConstraint,TResult>
	{
		protected abstract TResult Parse<TResource>(AuthorizationContext<TResult> context,TRights rights)where TResource:TResourceConstraint;
		
		public	TResult Process<TResource>(AuthorizationContext<TResult> context)where TResource:TResourceConstraint
		{
			var d = context.Permission.Rights;

			if(d==null||d.Count==0)
			{
				return default(TResult);
			}

			object status;
			if(!d.TryGetValue(TypeTable<TRights>.Type,out status) || status==null)
			{
				return default(TResult);
			}

			// A stored value of another type throws InvalidCastException here.
			var rights=(TRights)status;

			return this.Parse<TResource>(context,rights);
		}
	}
}
