/*
 * Answers feature-permission checks by asking a list of authorization managers in order and
 * stopping at the first one that grants access. The manager array lives in one field that Update
 * replaces. Each public check reads that field once into a local, so a concurrent replacement does
 * not swap the array in the middle of a loop. Multi-operation checks hand each manager to a
 * private static helper. One helper needs that single manager to grant every operation, and the
 * other needs it to grant any one of them.
 */
namespace Rhythm.Security.AccessControl {
    using System;
    using Rhythm.ExceptionHandling;

    /// <summary>
    /// 访问授权辅助类。
    /// </summary>
    public class FeatureAuthorizationHelper : IDisposable 
    {
        /// <summary>
        /// Stored as passed, not copied. If it is null or empty, the single-operation checks return
        /// false.
        /// </summary>
        AuthorizationManager<FeatureAuthorization>[] mgrs;

        public FeatureAuthorizationHelper(params AuthorizationManager<FeatureAuthorization>[] mgrs)
        {
            this.mgrs = mgrs;
        }
        public void Update(AuthorizationManager<FeatureAuthorization>[] mgrs)
        {
            this.mgrs = mgrs;
        }
        /// <summary>
        /// 检查是否具有访问指定资源的某个操作的权限。
        /// </summary>
        /// <param name="actionDef">操作定义对象。</param>
        public bool HasAuth<TResource>(object state, IOperation<TResource> actionDef)
        {
            var mgrs = this.mgrs;
            if(mgrs == null || mgrs.Length == 0) return false;

            for(int i = 0; i < mgrs.Length; i++)
            {
                var ret = mgrs[i].Process(actionDef, state);
                // The null-conditional comparison treats a null result like a denial, and the loop
                // moves on to the next manager.
                if(ret?.Value == true){
                    return true;
                }
            }
            return false;
        }
        public bool HasAuth(object state, IOperation actionDef){
            var mgrs = this.mgrs;
            if(mgrs == null || mgrs.Length == 0) return false;

            for(int i = 0; i < mgrs.Length; i++)
            {
                var ret = mgrs[i].Process(actionDef, state);
                if(ret?.Value == true){
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查是否有权限执行一组操作。
        /// </summary>
        /// <param name="actionDefs">操作定义对象列表。</param>
        public bool HasAuth(object state, params IOperation[] actionDefs)
        {
            var mgrs = this.mgrs;
            // A null or empty operation list counts as granted. This test comes before the manager
            // test, so it returns true even when there are no managers.
            if(actionDefs == null || actionDefs.Length == 0) return true; 

            if(mgrs == null || mgrs.Length == 0) return false;

            // All the operations must be granted by one manager. If manager A grants only op1 and
            // manager B grants only op2, HasAuth(state, op1, op2) is false.
            for(int i = 0; i < mgrs.Length; i++)
            {
                if(HasAuth(state, actionDefs, mgrs[i])){
                    return true;
                }
            }
            return false;
        }
        public bool HasAuthAny(object state, params IOperation[] actionDefs)
        {
            var mgrs = this.mgrs;
            if(actionDefs == null || actionDefs.Length == 0) return true; 

            if(mgrs == null || mgrs.Length == 0) return false;

            for(int i = 0; i < mgrs.Length; i++)
            {
                // True as soon as any manager grants any one of the operations.
                if(HasAuthAny(state, actionDefs, mgrs[i])){
                    return true;
                }
            }
            return false;
        }

        private static bool HasAuth(object state, IOperation[] actionDefs, AuthorizationManager<FeatureAuthorization> mgr)
        {
            for(int i = 0; i < actionDefs.Length; i++)
            {
                var ret = mgr.Process(actionDefs[i], state);
                // Stops at the first operation this manager denies or returns null for.
                if(ret == null || ret.Value == false){
                    return false;
                }
            }
            return true;
        }
        
        private static bool HasAuthAny(object state, IOperation[] actionDefs, AuthorizationManager<FeatureAuthorization> mgr)
        {
            for(int i = 0; i < actionDefs.Length; i++)
            {
                var ret = mgr.Process(actionDefs[i], state);
                if(ret != null && ret.Value == true){
                    return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
        }
    }
}
