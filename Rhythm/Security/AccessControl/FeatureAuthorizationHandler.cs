/*
 * Handler for every resource type, since its constraint is object. It returns the
 * FeatureAuthorization stored in the permission's Rights under that type, or null when Rights is
 * null, empty or lacks the entry.
 */
using System;

namespace Rhythm.Security.AccessControl
{
	public class FeatureAuthorizationHandler:IAuthorizationHandler<object,FeatureAuthorization>
	{
		

		public FeatureAuthorization Process<TResource> (AuthorizationContext<FeatureAuthorization> context)
		{
			var d=context.Permission.Rights;
			
			if(d==null||d.Count==0)
			{
				return null;
			}
			object s;
			if(!d.TryGetValue(TypeTable<FeatureAuthorization>.Type,out s))
			{
				return null;
			}
			return (FeatureAuthorization)s;
		}
	}
}
