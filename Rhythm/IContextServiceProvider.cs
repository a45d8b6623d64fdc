namespace Rhythm
{
    /// <summary>
    /// 表示一个上下文服务提供者
    /// </summary>
    public interface IContextServiceProvider
    {
        /// <summary>
        /// 从上下文服务里检索服务，如没有返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        bool TryGet<T>(out T value);

        /// <summary>
        /// 从上下文服务里检索服务，如没有返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Get<T>();

        /// <summary>
        /// 从上下文服务里检索带键值的服务，如没有返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        T Get<T>(string name);

        /// <summary>
        /// 检查上下文服务里服务是否存在
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        bool Has<T>();
        /// <summary>
        /// 注册延迟加载服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lazyValue"></param>
        void SetContextValue<T>(ILazyValue<T> lazyValue);
        /// <summary>
        /// 注册带键值的延迟加载服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="lazyValue"></param>
        void SetContextValue<T>(string key, ILazyValue<T> lazyValue);
        /// <summary>
        /// 注册服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        void Set<T>(T value);
        /// <summary>
        /// 注册带键值的服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void Set<T>(string key, T value);
        /// <summary>
        /// 检索延迟加载服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        ILazyValue<T> GetContextValue<T>();
    }
}
