/*
 * Registers hook callbacks on virtual methods of TClass with an IHookTable, either from a separate
 * hook object's methods or from a lambda that names the target method. AddHook pairs each public
 * instance method of the hook object with a TClass method of the same name whose parameters equal
 * the hook method's parameters after the first. It checks that the target is virtual and has the
 * same return type, then registers a callback. That callback builds the first argument from the
 * HookedInvocation, appends the original arguments, invokes the hook method by reflection and
 * stores the result as the return value. The Hook overloads validate a method-call lambda and pass
 * a MethodInvokeHook wrapping each invocation to the caller's delegate; every public method
 * returns this so calls chain.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace Rhythm.Hook
{
    public class ClassHookHelper<TClass> where TClass : class
    {

        /// <summary>
        /// Open generic type, closed in GetInvocationParamterType over TClass and a return type.
        /// </summary>
        private static readonly Type ivt = TypeCache.InvocationInfoBaseType;

        /// <summary>
        /// Table that every registration made through this helper writes into.
        /// </summary>
        private IHookTable ht;
        internal ClassHookHelper(IHookTable ht)
        {
            this.ht = ht;
        }

        /// <summary>
        /// 使用类来进行Hook。
        /// THook类型的方法需为公共实例方法，至少有一个参数，
        /// 参数列表除第一个参数之外，需要完全相同存在于TClass的方法。
        /// 第一个个名为invocationInfo，是InvocationInfo的实例。
        /// THook方法可以是泛型方法，方法的泛型参数需与TClass方法的泛型参数一致。
        /// 反泛型方法无法进行Hook，但仍可在Hook方法中进行使用。
        /// THook类型的方法首参数类型可以是泛型类型，参考<see cref="InvocationInfoBase{TClass, TReturn}"/>类
        /// 也可以是定义了接受<see cref="HookedInvocation"/>参数构造函数的类。
        /// 对THook需要进行Hook的方法必须为非静态方法。
        /// </summary>
        public ClassHookHelper<TClass> AddHook<THook>(THook hook)
        {
            if (hook == null)
            {
                throw new ArgumentNullException(nameof(hook));
            }

            Type hookType = typeof(THook);
            // Includes public instance methods inherited from object, so the filters below must
            // exclude them.
            MethodInfo[] hookMethods = hookType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
            if (hookMethods == null || hookMethods.Length == 0)
            {
                throw new ArgumentException(hookType.FullName + " have no hook methods,hook method should be public and instance(non static) method.", nameof(hook));
            }

            Type targetType = typeof(TClass);
            MethodInfo[] targetAllMethods = targetType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < hookMethods.Length; i++)
            {
                MethodInfo hm = hookMethods[i];
                string methodName = hm.Name;
                Type returnType = hm.ReturnType;
                ParameterInfo[] pms1 = hm.GetParameters();
                // A method without parameters cannot receive the invocation argument; this also
                // drops inherited ToString, GetHashCode and GetType.
                if (pms1 == null || pms1.Length == 0)
                {
                    continue;
                }
                Type invocationParamterType = GetInvocationParamterType(targetType, returnType);
                // With a concrete return type, the first parameter must accept the closed
                // invocation type but must not be object, so inherited Equals(object) is not taken
                // as a hook. With a generic return type the type is null and the method is
                // accepted, and the type is resolved per call in Register. Methods failing the
                // check are skipped silently.
                if (invocationParamterType == null || (pms1[0].ParameterType.IsAssignableFrom(invocationParamterType) && pms1[0].ParameterType != TypeTable<object>.Type))
                {
                    // Matches by name plus exact parameter types after the hook's first parameter,
                    // and the first match is taken.
                    MethodInfo targetMethod = targetAllMethods.Where(m => m.Name == methodName && IsHookTargetMethod(pms1, m.GetParameters())).FirstOrDefault();
                    if (targetMethod == null)
                    {
                        throw new ArgumentException("Method " + hm.Name + " not found on class " + targetType.FullName, nameof(hook));
                    }
                    Register<THook>(invocationParamterType, ht, hook, hookType, targetType, hm, targetMethod);
                }
            }

            return this;
        }

        static Type GetInvocationParamterType(Type targetType, Type returnType)
        {
            if (returnType.ContainsGenericParameters)
            {
                return null;
            }
            // void maps to VoidType, so a hook for void Run(int) expects ivt closed over TClass
            // and VoidType.
            return ivt.MakeGenericType(targetType, returnType == typeof(void) ? typeof(VoidType) : returnType);
        }

        static void Register<THook>(Type invocationParamterType, IHookTable ht, THook hook, Type hookType, Type targetType, MethodInfo hm, MethodInfo targetMethod)
        {
            if (!targetMethod.IsVirtual)
            {
                throw new ArgumentException("Method " + targetType.FullName + "." + hm.Name + " can not hook, because it's not a virtual method", nameof(hook));
            }
            // A generic target is closed over the hook method's own generic arguments before
            // comparison, so T Get<T>() on both sides compares equal.
            if ((hm.IsGenericMethodDefinition && targetMethod.IsGenericMethodDefinition ? targetMethod.MakeGenericMethod(hm.GetGenericArguments()) : targetMethod).ReturnType != hm.ReturnType)
            {
                throw new ArgumentException("Wrapper method " + hookType.FullName + "." + hm.Name + "'s ReturnType not equals to the target method's ReturnType", nameof(hook));
            }
            ht.AddHook(targetMethod, (invocation) =>
            {
                var oargs = invocation.Arguments;
                // Slot 0 holds the invocation wrapper and the original arguments follow, shifted
                // by one; a null argument array yields a single-slot array.
                var args = new object[(oargs == null ? 1 : oargs.Length + 1)];
                // Built through a constructor taking the HookedInvocation; for generic-return
                // hooks the type is derived here from the invoked method's concrete return type.
                args[0] = Activator.CreateInstance(invocationParamterType ?? GetInvocationParamterType(targetType, invocation.Method.ReturnType), invocation);
                if (oargs != null)
                {
                    for (int i = 0; i < oargs.Length; i++)
                    {
                        args[i + 1] = oargs[i];
                    }
                }
                var returnVal = InvokeHookMethod(hm, invocation, hook, args);
                // The hook's result becomes the call's return value; void hook methods yield null
                // here.
                invocation.ReturnValue = returnVal;
            });
        }

        static object InvokeHookMethod<THook>(MethodInfo hm, HookedInvocation invocation, THook hook, object[] args)
        {
            // Generic hook methods are closed over the invoked method's generic arguments on every
            // call.
            return (hm.IsGenericMethod ? hm.MakeGenericMethod(invocation.Method.GetGenericArguments()) : hm).Invoke(hook, args);
        }

        static bool IsHookTargetMethod(ParameterInfo[] hookPms, ParameterInfo[] pms1)
        {
            // The hook has exactly one extra leading parameter: hook Foo(info, int, string)
            // matches target Foo(int, string), with exact type equality and no variance.
            if (pms1.Length != hookPms.Length - 1)
            {
                return false;
            }
            for (int i = 0; i < pms1.Length; i++)
            {
                if (pms1[i].ParameterType != hookPms[i + 1].ParameterType)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 使用方法和委托来进行Hook
        /// 委托首参为MethodInvokeHook
        /// 后续参数需严格与被Hook方法参数一定。
        /// 被Hook方法必须是虚方法。
        /// </summary>
        public ClassHookHelper<TClass> Hook<TReturn>(Expression<Func<TClass, TReturn>> methodExpr, Action<MethodInvokeHook<TClass, TReturn>> hookSet)
        {
            // Validation throws before anything is added, so a failed call leaves the table
            // unchanged.
            var mce = Validate(methodExpr, hookSet);
            ht.AddHook(mce.Method, invocation =>
            {
                // Each invocation gets its own wrapper, so nothing is carried between calls.
                MethodInvokeHook<TClass, TReturn> h = new MethodInvokeHook<TClass, TReturn>(invocation);
                hookSet(h);
            });
            return this;
        }

        static MethodCallExpression Validate<TReturn>(LambdaExpression methodExpr, Action<MethodInvokeHook<TClass, TReturn>> hookSet)
        {
            // Only a direct method call body is accepted; a property access such as x => x.Name
            // throws.
            if (!(methodExpr.Body is MethodCallExpression mce))
            {
                throw new ArgumentException("LambdaExpression must be a method call", nameof(methodExpr));
            }

            if (!mce.Method.IsVirtual)
            {
                // Here the method name, not the argument name, is reported as the parameter name.
                throw new ArgumentException("The hook method must be virtual", mce.Method.Name);
            }
            if (hookSet == null)
            {
                throw new ArgumentNullException(nameof(hookSet));
            }

            return mce;
        }

        /// <summary>
        /// 使用方法和委托来进行Hook
        /// 该方法用于Hook无返回的方法。委托首参为MethodInvokeHook&lt;TClass, VoidType&gt;
        /// 后续参数需严格与被Hook方法参数一定。
        /// 被Hook方法必须是虚方法。
        /// </summary>
        public ClassHookHelper<TClass> Hook(Expression<Action<TClass>> methodExpr, Action<MethodInvokeHook<TClass, VoidType>> hookSet)
        {
            // Same flow as the typed overload, with VoidType standing for the missing return
            // value.
            var mce = Validate(methodExpr, hookSet);
            ht.AddHook(mce.Method, invocation =>
            {
                var h = new MethodInvokeHook<TClass, VoidType>(invocation);
                hookSet(h);
            });
            return this;
        }
    }

}
