/*
 * Lets code that knows a resource type only at run time call a handler's generic Process method.
 * PermissionHandlerEntry pairs a handler with its constraint type and a per-resource-type cache of
 * proxies. Each PermissionHandlerProxy fixes the generic call to one resource type, so it can be
 * invoked through the non-generic interface.
 */
using System;
using System.Collections.Concurrent;

namespace Rhythm.Security.AccessControl
{
	/// <summary>
	/// Copies of this struct share the same handlerProxyMap instance, so a proxy cached through any
	/// copy is seen by all.
	/// </summary>
	public struct PermissionHandlerEntry<TResult>
	{
		public ConcurrentDictionary<Type,IPermissionHandlerProxy<TResult>> handlerProxyMap;

		public object handler;
		public Type ResourceConstraintType;

		public PermissionHandlerEntry(Type resourceConstraintType,object handler)
		{
			handlerProxyMap=new ConcurrentDictionary<Type, IPermissionHandlerProxy<TResult>> ();
			this.ResourceConstraintType=resourceConstraintType;
			this.handler=handler;
		}
	}

	public class PermissionHandlerProxy<TResource,TResult>:IPermissionHandlerProxy< TResult>
	{
		IAuthorizationHandler<TResource,TResult>handler;
		public PermissionHandlerProxy(IAuthorizationHandler<TResource,TResult>handler)
		{
			this.handler=handler;
		}
		public TResult Process(AuthorizationContext<TResult> context)
		{
			return handler.Process<TResource> (context);
		}
	}
}
