/*
 * Adapts AreaRegistration so that a subclass implements only the parameterless RegisterArea and
 * calls MapRoute from it. RegisterArea(context) stores the context first and then runs the
 * subclass hook. Each MapRoute overload forwards to that stored context, and the area's own
 * defaults, constraints and namespaces fill any argument the caller leaves out.
 */
using Castle.Windsor;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Rhythm.Modular;
using Rhythm.Security;
using Rhythm.Transaction;
using System.Collections.Generic;

namespace Rhythm.Web
{
	public abstract class AreaRegistrationBase : AreaRegistration
	{
		/// <summary>
		/// Subclasses assign these four fields before calling the shorter MapRoute overloads, which
		/// read them; a field left unassigned passes null.
		/// </summary>
		protected string areaName;
		protected string[] namespaces;
		protected IDictionary<string, object> defaults;
		protected IDictionary<string, object> constraints;


		private AreaRegistrationContext context;
		public abstract void RegisterArea();

		public override string AreaName
		{
			get
			{
				return areaName;
			}

			set
			{
				areaName = value;
			}
		}

		public override string[] Namespaces
		{
			get
			{
				return namespaces;
			}
		}

		public override IDictionary<string, object> Defaults
		{
			get
			{
				return defaults;
			}
		}

		public override IDictionary<string, object> Constraints
		{
			get
			{
				return constraints;
			}
		}

		public override AreaRegistrationContext Context
		{
			get
			{
				return context;
			}
		}

		public override void Initialize(AreaRegistrationContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// The context must be stored before the hook runs, because every MapRoute overload
		/// dereferences it.
		/// </summary>
		public override void RegisterArea(AreaRegistrationContext context)
		{
			this.context = context;
			RegisterArea();
		}

		public override void MapRoute(string name, string url)
		{
			// The same defaults dictionary is passed on every call, and
			// AreaRegistrationContext.MapRoute writes its area key into it, so the field itself
			// gains that entry.
			this.context.MapRoute(name, url, this.defaults, this.constraints, this.namespaces);
		}

		public override void MapRoute(string name, string url, IDictionary<string, object> defaults)
		{
			this.context.MapRoute(name, url, defaults, this.constraints, this.namespaces);
		}

		public override void MapRoute(string name, string url, IDictionary<string, object> defaults, IDictionary<string, object> constraints)
		{
			this.context.MapRoute(name, url, defaults, constraints, this.namespaces);
		}

		public override void MapRoute(string name, string url, IDictionary<string, object> defaults, IDictionary<string, object> constraints, string[] namespaces)
		{
			this.context.MapRoute(name, url, defaults, constraints, namespaces);
		}
	}
}
