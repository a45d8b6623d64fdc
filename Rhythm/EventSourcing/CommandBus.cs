/*
 * Routes commands to registered handlers through a fixed lifecycle: OnBegin listeners, then
 * Process handlers, then OnDone or OnFail, then OnEnd. Every dispatch path ends in
 * DispatchCommandAsync. It gets there either through its generic overloads or through a
 * per-command-type delegate cached in Table.FactoryMap, built by reflection from the command's
 * ICommand<TInput, TOutput> arguments. Handlers added through the base Subscribe go through a
 * single-consumer Disruptor ring, and the bus itself, as the consumer, prebuilds that delegate.
 * Call2 and Call match each handler delegate against the supported shapes, invoke it and write
 * Process results into command.Output, which the dispatch returns.
 */
using Disruptor;
using Disruptor.Dsl;
using Rhythm.ErrorHandling;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Rhythm.EventSourcing
{
    /// <summary>
    /// Implements IEventHandler&lt;OnSubscribeEvent&gt; so the Disruptor set up in the constructor
    /// can hand subscription events back to this same instance.
    /// </summary>
    public class CommandBus : EventBusBase, ICommandDispatcher, IEventHandler<OnSubscribeEvent>
    {
        private readonly Disruptor<OnSubscribeEvent> _disruptor;
        /// <summary>
        /// The Disruptor's own ring, kept so OnSubscribe can claim and publish slots without going
        /// through the Disruptor object.
        /// </summary>
        private readonly RingBuffer<OnSubscribeEvent> _ringBuffer;
        public CommandBus()
        {
            this.isCommand = true;
            // Sets up 64 preallocated slots, each holding a reused OnSubscribeEvent.
            // ProducerType.Multi lets Subscribe be called from several threads at once, and
            // BlockingWaitStrategy makes the consumer wait on a lock instead of spinning while the
            // ring is empty.
            this._disruptor = new Disruptor<OnSubscribeEvent>(() => new OnSubscribeEvent(), 64, TaskScheduler.Default, ProducerType.Multi, new BlockingWaitStrategy());
            this._ringBuffer = this._disruptor.RingBuffer;
            // Registers this bus as the only consumer; Start has to follow this registration.
            this._disruptor.HandleEventsWith(this);
            this._disruptor.Start();
        }
        /// <summary>
        /// Runs after the base Subscribe has already put the handler into the table. Next blocks
        /// while all 64 slots are still unconsumed; the claimed slot's reused event object then
        /// receives the new handler info.
        /// </summary>
        protected override void OnSubscribe(EventHandlerInfo subscriber)
        {
            var sequenceId = this._ringBuffer.Next();
            try
            {

                var evt = this._ringBuffer[sequenceId];
                evt.Info = subscriber;
            }
            finally
            {
                // Publishing in finally releases the claimed sequence even if filling the slot
                // throws; an unpublished sequence would stop the consumer from reading any later
                // slot.
                this._ringBuffer.Publish(sequenceId);
            }
        }
        /// <summary>
        /// Consumer side, called one event at a time on a TaskScheduler.Default thread. Builds the
        /// dispatch delegate from the handler info's command, input and output types and stores it
        /// under the command type, overwriting any entry a dispatch may already have built for that
        /// type.
        /// </summary>
        void IEventHandler<OnSubscribeEvent>.OnEvent(OnSubscribeEvent data, long sequence, bool endOfBatch)
        {
            var Info = data.Info;
            var commandType = Info.EventType;
            var @delegate = this.CreateDispatchAsyncDelegate(commandType, Info.CommandInputType, Info.CommandOutputType);

            this.Table.FactoryMap[commandType] = @delegate;
        }
        /// <summary>
        /// Process-wide bus with a public setter; the initial instance starts its own Disruptor as
        /// soon as it is created.
        /// </summary>
        public static CommandBus Default { get; set; } = new CommandBus();
        public TOutput Dispatch<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context)
        {
            return this.Dispatch(command, context, context);
        }
        public TOutput Dispatch<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory traceFactory)
        {
            // Blocks the caller until the dispatch finishes; GetResult rethrows the failure itself
            // rather than an AggregateException.
            var task = this.DispatchAsync(command, context, traceFactory);
            return task.GetAwaiter().GetResult();
        }
        public TOutput DispatchWithHandler<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context,
            Rhythm.Diagnostics.Trace.ITraceFactory traceFactory, Func<TInput, TOutput> handler)
        {
            // The supplied handler becomes the only Process handler for this one call, replacing
            // the registered Process handlers, while the OnBegin, OnDone, OnFail and OnEnd
            // listeners still run.
            var task = this.DispatchAsync(command, context, traceFactory, CreateUserHandlers(command.GetType(), command, handler));
            return task.GetAwaiter().GetResult();
        }
        public Task<TOutput> DispatchWithHandlerAsync<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context,
            Rhythm.Diagnostics.Trace.ITraceFactory parentTrace, Func<TInput, Task<TOutput>> handler)
        {
            return this.DispatchAsync(command, context, parentTrace, CreateUserHandlers(command.GetType(), command, handler));
        }
        public Task<TOutput> DispatchAsync<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context)
        {
            return this.DispatchAsync(command, context, context);
        }
        public Task<TOutput> DispatchAsync<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context,
            Rhythm.Diagnostics.Trace.ITraceFactory parentTrace)
        {
            return this.DispatchAsync(command, context, parentTrace, null);
        }

        /// <summary>
        /// Shared path for the overloads that know TInput and TOutput but not the command type. The
        /// cache key is the runtime command type, so a subclass gets its own delegate. Example: a
        /// FooCommand passed as ICommand&lt;int, string&gt; builds
        /// DispatchCommandAsync&lt;FooCommand, int, string&gt;.
        /// </summary>
        protected Task<TOutput> DispatchAsync<TInput, TOutput>(ICommand<TInput, TOutput> command, IContext context,
            Rhythm.Diagnostics.Trace.ITraceFactory parentTrace, List<EventHandlerInfo> userHandlers)
        {
            var commandType = command.GetType();

            // Lookup and insert are separate steps, so two threads can both build a delegate for
            // the same type; the later write is kept and both behave the same.
            if (!this.Table.FactoryMap.TryGetValue(commandType, out var @delegate))
            {
                @delegate = this.CreateDispatchAsyncDelegate<TInput, TOutput>(commandType);
                this.Table.FactoryMap[commandType] = @delegate;
            }
            // DynamicInvoke passes the four arguments by reflection in delegate order; a null
            // userHandlers makes the dispatch use the table's Process handlers.
            return (Task<TOutput>)@delegate.DynamicInvoke(command, context, parentTrace, userHandlers);
        }
        public Task DispatchAsync(ICommand command, IContext context)
        {
            return DispatchAsync(command, context, context);
        }

        /// <summary>
        /// Adapts a Task&lt;TOutput&gt; of unknown TOutput to Task&lt;object&gt;. The result is
        /// read by reflection, and cancellation and every inner exception are carried over.
        /// ExecuteSynchronously completes the returned task on the thread that finished the
        /// dispatch.
        /// </summary>
        public Task<object> DispatchAsync(ICommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory parentTrace)
        {
            Task task = this.DispatchAsync(command, context, parentTrace, null);
            var tsc = new TaskCompletionSource<object>();
            task.ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    tsc.TrySetCanceled();
                }
                else if (t.IsFaulted)
                {
                    tsc.TrySetException(t.Exception.InnerExceptions);
                }
                else
                {

                    // t is the Task<TOutput> produced by the cached delegate, so a Result property
                    // exists even though t is typed as plain Task.
                    var r = t.GetType().GetProperty("Result").GetValue(t);
                    tsc.TrySetResult(r);
                }
                return tsc.Task;
            }, TaskContinuationOptions.ExecuteSynchronously).Unwrap();

            return tsc.Task;
        }

        protected Task DispatchAsync(ICommand command, IContext context,
            Rhythm.Diagnostics.Trace.ITraceFactory parentTrace, List<EventHandlerInfo> userHandlers)
        {
            var commandType = command.GetType();

            if (!this.Table.FactoryMap.TryGetValue(commandType, out var @delegate))
            {
                // Takes the first closed ICommand<,> the command type implements. Example: class
                // Foo : ICommand<int, string> gives types [int, string]. A type implementing none
                // makes First throw InvalidOperationException.
                var types = commandType.GetInterfaces().First(x => x.IsGenericType && x.GetGenericTypeDefinition() == commandGenericInterfaceBaseType).GenericTypeArguments;

                @delegate = this.CreateDispatchAsyncDelegate(commandType, types[0], types[1]);
                this.Table.FactoryMap[commandType] = @delegate;
            }
            return (Task)@delegate.DynamicInvoke(command, context, parentTrace, userHandlers);
        }

        /// <summary>
        /// Open generic DispatchCommandAsync, looked up by name; being protected internal, it is
        /// matched by BindingFlags.NonPublic.
        /// </summary>
        internal static readonly MethodInfo dispatchAsyncGenericMethod = typeof(CommandBus).GetMethod("DispatchCommandAsync", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Type dispatchAsyncDelegateTypeBase = typeof(Func<,,,,>);
        private static readonly Type taskGenericTypeBase = typeof(Task<>);
        private static readonly Type commandGenericInterfaceBaseType = typeof(ICommand<,>);

        private Delegate CreateDispatchAsyncDelegate<TInput, TOutput>(Type commandType)
        {
            return this.CreateDispatchAsyncDelegate(commandType, TypeTable<TInput>.Type, TypeTable<TOutput>.Type);
        }
        /// <summary>
        /// Closes DispatchCommandAsync and a matching Func&lt;,,,,&gt; over the three types and
        /// binds the result to this instance. Example: Foo, int, string yields
        /// DispatchCommandAsync&lt;Foo, int, string&gt; as Func&lt;Foo, IContext, ITraceFactory,
        /// List&lt;EventHandlerInfo&gt;, Task&lt;string&gt;&gt;. That is why DynamicInvoke callers
        /// pass command, context, trace factory and handler list in that order.
        /// </summary>
        private Delegate CreateDispatchAsyncDelegate(Type commandType, Type inputType, Type outputType)
        {
            Type[] types = new[] { commandType, inputType, outputType };
            MethodInfo method = dispatchAsyncGenericMethod.MakeGenericMethod(types);
            Type delegateType = dispatchAsyncDelegateTypeBase.MakeGenericType(commandType, TypeTable<IContext>.Type,
                TypeTable<Rhythm.Diagnostics.Trace.ITraceFactory>.Type, TypeTable<List<EventHandlerInfo>>.Type,
                taskGenericTypeBase.MakeGenericType(outputType));

            return method.CreateDelegate(delegateType, this);
        }

        /// <summary>
        /// Typed path: calls DispatchCommandAsync directly with the static command type, bypassing
        /// the delegate cache and reflection.
        /// </summary>
        public Task<TOutput> DispatchAsync<TCommand, TInput, TOutput>(TCommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory parentTrace, Func<TInput, Task<TOutput>> handler)
            where TCommand : ICommand<TInput, TOutput>
        {
            return this.DispatchCommandAsync<TCommand, TInput, TOutput>(command, context, parentTrace, CreateUserHandlers(typeof(TCommand), command, handler));
        }

        public Task<TOutput> DispatchAsync<TCommand, TInput, TOutput>(TCommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory parentTrace)
            where TCommand : ICommand<TInput, TOutput>
        {
            return this.DispatchCommandAsync<TCommand, TInput, TOutput>(command, context, parentTrace, null);
        }

        /// <summary>
        /// The context is also the trace factory of the command's trace.
        /// </summary>
        public TOutput Dispatch<TCommand, TInput, TOutput>(TCommand command, IContext context)
            where TCommand : ICommand<TInput, TOutput>
        {
            return Dispatch<TCommand, TInput, TOutput>(command, context, context);
        }

        public TOutput Dispatch<TCommand, TInput, TOutput>(TCommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory traceFactory)
            where TCommand : ICommand<TInput, TOutput>
        {
            return this.DispatchCommandAsync<TCommand, TInput, TOutput>(command, context, traceFactory, null).GetAwaiter().GetResult();
        }

        public TOutput Dispatch<TCommand, TInput, TOutput>(TCommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory traceFactory, Func<TInput, Task<TOutput>> handler)
            where TCommand : ICommand<TInput, TOutput>
        {
            return this.DispatchAsync<TCommand, TInput, TOutput>(command, context, traceFactory, handler).GetAwaiter().GetResult();
        }

        private static List<EventHandlerInfo> CreateUserHandlers(ICommand command, System.Delegate handler)
        {
            return CreateUserHandlers(command.GetType(), command, handler);
        }

        /// <summary>
        /// IsAsync comes from the handler's declared return type. Func&lt;TInput,
        /// Task&lt;TOutput&gt;&gt; counts as async, while Func&lt;TInput, TOutput&gt; normally does
        /// not, which decides which branch of Call handles it.
        /// </summary>
        private static List<EventHandlerInfo> CreateUserHandlers(Type commandType, ICommand command, System.Delegate handler)
        {
            return new List<EventHandlerInfo>(1)
            {
                new EventHandlerInfo(commandType, handler, Rhythm.EventSourcing.CommandHandleType.Process)
                { IsAsync = typeof(Task).IsAssignableFrom(handler.Method.ReturnType) }
            };
        }

        /// <summary>
        /// Runs OnBegin, then Process (the table's handlers or userHandlers), then OnDone. OnFail
        /// runs only when the Process stage fails. OnEnd runs once the Process stage has been
        /// entered, whether it succeeded or not. The return value is command.Output as the Process
        /// handlers left it.
        /// </summary>
        protected internal async Task<TOutput> DispatchCommandAsync
            <TCommand, TInput, TOutput>(TCommand command, IContext context, Rhythm.Diagnostics.Trace.ITraceFactory parentTrace, List<EventHandlerInfo> userHandlers)
            where TCommand : ICommand<TInput, TOutput>
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // If this command type has no handler entry, the dispatch ends with default(TOutput)
            // without opening a trace or running anything.
            var ecl = Table.InitEventHandler<TCommand>();
            if (ecl == null)
            {
                return default(TOutput);
            }

            List<EventHandlerInfo> startup = ecl[CommandHandleType.OnBegin];
            List<EventHandlerInfo> executes = userHandlers == null ? ecl[CommandHandleType.Process] : userHandlers;
            List<EventHandlerInfo> fails = ecl[CommandHandleType.OnFail];
            List<EventHandlerInfo> dones = ecl[CommandHandleType.OnDone];
            List<EventHandlerInfo> ends = ecl[CommandHandleType.OnEnd];
            // Without a parent trace, the context serves as the trace factory.
            var st = parentTrace ?? context;
            // The trace is disposed after OnEnd, on success and on failure alike.
            using (var trace = st.BeginTrace(command, this))
            {
                if (startup != null && startup.Count > 0)
                {
                    // OnBegin sits outside the try, so a failure here skips both OnFail and OnEnd
                    // and propagates directly.
                    await Call2<TCommand, TInput, TOutput>(command, context, startup, trace, CallListener<TCommand, TInput, TOutput>).ConfigureAwait(false);
                }

                var isExecuteDone = false;
                try
                {
                    if (executes != null && executes.Count > 0)
                    {
                        await Call2<TCommand, TInput, TOutput>(command, context, executes, trace, CallExecute<TCommand, TInput, TOutput>).ConfigureAwait(false);
                    }

                    // Marks Process as finished, so a failure in an OnDone listener skips OnFail
                    // but still reaches OnEnd.
                    isExecuteDone = true;
                    if (dones != null && dones.Count > 0)
                    {
                        await Call2<TCommand, TInput, TOutput>(command, context, dones, trace, CallListener<TCommand, TInput, TOutput>).ConfigureAwait(false);
                    }

                }
                catch (Exception)
                {
                    if (!isExecuteDone)
                    {
                        if (fails != null && fails.Count > 0)
                        {
                            await Call2<TCommand, TInput, TOutput>(command, context, fails, trace, CallListener<TCommand, TInput, TOutput>).ConfigureAwait(false);
                        }
                    }
                    // Rethrows the original exception after OnFail; if an OnFail listener throws,
                    // its exception propagates instead.
                    throw;
                }
                finally
                {
                    // An exception thrown by an OnEnd listener replaces any exception already
                    // propagating.
                    if (ends != null && ends.Count > 0)
                    {
                        await Call2<TCommand, TInput, TOutput>(command, context, ends, trace, CallListener<TCommand, TInput, TOutput>).ConfigureAwait(false);
                    }
                }
            }
            return command.Output;
        }

        /// <summary>
        /// Starts every handler in list order, then awaits the async ones in start order. Sync
        /// handlers run to completion inside func. For Process handlers, a Task&lt;TOutput&gt; result
        /// overwrites command.Output, so the last async handler to return wins.
        /// </summary>
        private static async Task Call2<TCommand, TInput, TOutput>(TCommand command, IContext context, List<EventHandlerInfo> handlers,
            EventTrace<TCommand> trace, Func<TCommand, IContext, EventHandlerInfo, IEventTrace, Task> func)
            where TCommand : ICommand<TInput, TOutput>
        {
            if (handlers != null && handlers.Count > 0)
            {
                // Sizes the task array from IsAsync flags, because Call returns a task only on its
                // async branch and null for sync handlers.
                int asynCount = 0;
                for (int i = 0; i < handlers.Count; i++)
                {
                    var handler = handlers[i];
                    if (handler.IsAsync)
                        asynCount++;
                }
                Task[] tasks = asynCount > 0 ? new Task[asynCount] : null;
                int ti = 0;
                for (int i = 0; i < handlers.Count; i++)
                {
                    var handler = handlers[i];

                    // A sync handler that throws ends the loop here, so later handlers never start
                    // and already started async tasks are left unawaited.
                    Task task = func(command, context, handler, trace);

                    if (task != null)
                    {
                        tasks[ti++] = task;
                    }
                }
                if (asynCount > 0)
                {
                    for (int i = 0; i < ti; i++)
                    {
                        var task = tasks[i];
                        // Task<TOutput> results can update Output; plain Task results are only
                        // awaited for completion or failure.
                        if (task is Task<TOutput> ta)
                        {
                            try
                            {
                                var r = await ta.ConfigureAwait(false);
                                // The stage is read from the list's first handler and applied to
                                // every task in the list; tasks are awaited in start order.
                                if (handlers[0].HandleType == CommandHandleType.Process)
                                    command.Output = r;
                            }
                            catch (Exception ex)
                            {
                                var hdr = handlers[i];
                                // A fault inside a returned task is wrapped with handler info
                                // here, and the exception trace.Error returns is what gets thrown.
                                throw trace.Error(new EventHandleException(hdr, ex));
                            }
                        }
                        else
                        {
                            try
                            {
                                await task.ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                var hdr = handlers[i];
                                throw trace.Error(new EventHandleException(hdr, ex));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CallExecute and CallListener both forward to Call unchanged; Call distinguishes Process
        /// handlers by HandleType, not by which wrapper was used.
        /// </summary>
        private static Task CallExecute<TCommand, TInput, TOutput>(TCommand command, IContext context, EventHandlerInfo hdr, Rhythm.Diagnostics.Trace.ITrace trace)
            where TCommand : ICommand<TInput, TOutput>
        {
            return Call<TCommand, TInput, TOutput>(command, context, hdr, trace);
        }

        private static Task CallListener<TCommand, TInput, TOutput>(TCommand command, IContext context, EventHandlerInfo hdr, Rhythm.Diagnostics.Trace.ITrace trace)
            where TCommand : ICommand<TInput, TOutput>
        {
            return Call<TCommand, TInput, TOutput>(command, context, hdr, trace);
        }

        /// <summary>
        /// Matches hdr.HandlerDelegate against the shapes allowed for its IsAsync flag; the first
        /// match wins. Any exception the call throws is wrapped in an EventHandleException passed
        /// through trace.Error. Returns the handler's task on the async branch and null on the sync
        /// branch. An unmatched shape throws the unsupported-handler error.
        /// </summary>
        private static Task Call<TCommand, TInput, TOutput>(TCommand command, IContext context, EventHandlerInfo hdr,
            Rhythm.Diagnostics.Trace.ITrace trace) where TCommand : ICommand<TInput, TOutput>
        {
            var @delegate = hdr.HandlerDelegate;
            var IsProcessType = hdr.HandleType == CommandHandleType.Process;
            if (hdr.IsAsync)
            {
                // Task<TOutput> handlers registered by HandleAsync also match here, since Func is
                // covariant in its result and Task<TOutput> derives from Task.
                if (@delegate is Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, Task> tHandler)
                {
                    // This try only catches exceptions thrown before the task is returned; faults
                    // inside the task surface later, when Call2 awaits it.
                    try
                    {
                        return tHandler(command, context, trace);
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<TInput, Task<TOutput>> sHandler)
                {
                    try
                    {
                        return sHandler(command.Input);
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<WrapprdHandlerArgument, object> wHandler)
                {
                    try
                    {
                        // The command is cast to IEvent, and the handler's object result must be a
                        // Task; either cast failing throws inside the try and is wrapped like a
                        // handler error.
                        return (Task)wHandler(new WrapprdHandlerArgument() { Event = (IEvent)command, Trace = trace, Context = context });
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else
                {
                    throw trace.Error(NewUnSupportedException(hdr));
                }
            }
            else
            {
                if (@delegate is Func<TCommand, object> tHandler)
                {
                    try
                    {
                        var r = tHandler(command);
                        // Only Process handlers write Output; listener results are dropped. The
                        // cast to TOutput throws for a result of another type, and that is wrapped
                        // like a handler failure.
                        if (IsProcessType)
                            command.Output = (TOutput)r;
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<TInput, TOutput> sHandler)
                {
                    try
                    {
                        var r = sHandler(command.Input);
                        if (IsProcessType)
                            command.Output = r;
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, TOutput> rtHandler)
                {
                    try
                    {
                        var r = rtHandler(command, context, trace);
                        if (IsProcessType)
                            command.Output = r;
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, object> srtHandler)
                {
                    try
                    {
                        var r = srtHandler(command, context, trace);
                        if (IsProcessType)
                            command.Output = (TOutput)r;
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Func<WrapprdHandlerArgument, object> wHandler)
                {
                    try
                    {
                        var r = wHandler(new WrapprdHandlerArgument() { Event = (IEvent)command, Trace = trace, Context = context });
                        if (IsProcessType)
                            command.Output = (TOutput)r;
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Action<TCommand> tHandler2)
                {
                    try
                    {
                        tHandler2(command);
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else if (@delegate is Action<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace> tHandler3)
                {
                    try
                    {
                        tHandler3(command, context, trace);
                    }
                    catch (Exception e)
                    {
                        throw trace.Error(new EventHandleException(hdr, e));
                    }
                }
                else
                {
                    throw trace.Error(NewUnSupportedException(hdr));
                }

                // Null tells Call2 there is nothing to await for this handler.
                return null;
            }
        }

        /// <summary>
        /// Handle and HandleAsync add Process handlers straight to the table, not through
        /// Subscribe. No ring event is sent, so the dispatch delegate for the type is built on its
        /// first dispatch.
        /// </summary>
        public void Handle<TCommand, TOutput>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, TOutput> eventHandler)
            where TCommand : ICommand
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process));
        }
        public void Handle<TCommand, TInput, TOutput>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, TOutput> eventHandler)
            where TCommand : ICommand<TInput, TOutput>
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process));
        }
        public void Handle<TCommand>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, object> eventHandler)
            where TCommand : ICommand
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process));
        }
        /// <summary>
        /// IsAsync sends this delegate down Call's async branch, where its Task&lt;TOutput&gt;
        /// result matches the Task-returning shape.
        /// </summary>
        public void HandleAsync<TCommand, TOutput>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, Task<TOutput>> eventHandler) where TCommand : ICommand
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process)
            { IsAsync = true });
        }
        public void HandleAsync<TCommand, TInput, TOutput>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, Task<TOutput>> eventHandler)
            where TCommand : ICommand<TInput, TOutput>
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process)
            { IsAsync = true });
        }
        public void HandleAsync<TCommand>(Func<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace, Task> eventHandler)
            where TCommand : ICommand
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, CommandHandleType.Process)
            { IsAsync = true });
        }
        /// <summary>
        /// Registers a synchronous listener for any stage; registered as Process, it runs as a
        /// Process handler but cannot set Output.
        /// </summary>
        public void Listen<TCommand>(Action<TCommand, IContext, Rhythm.Diagnostics.Trace.ITrace> eventHandler, CommandHandleType handlerType)
        {
            this.Table.Subscribe<TCommand>(new EventHandlerInfo(typeof(TCommand), eventHandler, handlerType));
        }

        /// <summary>
        /// Called from the base constructor before this class's constructor body runs, so it must
        /// not rely on _disruptor.
        /// </summary>
        protected override EventHandlerTable InitTable()
        {
            return new EventHandlerTable(this) { IsCommand = true };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public override List<Type> FindProcessorTypes(Type[] types)
        {
            return EventSourcingUtility.FindCommandProcessorTypes(types);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        protected override bool IsHandlerMethod(MethodInfo method)
        {
            return EventSourcingUtility.IsCommandHandlerMethod(method) || EventSourcingUtility.IsEventHandlerMethod(method);
        }
    }
}
