/*
 * Keeps one AuthorizationManager per identity id and sends permission queries and Process calls to
 * the manager for the given id. Bulk updates build a new dictionary and swap it in. An
 * asynchronous update is published through updateTask, and every reader waits on it before using
 * the map. Handlers registered here go into one list that each per-identity manager holds by
 * reference. Every Update overload raises PermissionUpdate; operations and rights-type settings
 * are stored and exposed but no method here consults them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;
using Rhythm.Logging;
using Rhythm.Threading.Tasks;

namespace Rhythm.Security.AccessControl
{
	/// <summary>
	/// Describes one kind of rights value; RightsType is the key under which the setting is stored
	/// in RightsTypes.
	/// </summary>
	public class RightsTypeSetting
	{
		public Type RightsType
		{
			get;set;
		}

		/// <summary>
		/// ResourceTypeConstraints and Items are only stored; no method here reads them.
		/// </summary>
		public Type[] ResourceTypeConstraints
		{
			get;set;
		}

		public Dictionary<string,object> Items
		{
			get;set;
		}
	}

	public class AccessControlManager<TAuthorization>:IAccessControlManager<TAuthorization>
	{
		/// <summary>
		/// Settable process-wide slot; nothing in this class assigns it.
		/// </summary>
		public	static AccessControlManager<TAuthorization> Instance{get;set;}
        private ICombiner<TAuthorization>combiner;

		private ILogger logger=Log.For<AccessControlManager<TAuthorization>>();

		/// <summary>
		/// Shared by reference with every AuthorizationManager this class creates, so a handler
		/// registered after an update still reaches existing managers; entries run in registration
		/// order.
		/// </summary>
		List<PermissionHandlerEntry<TAuthorization>> handlers = new List<PermissionHandlerEntry<TAuthorization>>();


		public ConcurrentBag<IOperation> Operations{get{return operations;}set{ operations = value;}}
		public ConcurrentDictionary<Type,RightsTypeSetting> RightsTypes{get{return rightsTypes;}set{ rightsTypes = value;}}

		/// <summary>
		/// Bulk updates replace the whole dictionary rather than editing it, so a reader that
		/// already holds the reference keeps a consistent snapshot.
		/// </summary>
		private Dictionary<string,AuthorizationManager<TAuthorization>> idPermissionMap=new Dictionary<string,AuthorizationManager<TAuthorization>>();

		private ConcurrentDictionary<Type,RightsTypeSetting> rightsTypes=new ConcurrentDictionary<Type, RightsTypeSetting>();

		private ConcurrentBag<IOperation> operations = new ConcurrentBag<IOperation>();

		public event EventHandler PermissionUpdate;

		public bool CacheEnabled
		{
			get { return cacheEnabled; }
			set {cacheEnabled = value; }
		}

		private bool cacheEnabled;

		/// <summary>
		/// cacheEnabled is only stored in CacheEnabled; the per-identity managers built by Update
		/// always get caching on.
		/// </summary>
		public AccessControlManager (ICombiner<TAuthorization> combiner,bool cacheEnabled=true)
		{

            if (combiner==null) {
				throw new ArgumentNullException ("combiner");
			}
            this.combiner = combiner;
            this.idPermissionMap=new Dictionary<string,AuthorizationManager<TAuthorization>>();
			this.cacheEnabled = cacheEnabled;
		}

		/// <summary>
		/// Builds the map before storing cacheEnabled; the PermissionUpdate raised by that Update
		/// has no subscribers, since none can attach before the constructor returns.
		/// </summary>
		public AccessControlManager (ICombiner<TAuthorization> combiner, IList<IGrouping<string,Permission>> collection,bool cacheEnabled=true)
		{
			if(collection==null)
			{
				throw new ArgumentNullException ("collection");
			}

            if (combiner==null) {
				throw new ArgumentNullException ("combiner");
			}
            this.combiner = combiner;
            this.Update(collection);
			this.cacheEnabled = cacheEnabled;
		}

		public void RegisterOperation(IOperation op)
		{
		
			if(op==null)
				throw new ArgumentNullException("op");
			operations.Add(op);
		}
		/// <summary>
		/// Overwrites setting.RightsType with the type for TRights before storing. TryAdd keeps the
		/// first setting for a type, so registering the same type again is ignored without error.
		/// </summary>
		public void RegisterRightsTypes<TRights>(RightsTypeSetting setting)
		{
			if(setting==null)
				throw new ArgumentNullException("setting");
			setting.RightsType=TypeTable<TRights>.Type;
			rightsTypes.TryAdd(setting.RightsType,setting);
		
		}

		/// <summary>
		/// Same as the generic overload, but the caller must fill RightsType; duplicates are
		/// likewise ignored.
		/// </summary>
		public void RegisterRightsTypes( RightsTypeSetting setting)
		{
			if(setting==null)
				throw new ArgumentNullException("setting");
			if(setting.RightsType==null)
				throw new ArgumentNullException("setting.RightsType");
			rightsTypes.TryAdd(setting.RightsType,setting);
		
		}

		/// <summary>
		/// Pairs the handler with its constraint type; a manager runs it for any resource type
		/// assignable to that type, e.g. a handler for object runs for every resource.
		/// </summary>
		public void RegisterHandler<TResourceConstraint>(IAuthorizationHandler<TResourceConstraint,TAuthorization> handler)
		{
			if(handler==null)
				throw new ArgumentNullException("handler");
			handlers.Add(new PermissionHandlerEntry<TAuthorization>(TypeTable<TResourceConstraint>.Type,handler));
        }

		/// <summary>
		/// Non-null only while an asynchronous update is running; readers copy it to a local first,
		/// so a concurrent reset to null cannot fall between the check and Wait.
		/// </summary>
		private Task updateTask;

		/// <summary>
		/// While the task is pending, readers block on updateTask. If the task fails, updateTask
		/// is cleared, so later readers use the map that is still in place.
		/// </summary>
		public async Task UpdateAsync(Task<Dictionary<string,List<Permission>>> task,IContext wc)
		{
			updateTask=task;
			try {
				// If the task faults, await rethrows, Update is skipped and the previous map stays
				// in place.
				Update(await task);
			} finally {
				updateTask=null;
			}
		}

		/// <summary>
		/// Returns void, so the caller gets no task to await; on failure the error is wrapped in a
		/// TaskException that carries the task's error text, then logged and rethrown.
		/// </summary>
		public async void UpdateAsync(Task<IEnumerable<IGrouping<string,Permission>>> task)
		{
			try {
				updateTask=task;
				Update(await task);
				updateTask=null;
			} catch (Exception e) {
				updateTask=null;
				var ex=new TaskException(task,"Error AccessControlManager UpdateAsync"+TaskException.GetTaskErrorMessage(task),e);
				logger.Error(ex.Message, ex);
				throw ex;
			}

		}

		/// <summary>
		/// Materializes the groups once, builds a fresh map keyed by each group's Key and swaps it
		/// in with one assignment. Null or empty input clears all permissions. Two groups with the
		/// same Key make map.Add throw before the swap, so the previous map stays.
		/// </summary>
		public void Update(IEnumerable<IGrouping<string,Permission>> collection)
		{
			var arr=collection==null?null:collection.ToArray();
			if(arr==null ||arr.Length==0)
			{
				idPermissionMap=new Dictionary<string,AuthorizationManager<TAuthorization>>();
				
			}else
			{
				var map=new Dictionary<string,AuthorizationManager<TAuthorization>>(arr.Length);

				for(int i=0;i<arr.Length;i++)
				{
					var item=arr[i];
					var id=item.Key;
					// Each identity gets its own manager, with caching on and a PermissionSet
					// built from that group's permissions.
					map.Add(id,new AuthorizationManager<TAuthorization>(id,handlers,combiner,new PermissionSet(item),true));
				}

				idPermissionMap=map;
			}

			RaiseEvent();

		}

		/// <summary>
		/// Copies the delegate to a local so a concurrent unsubscribe cannot null it between check
		/// and call. Subscriber exceptions are logged and swallowed, so they never undo an update;
		/// the event args are null.
		/// </summary>
		void RaiseEvent()
		{
				try
				{
					var p=PermissionUpdate;
					if(p!=null)
						p(this,null);
				}catch(Exception e)
				{
					logger.Error("Error invoke AccessControl Update event",e);
				}
		}

		/// <summary>
		/// Dictionary form of the bulk update with the same rules: null or empty clears the map,
		/// otherwise a new map replaces the old one.
		/// </summary>
		public void Update(Dictionary<string,List<Permission>> collection)
		{

			if(collection==null ||collection.Count==0)
			{
				idPermissionMap=new Dictionary<string,AuthorizationManager<TAuthorization>>();
			}else
			{

				var map=new Dictionary<string,AuthorizationManager<TAuthorization>>(collection.Count);

				foreach (var item in collection) {
					var id=item.Key;
					map.Add(id,new AuthorizationManager<TAuthorization>(id,handlers,combiner,new PermissionSet(item.Value),true));
				}

				idPermissionMap=map;

			}

			RaiseEvent();
		}


		/// <summary>
		/// A null sequence becomes a null PermissionSet, giving the identity a manager whose
		/// queries return false or default.
		/// </summary>
		public void Update(string identityId,IEnumerable<Permission>permissions)
		{
			if(identityId==null)
				throw new ArgumentNullException("identityId");

				this.Update(identityId,permissions==null?null:new PermissionSet(permissions));
		}


		public void Update(string identityId, PermissionSet permissions)
		{
			if(identityId==null)
				throw new ArgumentNullException("identityId");

			var manager=new AuthorizationManager<TAuthorization>(identityId,handlers,combiner,permissions,true);

			// An existing key is overwritten in the current map; a new key goes into a copy that
			// is then swapped in, so inserts happen on a dictionary no other thread is reading.
			if(idPermissionMap.ContainsKey(identityId))
			{
				idPermissionMap[identityId]=manager;
			}else
			{

				var n=new Dictionary<string,AuthorizationManager<TAuthorization>>(idPermissionMap);
				n[identityId]=manager;

				idPermissionMap=n;
			}

			RaiseEvent();
		}

		public bool TryGetManager(string identityId,out AuthorizationManager<TAuthorization>permissionChecker)
		{
			// Blocks until a running asynchronous update finishes; if that update faults, Wait
			// throws an AggregateException to readers that were already waiting.
			var t=updateTask;
			if(t!=null) t.Wait();

			if(identityId==null)
				throw new ArgumentNullException("identityId");
			return idPermissionMap.TryGetValue(identityId,out  permissionChecker);
		}

		public bool TryGetPermissionSet(string identityId,out PermissionSet ps)
		{
			var t=updateTask;
			if(t!=null) t.Wait();

			if(identityId==null)
				throw new ArgumentNullException("identityId");

			AuthorizationManager<TAuthorization> manager;
			if(!idPermissionMap.TryGetValue(identityId,out  manager))
			{
				ps=null;
				return false;
			}
			// Returns the manager's set as is, which is null for an identity updated with null
			// permissions.
			ps=manager.ps;
			return true;

		}

		public bool ContainsPermission(string identityId,IOperation actionType)
		{
			
			var t=updateTask;
			if(t!=null) t.Wait();


			if(identityId==null)
				throw new ArgumentNullException("identityId");

			AuthorizationManager<TAuthorization> manager;
			if(!idPermissionMap.TryGetValue(identityId,out  manager))
			{
				return false;
			}
			return manager.ContainsPermission(actionType);

		}

		public bool TryGetPermission(string identityId,IOperation  actionType,out Permission permission)
		{
			
			var t=updateTask;
			if(t!=null) t.Wait();

			AuthorizationManager<TAuthorization> manager;
			if(!idPermissionMap.TryGetValue(identityId,out  manager))
			{
				permission=null;
				return false;
			}
			return manager.TryGetPermission(actionType,out permission);
		}

		/// <summary>
		/// An unknown identity yields default(TAuthorization), e.g. null for FeatureAuthorization,
		/// without running any handler.
		/// </summary>
		public TAuthorization Process<TResource>(string identityId,IOperation<TResource> actionDef,object state)
		{
			var t=updateTask;
			if(t!=null) t.Wait();

			AuthorizationManager<TAuthorization> manager;
			if(!idPermissionMap.TryGetValue(identityId,out  manager))
			{
				return default(TAuthorization);
			}

			return manager.Process<TResource>(actionDef,state);
		}

		/// <summary>
		/// Non-generic form: the manager reads the resource type from actionDef.ResourceType at run
		/// time instead of from TResource.
		/// </summary>
		public TAuthorization Process(string identityId,IOperation actionDef,object state)
		{
			
			var t=updateTask;
			if(t!=null) t.Wait();

			AuthorizationManager<TAuthorization> manager;
			if(!idPermissionMap.TryGetValue(identityId,out  manager))
			{
				return default(TAuthorization);
			}

			return manager.Process(actionDef,state);
		}
	}

}
