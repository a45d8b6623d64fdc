/*
 * Holds per-context values in two maps, one keyed by type and one by string. Each entry pairs an
 * ILazyValue with a created flag. Reads go through TryGet, which first uses a factory added to
 * this instance, then one resolved from the dependency manager; for a missing key it creates a
 * lazy value and stores it. Without any factory, only values already set are found. Set stores
 * constant values or feeds a pending lazy value. Dispose disposes the stored values, and after it
 * reads and writes throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm.Context
{
    [Serializable]
    public class ContextServiceProvider : IContextServiceProvider
    {
        /// <summary>
        /// Used only as the fallback source of factories when none was added to this instance.
        /// </summary>
        private ContextDependencyManager _dependency;

        /// <summary>
        /// Passed to each factory's Create when a value is built.
        /// </summary>
        private IContext _context;

        public ContextServiceProvider(ContextDependencyManager dependency, IContext context)
        {
            _dependency = dependency;
            _context = context;

            contextValueTypeMap = new Dictionary<Type, ContextValueEntry>(5);
            contextValueKeyMap = new Dictionary<string, ContextValueEntry>(0);
        }

        private Dictionary<Type, ContextValueEntry> contextValueTypeMap;

        private Dictionary<string, ContextValueEntry> contextValueKeyMap;

        private bool isDisposed = false;

        #region IContextServiceProvider 成员
        /// <summary>
        /// Returns false only when T has no entry and no factory can be found. When a factory
        /// exists, a missing value is created and stored first.
        /// </summary>
        public bool TryGet<T>(out T value)
        {
            var t = TypeTable<T>.Type;
            return TryGetValue<Type, T>(contextValueTypeMap, t, out value);
        }

        /// <summary>
        /// Throws InvalidOperationException naming the type when TryGet finds nothing.
        /// </summary>
        public T Get<T>()
        {
            if (!TryGet(out T value))
            {
                throw new InvalidOperationException("Not registered Context Object " + TypeTable<T>.Type.FullName);
            }
            return value;
        }

        /// <summary>
        /// The factory is still looked up by T, so a named read of a type that has a factory
        /// creates and stores a new value under that name.
        /// </summary>
        public T Get<T>(string name)
        {
            // Read under the key exactly as Set and SetContextValue store it.
            if (!TryGetValue<string, T>(contextValueKeyMap, name, out var value))
            {
                throw new InvalidOperationException("Not registered Context Object " + TypeTable<T>.Type.FullName + "#" + name);
            }
            return value;
        }

        /// <summary>
        /// Checks only the type map and consults no factories, so it returns false for a type that
        /// Get would create.
        /// </summary>
        public bool Has<T>()
        {
            var t = TypeTable<T>.Type;
            return contextValueTypeMap.ContainsKey(t);
        }

        /// <summary>
        /// Replaces any existing entry and copies the lazy value's own IsCreated flag.
        /// </summary>
        public void SetContextValue<T>(ILazyValue<T> lazyValue)
        {
            var t = TypeTable<T>.Type;
            SetContextValue(contextValueTypeMap, t, lazyValue);
        }

        public void SetContextValue<T>(string key, ILazyValue<T> lazyValue)
        {
            SetContextValue(contextValueKeyMap, key, lazyValue);
        }

        /// <summary>
        /// The key comes from the generic argument T, not the runtime type of value, so
        /// Set&lt;object&gt;(x) and Set&lt;Foo&gt;(x) are stored separately.
        /// </summary>
        public void Set<T>(T value)
        {
            var t = TypeTable<T>.Type;
            TrySetValue(contextValueTypeMap, t, value);
        }

        public void Set<T>(string key, T value)
        {
            TrySetValue(contextValueKeyMap, key, value);
        }
        #endregion

        /// <summary>
        /// Returns the lazy wrapper without forcing its value, or null when there is no entry.
        /// </summary>
        public ILazyValue<T> GetContextValue<T>()
        {
            if (TryGet(contextValueTypeMap, TypeTable<T>.Type, out ILazyValue<T> value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Adds a factory for T to this context alone; the first one added for a type is kept.
        /// </summary>
        public void Add<T>(ILazyValueFactory<T> provider)
        {
            // The factory map is allocated on the first Add, so instances without their own
            // factories skip it.
            if (factories == null)
            {
                factories = new Dictionary<Type, ILazyValueFactory>();
            }
            factories.TryAdd(TypeTable<T>.Type, provider);
        }

        /// <summary>
        /// Per-instance factories, checked before the dependency manager. These are keyed by value
        /// type even when the value map is keyed by string.
        /// </summary>
        private Dictionary<Type, ILazyValueFactory> factories;

        /// <summary>
        /// Forces the lazy value through GetValue, so building it can run here.
        /// </summary>
        private bool TryGetValue<TKey, TValue>(Dictionary<TKey, ContextValueEntry> dic, TKey key, out TValue value)
        {
            if (TryGet(dic, key, out ILazyValue<TValue> lazyValue))
            {
                value = lazyValue.GetValue();
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Throws ObjectDisposedException after disposal. An entry not yet created keeps its own lazy
        /// value, now marked created, a created entry is returned as is, and a missing key gets a new
        /// value stored under it.
        /// </summary>
        private bool TryGet<TKey, TValue>(Dictionary<TKey, ContextValueEntry> dic, TKey key, out ILazyValue<TValue> value)
        {
            // A null map counts as disposed as well.
            if (isDisposed || dic == null)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            var exist = dic.TryGetValue(key, out ContextValueEntry entry);
            ILazyValueFactory<TValue> provider = null;
            if (factories != null && factories.TryGetValue(TypeTable<TValue>.Type, out var added))
            {
                provider = (ILazyValueFactory<TValue>)added;
            }
            // A factory added to this instance takes precedence over resolving one from the
            // dependency manager.
            if (provider != null || _dependency.TryResolve<ILazyValueFactory<TValue>>(out provider))
            {
                if (exist)
                {
                    if (!entry.IsCreated)
                    {
                        value = (ILazyValue<TValue>)entry.Value;
                        dic[key] = new ContextValueEntry { IsCreated = true, Value = value };
                        return true;
                    }
                    else
                    {
                        value = (ILazyValue<TValue>)entry.Value;
                        return true;
                    }
                }
                else
                {
                    // A value is created only for a missing key. It is stored so later reads
                    // return the same lazy value.
                    value = provider.Create(_context);
                    dic[key] = new ContextValueEntry { IsCreated = true, Value = value };
                    return true;
                }
            };
            // A value set on this context without a factory is returned as it is.
            if (exist)
            {
                value = (ILazyValue<TValue>)entry.Value;
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Returns 0 when a new key is stored, 1 when a created entry is replaced with a constant,
        /// and 2 when the value is pushed into a pending lazy value. The callers shown ignore the
        /// result.
        /// </summary>
        private int TrySetValue<TKey, TValue>(Dictionary<TKey, ContextValueEntry> dic, TKey key, TValue value)
        {
            if (isDisposed || dic == null)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
            if (dic.TryGetValue(key, out ContextValueEntry entry))
            {
                if (!entry.IsCreated)
                {
                    // The cast requires the pending lazy value to hold TValue. A different type
                    // raises InvalidCastException.
                    var lazyValue = (ILazyValue<TValue>)entry.Value;
                    lazyValue.SetValue(value);
                    return 2; //替代
                }
                else
                {
                    dic[key] = new ContextValueEntry { Value = new ConstantLazyValue<TValue>(value, true), IsCreated = true };
                    return 1; //添加
                }
            }
            else
            {
                dic[key] = new ContextValueEntry { Value = new ConstantLazyValue<TValue>(value, true), IsCreated = true };
                return 0; //添加
            }
        }

        /// <summary>
        /// Overwrites any entry unconditionally and does no disposed check.
        /// </summary>
        private void SetContextValue<TKey, TValue>(Dictionary<TKey, ContextValueEntry> dic, TKey key, ILazyValue<TValue> lazyValue)
        {
            dic[key] = new ContextValueEntry
            {
                IsCreated = lazyValue.IsCreated,
                Value = lazyValue,
            };
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes both maps and keeps the first failure from each. Two different failures are
        /// combined into an AggregateException; a single one is rethrown. isDisposed is set in
        /// finally even if disposal throws, so a second Dispose does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (isDisposed) return;
            try
            {
                var typeException = DisposeReturnEx(contextValueTypeMap);
                var keyException = DisposeReturnEx(contextValueKeyMap);

                var ex = typeException ?? keyException;
                if (ex != null)
                {
                    if (keyException != null && typeException != keyException)
                    {
                        throw NewAggregateException(new[] { typeException, keyException });
                    }
                    throw ex;
                }
            }
            finally
            {
                isDisposed = true;
            }
        }

        /// <summary>
        /// Returns the exception instead of throwing, so the second map is still disposed after a
        /// failure in the first.
        /// </summary>
        private Exception DisposeReturnEx<TKey>(Dictionary<TKey, ContextValueEntry> list)
        {
            if (list != null && list.Count > 0)
            {
                try
                {
                    Dispose(list);
                }
                catch (Exception ex)
                {
                    return ex;
                }
                finally
                {
                    contextValueTypeMap = null;
                    isDisposed = true;
                }
            }
            return null;
        }

        private void Dispose<TKey>(Dictionary<TKey, ContextValueEntry> list)
        {
            // With a single entry, its exception propagates directly and an entry with a null
            // value is skipped.
            if (list.Count == 1)
            {
                list.Values.First().Value?.Dispose();
            }
            else
            {
                // Every entry is disposed even if earlier ones fail. One failure is rethrown as it
                // is; several are wrapped together.
                var exList = new List<Exception>();
                foreach (var item in list)
                {
                    if (item.Value.Value != null)
                    {
                        try
                        {
                            item.Value.Value.Dispose();
                        }
                        catch (Exception ex)
                        {
                            exList.Add(ex);
                        }
                    }
                }
                if (exList.Count > 0)
                {
                    if (exList.Count == 1)
                    {
                        throw exList[0];
                    }
                    else
                    {
                        throw NewAggregateException(exList);
                    }
                }
            }
        }

        /// <summary>
        /// The shared wrapper for several disposal failures.
        /// </summary>
        private static AggregateException NewAggregateException(IEnumerable<Exception> exList)
        {
            return new AggregateException("WorkContext.Dispose 执行子项 Dispose 时发生了多个异常", exList);
        }
    }
}
