/*
 * Discovers controller classes in assemblies, registers them with the Windsor container as
 * transient components through the DependencyManager base, and indexes them by short name.
 * Register runs the base registration and then feeds the same entries into two case-insensitive
 * caches. The first is keyed by controller name. The second is keyed by an organization/module id
 * taken from the namespace, and then by controller name. AddAssembly is a second entry point: it
 * only extends the name cache and does no container registration or module indexing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Mvc;
using Rhythm.ErrorHandling;
using Rhythm.Modular;
using Rhythm.Reflection;
using Rhythm.Transaction;
using System;
using System.Collections.Generic;
using System.Reflection;
using Ctrl = Microsoft.AspNetCore.Mvc.ControllerBase;

namespace Rhythm.Web
{
	public class ControllerManager : DependencyManager<Ctrl>
	{
		public static ControllerManager Default { get; set; }

		/// <summary>
		/// Each key maps to a list because different namespaces can hold controllers with the same
		/// short name; for example, two HomeController classes both land under Home.
		/// </summary>
		internal Dictionary<string, List<Type>> controllerKeyCache;
		internal Dictionary<string, Dictionary<string, List<Type>>> moduleControllerKeyCache;

		/// <summary>
		/// key为"ControllerName"
		/// value为对应的控制器的类型
		/// </summary>
		public Dictionary<string, List<Type>> ControllerKeyMap { get => controllerKeyCache; set => controllerKeyCache = value; }

		public Dictionary<string, Dictionary<string, List<Type>>> ModuleControllerKeyMao { get => moduleControllerKeyCache; set => moduleControllerKeyCache = value; }

		public ControllerManager(IExceptionManager exceptionController, ITransactionFactory transactionFactory, WindsorContainer container)
			: base(new DependencyManagerSetting()
			{ 
				ExceptionController = exceptionController, 
				TransactionFactory=transactionFactory, 
				ComponentTypeNameStuffix ="Controller", 
				Container=container,
				LifeStyle=Castle.Core.LifestyleType.Transient,
			})
		{
			// The module count only sizes the initial capacity. Both caches compare keys with
			// OrdinalIgnoreCase, so Home and home hit the same entry.
			var moduleCount = ModuleManager.Modules.Length;
			var moduleCache = new Dictionary<string, Dictionary<string, List<Type>>>(moduleCount, StringComparer.OrdinalIgnoreCase);
			var controllerKeyCache = new Dictionary<string, List<Type>>(moduleCount, StringComparer.OrdinalIgnoreCase);
			this.controllerKeyCache = controllerKeyCache;
			this.moduleControllerKeyCache = moduleCache;
		}

		/// <summary>
		/// Controllers are taken from the interface assembly alone; implAssembly is not scanned.
		/// </summary>
		protected override List<FindedComponentTypeInfo> FindTypes(Assembly interfaceAssembly, Assembly implAssembly)
		{
			return FindControllerTypes(interfaceAssembly);
		}

		protected override void Register(List<FindedComponentTypeInfo> entries)
		{
			base.Register(entries);
			AddController(controllerKeyCache, entries);
			AddModuleControllerCache(moduleControllerKeyCache, entries);
		}

		static Dictionary<string, Dictionary<string, List<Type>>> AddModuleControllerCache(Dictionary<string, Dictionary<string, List<Type>>> cache, List<FindedComponentTypeInfo> controllerTypes)
		{
			for (int i = 0; i < controllerTypes.Count; i++)
			{
				var type = controllerTypes[i].ComponentType;
				// A namespace such as Org.Mod.Controllers splits into three fragments and yields
				// the module id Org/Mod. Namespaces with two or fewer fragments are skipped
				// entirely.
				var nsFragments = type.Namespace.Split('.');
				if (nsFragments.Length > 2)
				{
					var organization = nsFragments[0];
					var module = nsFragments[1];
					var moduleId = organization + "/" + module;
					var controllerName = GetControllerName(type);
					if (cache.TryGetValue(moduleId, out var controllersMap))
					{
						if (!controllersMap.TryGetValue(controllerName, out var controllers))
						{
							controllers = new List<Type>();
							controllersMap.Add(controllerName, controllers);
						}
						controllers.Add(type);
					}
					else
					{
						controllersMap = new Dictionary<string, List<Type>>(StringComparer.OrdinalIgnoreCase)
						{
							{ controllerName, new List<Type>{ type} },
						};
						cache.Add(moduleId, controllersMap);
					}
				}
			}

			return cache;
		}

		/// <summary>
		/// 从指定的<paramref name="assembly"/>中发现可用的控制器并缓存到单例管理器中。
		/// </summary>
		/// <param name="assembly"></param>
		public void AddAssembly(Assembly assembly)
		{
			var controllerTypes = FindControllerTypes(assembly);
			var controllerKeyCache = ControllerKeyMap;
			// FindControllerTypes returns null for an assembly with no types, so both a null list
			// and an empty list stop here.
			if (controllerTypes == null || controllerTypes.Count == 0)
				return;
			AddController(controllerKeyCache, controllerTypes);
		}

		static string GetControllerName(Type t)
		{
			// Strips the trailing suffix, so HomeController gives Home. Callers rely on NameMatch
			// having guaranteed that the suffix is present.
			return t.Name.Substring(0, t.Name.Length - "Controller".Length);
		}

		static void AddController(Dictionary<string, List<Type>> cache, List<FindedComponentTypeInfo> controllerTypes)
		{
			for (int i = 0; i < controllerTypes.Count; i++)
			{
				Type type = controllerTypes[i].ComponentType;
				var controllerName = GetControllerName(type);
				if (!cache.TryGetValue(controllerName, out var types))
				{
					types = new List<Type>();
					cache.Add(controllerName, types);
				}
				types.Add(type);
			}
		}

		/// <summary>
		/// Returns null when the assembly yields no types at all, but an empty list when it has
		/// types and none of them qualify.
		/// </summary>
		static List<FindedComponentTypeInfo> FindControllerTypes( Assembly assembly)
		{
			var types = assembly.GetTypesWithExcepionHandling();
			if (types == null || types.Length == 0)
				return null;

			var list = new List<FindedComponentTypeInfo>();

			for (int i = 0; i < types.Length; i++)
			{
				if (IsControllerType(types[i]))
				{
					list.Add(new FindedComponentTypeInfo
					{
						ComponentType = types[i],
					});
				}
			}

			return list;
		}

		static bool HasMvcReference(Assembly assembly)
		{
			// A referenced assembly matches only by its exact simple name.
			var refs = assembly.GetReferencedAssemblies();
			if (refs != null && refs.Length > 0)
			{
				for (int i = 0; i < refs.Length; i++)
				{
					if (refs[i].Name == "Microsoft.AspNetCore.Mvc")
						return true;
				}
			}
			return false;
		}

		internal static bool IsControllerType(Type t)
		{
			// The type must be a public, concrete class whose name ends in Controller
			// (case-sensitive ordinal match) and which is assignable to TypeTable<Ctrl>.Type.
			return t != null && t.IsPublic && t.IsClass && !t.IsAbstract && NameMatch(t)
				&& !t.IsAbstract && TypeTable<Ctrl>.Type.IsAssignableFrom(t);
		}

		static bool NameMatch(Type t)
		{
			return t.Name.EndsWith("Controller", StringComparison.Ordinal);
		}
	}
}
