/*
 * Finds processor classes by name suffix and collects their public handler methods, which are
 * classed by name prefix ("On…", "Process…"). It turns each handler into a delegate that takes a
 * WrapprdHandlerArgument. For command Process handlers, GetHandlers first checks that the return
 * type matches the command's output type. The delegates get the processor instance from IoC and
 * fill the extra handler parameters from the argument's context and trace, or from the container.
 * The static Type fields are shared lookup keys for these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rhythm.Collections.Specialized;
using Rhythm.Diagnostics.Trace;

namespace Rhythm.EventSourcing
{
	internal class EventSourcingUtility
	{

		#region Events

		/// <summary>
		/// Name prefix that marks a command's main handler, used by both GetCommandHandlerType and
		/// IsCommandHandlerMethod.
		/// </summary>
		private const string commandExecuteName = "Process";

		internal static readonly Type voidType = typeof(void);
		internal static Type commandInterfaceGenericDefType = typeof(ICommand<,>);
		internal static Type commandInterfaceType = typeof(ICommand);
		internal static Type contextTypeBase = typeof(IContext);
		internal static Type eventTraceTypeBase = typeof(ITrace);
		/// <summary>
		/// A handler parameter assignable to this type receives the IoC container itself instead of
		/// a resolved service.
		/// </summary>
		internal static Type _dependencyManagerTypeDefault = typeof(IDependencyManager<object>);
		internal static Type taskTypeBase = typeof(System.Threading.Tasks.Task);
		internal static Type taskGenericTypeBase = typeof(System.Threading.Tasks.Task<>);
		internal static Type eventTypeBase = typeof(IEvent);

		#endregion

		#region Methods

		/// <summary>
		/// Matches the simple name with an ordinal suffix test, so a type named exactly "Processor"
		/// qualifies (9 &gt; 8). Generic types do not match, because their Name ends in a backtick
		/// arity such as "FooProcessor`1".
		/// </summary>
		internal static List<Type> FindProcessorTypes(Type[] types)
		{
			List<Type> list = new List<Type>();
			for (int i = 0; i < types.Length; i++)
			{
				string name = types[i].Name;
				if (name.Length > 8 && name.EndsWith("Processor", StringComparison.Ordinal)) list.Add(types[i]);
			}
			return list;
		}

		internal static List<Type> FindEventProcessorTypes(Type[] types)
		{
			List<Type> list = new List<Type>();
			for (int i = 0; i < types.Length; i++)
			{
				string name = types[i].Name;
				if (name.Length > 13 && name.EndsWith("EventProcessor", StringComparison.Ordinal)) list.Add(types[i]);
			}
			return list;
		}

		internal static List<Type> FindCommandProcessorTypes(Type[] types)
		{
			List<Type> list = new List<Type>();
			for (int i = 0; i < types.Length; i++)
			{
				string name = types[i].Name;
				if (name.Length > 15 && name.EndsWith("CommandProcessor", StringComparison.Ordinal)) list.Add(types[i]);
			}
			return list;
		}

		/// <summary>
		/// Returns null, not an empty list, when the predicate selects no public method. If every
		/// selected method is skipped, the list comes back empty. GetMethods includes inherited and
		/// static public methods.
		/// </summary>
		internal static List<EventHandlerInfo> GetHandlers(Type eventProcessorType, Func<MethodInfo, bool> predicate, bool isCommand)
		{
			if (eventProcessorType == null) throw new ArgumentNullException("eventProcessorType");
			MethodInfo[] mis = eventProcessorType.GetMethods().Where(predicate).ToArray();
			if (mis == null || mis.Length == 0) return null;
			List<EventHandlerInfo> list = new List<EventHandlerInfo>(mis.Length);
			for (int i = 0; i < mis.Length; i++)
			{
				MethodInfo method = mis[i];
				// Relies on the predicate admitting only methods with at least one parameter.
				// IsMethodFirstEventParameter ensures this for the two predicates below.
				Type eventType = method.GetParameters()[0].ParameterType;
				if (!eventTypeBase.IsAssignableFrom(eventType)) continue;
				EventHandlerInfo ehi = GetEventHandlerInfo(eventType, method, eventProcessorType, isCommand);
				Type returnType = ehi.HandlerReturnType;
				// For a command type implementing ICommand<In,Out>, a Process handler must return
				// Out or Task<Out>. Returning string there throws EventBusException. An open
				// output parameter is checked against its base type.
				if (isCommand && IsCommandType(eventType) && ehi.HandleType == CommandHandleType.Process)
				{
					Type cmdBaseImplType = GetBaseImplType(eventType, commandInterfaceGenericDefType);
					// A command whose ICommand<,> implementation cannot be found is left out of
					// the list without error.
					if (cmdBaseImplType == null) continue;
					Type genArg1 = cmdBaseImplType.GetGenericArguments()[1];
					Type returnTypeBase = genArg1.IsGenericParameter ? genArg1.BaseType : genArg1;
					if (!returnTypeBase.IsAssignableFrom(returnType) && !taskGenericTypeBase.MakeGenericType(returnTypeBase).IsAssignableFrom(returnType))
						throw new EventBusException("Command Handler Method Definition invalid, " + eventProcessorType.FullName + "." + method.Name + " return type should be " + returnTypeBase.FullName + " or Task<" + returnTypeBase.FullName + ">");
				}
				// When References is set, the delegate injects the extra parameters. Otherwise the
				// handler is called with the event alone.
				if (ehi.References != null)
				{
					Func<WrapprdHandlerArgument, object> del = WrapHandlerWithReferenceTypes(eventProcessorType, method, ehi);
					ehi.HandlerDelegate = del;
				}
				else
				{
					Func<WrapprdHandlerArgument, object> del = WrapHandlerWithNoReferenceTypes(eventProcessorType, method, returnType, eventType, ehi);
					ehi.HandlerDelegate = del;
				}
				ehi.RequireEventTypeMatchCheck = true;
				list.Add(ehi);
			}
			return list;
		}

		/// <summary>
		/// Binds a static non-generic handler straight to an Action&lt;TEvent&gt; or
		/// Func&lt;TEvent,TResult&gt; delegate and calls it with DynamicInvoke. Every other handler
		/// is called through reflection, on an instance resolved from the container.
		/// </summary>
		private static Func<WrapprdHandlerArgument, object> WrapHandlerWithNoReferenceTypes(Type eventProcessorType, MethodInfo method, Type returnType, Type eventType, EventHandlerInfo ehi)
		{
			if (method.IsStatic && !method.IsGenericMethodDefinition)
			{
				Type funcType = returnType == voidType
					? typeof(Action<>).MakeGenericType(eventType)
					: typeof(Func<,>).MakeGenericType(eventType, method.ReturnType);
				var func = Delegate.CreateDelegate(funcType, method);
				return handlerArg => func.DynamicInvoke(handlerArg.Event);
			}
			MethodInfo invokeMethod = GetInvokeMethod(method, ehi);
			return handlerArg =>
			{
				IEvent eventInstance = handlerArg.Event;
				IContext executeContext = handlerArg.Context;
				// Uses the context's IoC when there is one, and falls back to IoC.Default when the
				// context is null or yields none.
				IoC ioc = ((executeContext != null ? executeContext.GetIgnoreNull<IoC>() : null) ?? IoC.Default);
				var ret = method.IsStatic ? null : ioc.Resolve(eventProcessorType);
				return invokeMethod.Invoke(ret, new object[] { eventInstance });
			};
		}

		/// <summary>
		/// Builds the argument array with the event at index 0, then one slot per reference
		/// parameter. For OnX(E e, IContext c, S s) it passes [e, context, ioc.Resolve(S)]. The
		/// instance comes from IoC.Default here, not from the context container.
		/// </summary>
		private static Func<WrapprdHandlerArgument, object> WrapHandlerWithReferenceTypes(Type eventProcessorType, MethodInfo method, EventHandlerInfo ehi)
		{
			bool isStatic = method.IsStatic;
			Type contextType = contextTypeBase;
			Type eventTraceType = eventTraceTypeBase;
			Type dependencyManagerType = _dependencyManagerTypeDefault;
			MethodInfo invokeMethod = GetInvokeMethod(method, ehi);
			return handlerArg =>
			{
				IEvent eventInstance = handlerArg.Event;
				IContext executeContext = handlerArg.Context;
				ITrace eventTrace = handlerArg.Trace;
				IoC ioc = ((executeContext != null ? executeContext.GetIgnoreNull<IoC>() : null) ?? IoC.Default);
				RangeList<ParameterInfo> refs = ehi.References;
				object[] objs = new object[refs.Count + 1];
				objs[0] = eventInstance;
				for (int i = 1; i < objs.Length; i++)
				{
					Type refType = refs[i - 1].ParameterType;
					// Checks run in order, so a parameter type matching several rules gets the
					// first: context, then trace, then the container.
					if (contextType.IsAssignableFrom(refType)) objs[i] = executeContext;
					else if (eventTraceType.IsAssignableFrom(refType)) objs[i] = eventTrace;
					else if (dependencyManagerType.IsAssignableFrom(refType)) objs[i] = ioc;
					else objs[i] = ioc.Resolve(refType);
				}
				var r = isStatic ? null : ResolveEventProcessor(eventProcessorType);
				return invokeMethod.Invoke(r, objs.ToArray());
			};
		}

		/// <summary>
		/// Closes a generic handler method using the base type of each generic argument of the
		/// event type's generic base. For example, a parameter constrained as T : Entity becomes
		/// Entity. Throws EventErrorException when no such base type is found.
		/// </summary>
		private static MethodInfo GetInvokeMethod(MethodInfo method, EventHandlerInfo ehi)
		{
			Type eventType = ehi.EventType;
			MethodInfo mi;
			if (method.IsGenericMethodDefinition)
			{
				Type genericBaseType = GetBaseImplType(eventType, ehi.EventType);
				if (genericBaseType == null)
					throw new EventErrorException("Could not get Event Base Type From Event '" + eventType.FullName + "'", null, eventType);
				Type[] types = genericBaseType.GetGenericArguments().Select(x => x.BaseType).ToArray();
				mi = method.MakeGenericMethod(types);
			}
			else
				mi = method;
			return mi;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static bool IsCommandType(Type eventType) => commandInterfaceType.IsAssignableFrom(eventType) && GetBaseImplType(eventType, commandInterfaceGenericDefType) != null;

		/// <summary>
		/// Returns eventType itself when it is open and assignable. Otherwise it returns the first
		/// implemented interface whose generic definition equals genericType. For a class
		/// implementing ICommand&lt;In,Out&gt; it returns ICommand&lt;In,Out&gt;, so argument [1]
		/// is Out. Base classes are not searched, and null means no match.
		/// </summary>
		internal static Type GetBaseImplType(Type eventType, Type genericType)
		{
			if (IsGenericDef(eventType) && genericType.IsAssignableFrom(eventType)) return eventType;
			Type implType;
			Type[] interfaces = eventType.GetInterfaces();
			for (int i = 0; i < interfaces.Length; i++)
			{
				implType = interfaces[i];
				Type current = IsGenericDef(implType) ? implType : implType.IsGenericType ? implType.GetGenericTypeDefinition() : null;
				if (current == null) continue;
				if (genericType != current && !genericType.IsAssignableFrom(current)) continue;
				return implType;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsGenericDef(Type type)
		{
			if (!type.IsGenericTypeDefinition)
			{
				if (type.IsGenericType)
				{
					return type.GetGenericArguments().Any(x => x.FullName == null) || type.ToString() == type.GetGenericTypeDefinition().ToString();
				}
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static EventHandlerInfo GetEventHandlerInfo(Type eventType, MethodInfo method, Type declaringType, bool isCommand)
		{
			return new EventHandlerInfo(method, declaringType, eventType, isCommand ? GetCommandHandlerType(method.Name) : CommandHandleType.Legacy);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsAsync(EventHandlerInfo hdi) => IsTaskType(hdi.HandlerReturnType) && hdi.HandlerMethod.Name.EndsWith("Async", StringComparison.Ordinal);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsTaskType(Type returnType) => taskTypeBase.IsAssignableFrom(returnType);

		/// <summary>
		/// Prefixes are tested in order: "On" alone gives Legacy, "OnBeginX" gives OnBegin, and
		/// "OnFailed" gives OnFail. "OnCreated" falls back to Legacy, "ProcessAsync" gives Process,
		/// and any other name gives None.
		/// </summary>
		private static CommandHandleType GetCommandHandlerType(string methodName)
		{
			int nameLen = methodName.Length;
			if (nameLen >= 2 && methodName[0] == 'O' && methodName[1] == 'n')
			{
				if (nameLen == 2) return CommandHandleType.Legacy;
				string onName = methodName.Substring(2);
				if (onName.StartsWith("Begin", StringComparison.Ordinal)) return CommandHandleType.OnBegin;
				if (onName.StartsWith("Fail", StringComparison.Ordinal)) return CommandHandleType.OnFail;
				if (onName.StartsWith("Done", StringComparison.Ordinal)) return CommandHandleType.OnDone;
				if (onName.StartsWith("End", StringComparison.Ordinal)) return CommandHandleType.OnEnd;
				return CommandHandleType.Legacy;
			}
			if (nameLen >= commandExecuteName.Length && methodName.StartsWith(commandExecuteName, StringComparison.Ordinal)) return CommandHandleType.Process;
			return CommandHandleType.None;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static object ResolveEventProcessor(Type eventProcessorType) => IoC.Default.Resolve(eventProcessorType);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static bool IsCommandHandlerMethod(MethodInfo method)
		{
			string methodName = method.Name;
			if (methodName.Length < 6 || !methodName.StartsWith(commandExecuteName, StringComparison.Ordinal)) return false;
			if (!IsMethodFirstEventParameter(method)) return false;
			return true;
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static bool IsEventHandlerMethod(MethodInfo method)
		{
			string methodName = method.Name;
			if (methodName.Length < 2 || methodName[0] != 'O' || methodName[1] != 'n') return false;
			if (!IsMethodFirstEventParameter(method)) return false;
			if (method.ReturnType != null && method.ReturnType != voidType) return false;
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static bool IsMethodFirstEventParameter(MethodInfo method)
		{
			try
			{
				var @params = method.GetParameters();
				if (@params == null || @params.Length < 1 || !eventTypeBase.IsAssignableFrom(@params[0].ParameterType)) return false;
			}
			catch (Exception ex)
			{
				throw new MethodAccessException("Error occured when get parameters for method '" + method.DeclaringType.FullName + "." + method.Name + "(...)' from assembly " + method.DeclaringType.Assembly.GetName().Name + ", " + ex.Message, ex);
			}
			return true;
		}

		#endregion

	}
}
