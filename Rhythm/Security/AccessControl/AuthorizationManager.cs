/*
 * Evaluates authorization for one identity against its PermissionSet. A Process call looks up the
 * permission for the operation, runs each handler whose constraint type accepts the resource type,
 * and merges their results in Combine, optionally caching the merged value per operation. The
 * generic path casts handlers to the typed interface directly; the non-generic path knows the
 * resource type only at run time, so it builds a PermissionHandlerProxy by reflection and keeps it
 * in the handler entry. Update swaps the set and empties the cache under updateLock, which
 * CacheResult also takes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Principal;

namespace Rhythm.Security.AccessControl
{
	public class AuthorizationManager<TAuthorization>
	{

		internal ICombiner<TAuthorization> combiner;

		/// <summary>
		/// Combined results keyed by operation; they hold only for the PermissionSet that produced
		/// them, so Update starts a new, empty one.
		/// </summary>
		ConcurrentDictionary<IOperation,TAuthorization> resultCacheMap;

		internal	PermissionSet ps;

		internal string identityId;

		public	bool CacheEnabled
		{
			get { return cacheEnabled; }
			set {cacheEnabled = value; }
		}

		/// <summary>
		/// Static, so all managers with the same TAuthorization share it; each constructor sets it
		/// to the same value.
		/// </summary>
		private static Type resultType;

		private bool cacheEnabled;

		private readonly object updateLock=new object();


		/// <summary>
		/// The constructor replaces this with the caller's list, which is shared rather than
		/// copied.
		/// </summary>
		internal List<PermissionHandlerEntry<TAuthorization>> handlers = new List<PermissionHandlerEntry<TAuthorization>>();

		public AuthorizationManager (string identityId,List<PermissionHandlerEntry<TAuthorization>> handlers,ICombiner<TAuthorization> combiner,PermissionSet ps,bool cacheEnabled=true)
		{
			if(identityId==null)
			{
				throw new ArgumentNullException("identityId");
			}
            if (combiner==null) {
				throw new ArgumentNullException ("combiner");
			}
			this.combiner=combiner; 
			this.ps=ps;
			this.identityId=identityId;
			this.handlers=handlers;
			resultType=TypeTable<TAuthorization>.Type;
			resultCacheMap=new ConcurrentDictionary<IOperation, TAuthorization> ();

			this.CacheEnabled=cacheEnabled;
		}

		/// <summary>
		/// Holding updateLock keeps CacheResult from putting a result computed against the old set
		/// into the new cache.
		/// </summary>
		public void Update(PermissionSet ps)
		{
			lock(updateLock)
			{
				this.ps=ps;
				resultCacheMap=new ConcurrentDictionary<IOperation, TAuthorization> ();
			}
		}

		private void CacheResult(IOperation actionDef,Permission permission,TAuthorization result)
		{
			lock(updateLock)
			{
				Permission current;
				// Caches only if the set still maps the operation to an equal permission, so a
				// result computed before a concurrent Update is not stored. If two threads finish
				// the same operation, TryAdd keeps the first result.
				if(ps!=null && ps.TryGetPermission(actionDef,out current) && object.Equals(current,permission))
				{
					resultCacheMap.TryAdd(actionDef,result);
				}
			}
		}


		public bool ContainsPermission(IOperation actionType)
		{
			return ps!=null && ps.ContainsPermission(actionType);
		}

        public bool TryGetPermission(IOperation actionType, out Permission permission)
        {
            if (ps == null) {
                permission = null;
                return false;
            }

            return ps.TryGetPermission(actionType, out permission);
        }

		public TAuthorization Process<TResource>(IOperation<TResource> actionDef,object state)
		{
			if(ps==null)
			{
				return default(TAuthorization);
			}
			TAuthorization cache;
			// A cache hit skips both the permission lookup and the handlers; hits depend on the
			// Equals and GetHashCode of the IOperation key.
			if(CacheEnabled && resultCacheMap.TryGetValue (actionDef, out cache))
			{
				return cache;
			}

			Permission permission;

			// An operation with no permission in the set gets default(TAuthorization) and never
			// reaches a handler or Combine.
			if(!ps.TryGetPermission(actionDef,out permission))
			{
				return default(TAuthorization);
			}




           return this.Process<TResource> (actionDef, permission, state);


		}


        internal TAuthorization Process<TResource>(IOperation<TResource> actionDef, Permission permission, object state)
        {

			// The same list goes into the context and collects results, so each handler can read
			// earlier handlers' results through SubResults.
			var list=new List<TAuthorization>(handlers.Count);

			var context=new AuthorizationContext<TAuthorization>(){IdentityId=identityId,Operation=actionDef,State=state,Permission=permission,SubResults=list};
			var type=TypeTable<TResource>.Type;

				TAuthorization result;
			for (int i = 0; i < handlers.Count; i++) {

				var itm=handlers[i];

				
				// Matches handlers registered for the resource type itself or for one of its base
				// types or interfaces.
				if(itm.ResourceConstraintType.IsAssignableFrom(type))
				{

					// The interface is contravariant in the constraint, so a handler registered for
					// a base type passes this cast for a reference-type resource.
					var handler = (IAuthorizationHandler<TResource,TAuthorization>)itm.handler;

					// Get the local result
					result = handler.Process<TResource>( context );
					list.Add( result );
				}
			}



			var combined=Combine(actionDef,type,list);


			context.Result=combined;

			result=combined;

			if(CacheEnabled)
			{
				CacheResult(actionDef,permission,result);
			}

			return result;
        }

		public TAuthorization Process(IOperation actionDef,object state)
		{
			if(ps==null)
			{
				return default(TAuthorization);
			}
			Permission permission;
			TAuthorization cache;
			if(CacheEnabled && resultCacheMap.TryGetValue (actionDef, out cache))
			{
				return cache;
			}

			if(!ps.TryGetPermission(actionDef,out permission))
			{
				return default(TAuthorization);
			}

            return this.Process (actionDef, permission, state);

		}



        internal TAuthorization Process(IOperation actionDef, Permission permission, object state)
        {

			var list=new List<TAuthorization>(handlers.Count);

			var context=new AuthorizationContext<TAuthorization>(){IdentityId=identityId,Operation=actionDef,State=state,Permission=permission,SubResults=list};
			// The resource type is known only at run time here, so typed handler calls go through
			// proxies.
			var type=actionDef.ResourceType;
			for (int i = 0; i < handlers.Count; i++) {

				var itm=handlers[i];
				if(itm.ResourceConstraintType.IsAssignableFrom(type))
				{

					// PermissionHandlerEntry is a struct, but its copies share one
					// ConcurrentDictionary, so proxies cached here persist in the list's entry.
					var handlerMap=itm.handlerProxyMap;

					IPermissionHandlerProxy<TAuthorization> pp;
					if(!handlerMap.TryGetValue(type,out pp))
					{
							// Creates PermissionHandlerProxy<resourceType, TAuthorization> around
							// the handler. Two threads may each build one; TryAdd keeps the first,
							// and the other is used for this call only.
							pp=(IPermissionHandlerProxy<TAuthorization> )Activator.CreateInstance(
								typeof(PermissionHandlerProxy<,>).MakeGenericType(type,resultType)
								,new object[]{itm.handler});

						handlerMap.TryAdd(type,pp);
					}

					// Get the local result
					var subResult = pp.Process( context );
					list.Add( subResult );
				}
			}



			var combined=this.Combine(actionDef,type,list);
			context.Result=combined;

			var result=combined;

			if(CacheEnabled)
			{
				CacheResult(actionDef,permission,result);
			}

			return result;
        }

		/// <summary>
		/// No results throws, naming the resource type; exactly one is returned as is without the
		/// combiner; two or more are merged by the combiner, e.g. FeatureAuthorizationCombiner
		/// turns {true, false} into false.
		/// </summary>
		private TAuthorization Combine(IOperation actionDef,Type resourceType,List<TAuthorization> results)
		{
			var count=	results.Count;
			switch ( count )
			{
				// This can happen if there are no defined handlers for the current action type !
				case 0:
				throw  new InvalidOperationException("Permission Handler for ResourceType#"+resourceType.FullName+" not found.");
				case 1:
				return results[0];
				default:
				if(combiner==null)
				{
					throw new InvalidOperationException("Permission Handler resolved multi result for action '"+JsonUtility.ToJson(actionDef)+", but no registered "+typeof(ICombiner<>).FullName+"<"+resultType.FullName+"> to combine the multi result.");
				}
				return this.combiner.Combine( results );
			}

		}

	}


}
