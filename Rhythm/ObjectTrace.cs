/*
 * Traces work on one target object as a node in a tree of traces. Each node has a depth
 * (hierarchy), a trace id, a logger named after the target's runtime type, and a TraceObject whose
 * error, warning and debugging collections receive entries. BeginTrace creates a child at depth +
 * 1, keeps it in childs and announces it on OnBeginTrace. The recording methods tag each entry
 * with this trace's concrete type by swapping the collection's wrapper type around the Add. Flush
 * asks the logger to flush only for the root or a node that logged something, and Dispose only
 * sets a flag.
 */
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;
using Rhythm.EventSourcing;
using Rhythm.Logging;
using Rhythm.Utility;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Rhythm
{
    public class ObjectTrace<TTarget> : ITrace, ITraceFactory
    {
        protected int hierarchy;
        protected string traceId;

        protected IContext _context;             // may be null
        protected TraceObject traceObject;
        protected List<ITrace> childs;           //child traces.

        /// <summary>
        /// Re-publishes every child created by either BeginTrace. As a plain Subject it does not
        /// replay, so subscribers see only children created after they subscribe.
        /// </summary>
        protected Subject<ITrace> _onBeginTrace = new Subject<ITrace>();

        protected TTarget _target;
        protected ILogger logger;

        protected EventBusBase _eventBus;
        protected string _defaultCategory;

        /// <summary>
        /// Captured once so that a subclass is recorded as its own concrete type in the
        /// wrapper-type swaps.
        /// </summary>
        private readonly Type selfType;

        public ObjectTrace(TTarget target, IContext context) : this(target, context, EventBus.Default)
        {
        }
        /// <summary>
        /// Without an explicit id each trace gets a new one from TraceUtility.NewTraceId for the
        /// target type, so a child does not share its parent's id.
        /// </summary>
        public ObjectTrace(TTarget target, IContext context, EventBusBase eventBus) : this(TraceUtility.NewTraceId(TypeTable<TTarget>.Type), 0, target, context, eventBus)
        {
        }

        public ObjectTrace(int hierarchy, TTarget target, IContext context) : this(hierarchy, target, context, EventBus.Default)
        {
        }

        public ObjectTrace(int hierarchy, TTarget target, IContext context, EventBusBase eventBus) : this(TraceUtility.NewTraceId(TypeTable<TTarget>.Type), hierarchy, target, context, eventBus)
        {
        }

        public ObjectTrace(string traceId, int hierarchy, TTarget target, IContext context) : this(traceId, hierarchy, target, context, EventBus.Default)
        {
        }

        public ObjectTrace(string traceId, int hierarchy, TTarget target, IContext context, EventBusBase eventBus)
        {
            // Checked first because the target's runtime type names both the logger and the
            // TraceObject. For a non-nullable value type TTarget this check never fires.
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            this.selfType = GetType();

            this.traceId = traceId;
            this.hierarchy = hierarchy;
            _eventBus = eventBus;
            _context = context;

            _target = target;
            this.logger = Log.For(target.GetType().FullName);
            this.traceObject = new TraceObject(traceId, null, hierarchy, target.GetType(), logger);
        }

        #region IObjectTrace Members
        public ITrace BeginTrace<TNewTarget>(TNewTarget target, string defaultCategory)
        {
            var observer = this._onBeginTrace;

            // The three-argument constructor gives the child a fresh trace id and EventBus.Default
            // rather than this trace's _eventBus. The child shares this trace's context.
            var child = new ObjectTrace<TNewTarget>(this.hierarchy + 1, target, _context);
            // Setting DefaultCategory after construction copies the category into the child's
            // three log collections.
            child.DefaultCategory = defaultCategory;

            // childs is created on first use, so Childs returns null for a trace that has never
            // begun a child.
            if (childs == null)
            {
                childs = new List<ITrace>();
            }
            childs.Add(child);

            // Observers are notified after the child is stored, so a handler can already find it
            // in Childs.
            observer?.OnNext(child);

            return child;
        }

        public virtual EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj) where TEvent : IEvent
        {
            return BeginTrace<TEvent>(eventObj, _eventBus);
        }

        public virtual EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj, EventBusBase eventBus) where TEvent : IEvent
        {
            // An event without its own context inherits this trace's context. An existing context
            // is left in place.
            if (eventObj.Context == null)
            {
                eventObj.Context = _context;
            }

            var observer = this._onBeginTrace;

            // Unlike the other BeginTrace, this child uses the event bus passed in, and no
            // DefaultCategory is assigned here.
            var child = new EventTrace<TEvent>(this.hierarchy + 1, eventObj, _context, eventBus);

            if (childs == null)
            {
                childs = new List<ITrace>();
            }
            childs.Add(child);

            observer?.OnNext(child);

            return child;
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="message">错误消息</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(string message)
        {
            // SetWrapperType returns the previous wrapper type. This trace's type is set while
            // adding so the entry is attributed to it, and the previous type is restored only if
            // it differed. Every recording method below repeats this swap on its own collection.
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Message = message });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="errorCategory">错误的分类</param>
        /// <param name="errorCode">错误编号，或者标识</param>
        /// <param name="message">错误消息</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(string errorCategory, string errorCode, string message)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Code = errorCode, Message = message, Category = errorCategory });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="message">错误消息</param>
        /// <param name="ex">错误对象</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Exception Error(string message, Exception ex)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Message = message, Exception = ex });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
            // Returning the exception lets a caller record and rethrow in one statement, as in
            // throw trace.Error("msg", ex).
            return ex;
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="errorCategory">错误的分类</param>
        /// <param name="errorCode">错误编号，或者标识</param>
        /// <param name="ex">错误对象</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Exception Error(string errorCategory, string errorCode, Exception ex)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Code = errorCode, Exception = ex, Category = errorCategory });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
            return ex;
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="errorCategory">错误的分类</param>
        /// <param name="errorCode">错误编号，或者标识</param>
        /// <param name="message">错误消息</param>
        /// <param name="ex">错误对象</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Exception Error(string errorCategory, string errorCode, string message, Exception ex)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Code = errorCode, Message = message, Category = errorCategory, Exception = ex });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
            return ex;
        }

        /// <summary>
        /// 记录一个错误
        /// </summary>
        /// <param name="ex">错误对象</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Exception Error(Exception ex)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(new TraceInfo { Exception = ex });
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
            return ex;
        }

        /// <summary>
        /// 记录一个 <seealso cref="TraceInfo"/> 作为错误
        /// </summary>
        /// <param name="info"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Exception Error(TraceInfo info)
        {
            var originWrapperType = this.traceObject.Errors.SetWrapperType(this.selfType);
            this.traceObject.Errors.Add(info);
            if (originWrapperType != this.selfType)
            {
                traceObject.Errors.SetWrapperType(originWrapperType);
            }
            // Returns the exception carried by info, which is null when info holds only a message
            // or code.
            return info.Exception;
        }

        /// <summary>
        /// 记录一个警告
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warning(string message, Exception ex = null)
        {
            var originWrapperType = this.traceObject.Warnings.SetWrapperType(this.selfType);
            // Passes null for the first two Add arguments, recording only the message and the
            // optional exception.
            this.traceObject.Warnings.Add(null, null, message, ex);
            if (originWrapperType != this.selfType)
            {
                traceObject.Warnings.SetWrapperType(originWrapperType);
            }
        }

        /// <summary>
        /// 某些调试信息
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Debugging(string message, Exception ex = null)
        {
            var originWrapperType = this.traceObject.Debuggings.SetWrapperType(this.selfType);
            this.traceObject.Debuggings.Add(null, null, message, ex);
            if (originWrapperType != this.selfType)
            {
                traceObject.Debuggings.SetWrapperType(originWrapperType);
            }
        }

        /// <summary>
        /// Grows on every Flush call, whether or not the logger was flushed.
        /// </summary>
        protected int _flushed = 0;
        public void Flush()
        {
            // The null-conditional reads make the sum null when any collection is missing, and
            // null > 0 is false, so such a non-root trace is not flushed. Example: 0 errors, 2
            // debuggings and 0 warnings give 2 > 0, so the trace flushes. A child with all counts
            // at 0 is skipped, while the root always flushes.
            var curTrace = this.traceObject;

            //输出日志，有几个条件，根节点必须输出
            //不为空为必须输出的条件，只要有错误或者有调试信息，必须输出
            //----------------------------------
            if (this.hierarchy == 0 ||
               (curTrace.Errors?.LogCount + curTrace.Debuggings?.LogCount + curTrace.Warnings?.LogCount > 0))
            {
                logger.FlushAsync();
            }
            //----------------------------------

            _flushed++;
        }

        public object SourceObject { get { return _target; } }

        public System.Collections.Generic.IList<ITrace> Childs
        {
            get
            {
                return childs;
            }
        }

        public TraceObject TraceObject
        {
            get
            {
                return traceObject;
            }
        }

        public IObservable<ITrace> OnBeginTrace
        {
            get
            {
                return _onBeginTrace;
            }
        }

        public string DefaultCategory
        {
            get
            {
                return _defaultCategory;
            }
            set
            {
                _defaultCategory = value;

                // Copied into all three collections so they carry the category set on the trace.
                // This needs all three collections to exist.
                traceObject.Debuggings.DefaultCategory = value;
                traceObject.Errors.DefaultCategory = value;
                traceObject.Warnings.DefaultCategory = value;
            }
        }

        #endregion

        protected bool isDisposed = false;
        public virtual void Dispose()
        {
            this.Dispose(true);
        }
        /// <summary>
        /// Only sets isDisposed. Children, the subject and the logger are left as they are, and a
        /// second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
        }
    }
}
