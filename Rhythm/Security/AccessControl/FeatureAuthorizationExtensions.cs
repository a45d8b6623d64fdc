/*
 * Registers Create, Read, Update and Delete operations for TResource in one call. Calling it twice
 * for a type adds the four operations again, since a ConcurrentBag keeps duplicates.
 */
using System;
namespace Rhythm.Security.AccessControl
{
	public static class FeatureAuthorizationExtensions
    {
		public	static void RegisterOperationCRUD<TResource>(this AccessControlManager<FeatureAuthorization> pm)where TResource:class,IFormattable
		{
			pm.RegisterOperation(new Create<TResource>());
			pm.RegisterOperation(new Read<TResource>());
			pm.RegisterOperation(new Update<TResource>());
			pm.RegisterOperation(new Delete<TResource>());

		}
    }
}
