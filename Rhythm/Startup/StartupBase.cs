/*
 * Base ASP.NET Core startup class that wires the framework into hosting. The constructor sets the
 * global runtime and AppDomainEx before anything reads them. ConfigureServices sets up MVC, Razor
 * and CORS, runs PreStart and returns the Windsor container as the service provider; Configure
 * then runs RaiseStartup and adds the middleware. The startupArgument field carries the argument
 * between the two, so Configure needs ConfigureServices to have run first, and virtual On hooks
 * let a subclass change MVC, Razor, CORS and area setup.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Metadata;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Rhythm.Web.Mvc;
using Microsoft.AspNetCore.Http;
using Rhythm.Data;
using Rhythm.Modular;
using Rhythm.Startup;
using System.ComponentModel;
using Castle.Windsor.MsDependencyInjection;
using Castle.Windsor;
using Rhythm.Web;
using Microsoft.AspNetCore.Cors.Infrastructure;

namespace Rhythm.Startup
{
	public class StartupBase
	{
		public StartupBase(IConfiguration configuration, IWebHostEnvironment environment)
		{
			Configuration = configuration;
			Environment = environment;
			HttpRuntimeEx.Default = new HttpRuntimeEx();
            // BaseDirectory is the content root, which ApplicationEvent.AppBaseDirectory later
            // returns.
            AppDomainEx.CurrentDomain = new AppDomainEx()
			{
				BaseDirectory = this.Environment.ContentRootPath,
				AppDomain = AppDomain.CurrentDomain,
				Id = AppDomain.CurrentDomain.Id
            };
		}

		/// <summary>
		/// 配置文件。
		/// </summary>
		public IConfiguration Configuration
		{
			get;
		}

		/// <summary>
		/// 宿主环境。
		/// </summary>
		public IWebHostEnvironment Environment
		{
			get;
		}

		StartupArgument startupArgument;

        /// <summary>
        /// 配置应用程序服务并返回服务提供者。
        /// </summary>
		public virtual IServiceProvider ConfigureServices(IServiceCollection services)
		{
			System.Console.Out.WriteLineAsync("Configure services...");
			var builder = services
				 .AddMvc(options =>
				 {
					 OnConfigureMvc(options);
				 })
				 .SetCompatibilityVersion(CompatibilityVersion.Version_2_1)
				 .AddNewtonsoftJson(x =>
				 {
					 x.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;
				 })
				 ;
			builder.AddRazorOptions(options =>
				{
					OnConfigureMvcRazor(options);
				})
				// Views are compiled at run time. Options are read after PreStart has loaded the
				// modules, whose assemblies are referenced through their copies in Storage/Dependency.
				.AddRazorRuntimeCompilation(options =>
				{
					foreach (var module in ModuleManager.Modules)
						options.AdditionalReferencePaths.Add(Rhythm.Reflection.AssemblyLoader.GetDependencyPath(module.EntryAssembly.GetName().Name));
				});
			// Controllers are resolved from the container, where ControllerManager registers them.
			services.Replace(ServiceDescriptor.Transient<IControllerActivator, ServiceBasedControllerActivator>());
			// The policy name must match the one that OnUseCors applies.
			services.AddCors(options =>
			{
				options.AddPolicy("AllowAnyCorsPolicy",
					policyBuilder =>
					{
						policyBuilder.AllowAnyHeader()
							.AllowAnyOrigin()
							.AllowAnyMethod();
					});
			});
			this.startupArgument = new StartupArgument
			{
				ServiceCollection=services,
				MvcBuilder = builder,
				IsUnitTest=Runtime.IsUnitTest,
				Configuration=this.Configuration,
				HostingEnvironment=this.Environment,
				Data=new Dictionary<object, object>()
			};
			// Pre-start runs inside a work context that is disposed right after. A failure is
			// recorded rather than thrown, and it surfaces in Configure through RaiseStartup.
			using (var wc = WorkContext.Create())
			{
				ApplicationStartup.PreStart(wc, startupArgument);
			}
			//
			// 这里将获取Ioc.Container作为ServiceContainer
			//
			return CreateServiceProvider(services);
		}
		/// <summary>
		/// Converts a <see cref="IServiceCollection" /> instance to a <see cref="IServiceProvider" /> instance.
		/// </summary>
		/// <param name="services">The <see cref="IServiceCollection" /> instance.</param>
		/// <returns>A new <see cref="IServiceProvider" />.</returns>
		public virtual IServiceProvider CreateServiceProvider(IServiceCollection services)
		{
			// IoC.Default.Container is set up during PreStart, so this must come after it. The
			// Windsor helper adds the collection's registrations to that container.
			return WindsorRegistrationHelper.CreateServiceProvider(IoC.Default.Container, services);
		}


		public virtual void Configure(IApplicationBuilder app, IApplicationLifetime applicationLifetime)
		{
			var env = this.Environment;
			System.Console.Out.WriteLineAsync("Configure application...");
			// The handler is registered before startup runs, so the shutdown command is published
			// when the host stops.
			applicationLifetime.ApplicationStopping.Register(this.OnShutdown);
			OnConfigure(app);
			if (Runtime.IsUnitTest)
			{
				// The static provider is installed before WorkContext.Create, so in unit tests the
				// context below comes from it.
				WorkContext.Initialize(new StaticWorkContextProvider());
			}
			using(var wc=WorkContext.Create())
			{
				// This waits for pre-start and rethrows its failure, which stops Configure before
				// any middleware is added.
				ApplicationStartup.RaiseStartup(wc, startupArgument);
				System.Console.Out.WriteLineAsync("Application startup processed...");

				app.UseWorkContextLifecycleMiddleware();
				// Unit tests get only the work context middleware, without CORS or MVC routing.
				if (!Runtime.IsUnitTest)
				{
					OnUseCors(app);
					app.UseMvc(routes =>
					{
						OnInitMvcAreas(wc, routes);
					});
				}
			}
		}
		protected virtual void OnUseCors(IApplicationBuilder app)
		{
			app.UseCors("AllowAnyCorsPolicy");
		}

		protected virtual void OnConfigure(IApplicationBuilder app)
		{
		}

		protected virtual void OnConfigureMvcRazor(RazorViewEngineOptions options)
		{
			SetModuleViewLocationFormat(options.AreaViewLocationFormats);
			SetModuleViewLocationFormat(options.ViewLocationFormats);
		}
		protected virtual void OnConfigureMvc(MvcOptions options)
		{
			// UseMvc with a route builder, as Configure uses it, requires endpoint routing to be
			// off.
			options.EnableEndpointRouting = false;
			// Each Insert at index zero goes ahead of the built-in providers, so the later Type
			// binder ends up ahead of the pagination binder.
			options.ModelBinderProviders.Insert(0, new CustomModelBinderProvider(new PaginationModelBinder(), PaginationModelBinder.ModelType));
			// Type values, e.g. the value type of a search criterion (CriterionDef.ValueType): MVC
			// leaves Type out of binding through its only ExcludeBindingMetadataProvider.
			options.ModelBinderProviders.Insert(0, new CustomModelBinderProvider(new TypeModelBinder(), typeof(Type)));
			options.ModelMetadataDetailsProviders.RemoveType<ExcludeBindingMetadataProvider>();
			// Module routes reach only the controllers of their own area.
			options.Conventions.Add(new Rhythm.Modular.ModuleControllerActionConstraint());
		}
		protected virtual void OnInitMvcAreas(IContext wc, Microsoft.AspNetCore.Routing.IRouteBuilder routeBuilder)
		{
			// The trace body is empty: only beginning and ending the init trace for the collection
			// happens here, after the Management route has been mapped.
			var collection=new AreaCollection();
			collection.Routes = routeBuilder;
			collection.Areas = new List<AreaRegistration>(2);
			// The route of the management URL helpers (UrlHelperExtensions), e.g.
			// ~/Management/XQuery/DataTableQuery?id=.
			routeBuilder.MapModuleRoute("Management", "Management/{controller=Home}/{action=Index}/{id?}", new { area = "Management" });

			using (wc.BeginInit(collection))
			{
			}
		}
		private static void SetModuleViewLocationFormat(IList<string> formats)
		{
			// Clearing drops MVC's default formats, so only these three are searched, in order.
			// With area Sales, controller Order and view Index they give
			// /Modules/Sales/Order/Index.cshtml, then /Modules/Sales/Shared/Index.cshtml, then
			// /Views/Shared/Index.cshtml.
			formats.Clear();
			formats.Add("/Modules/{2}/{1}/{0}.cshtml");
			formats.Add("/Modules/{2}/Shared/{0}.cshtml");
			formats.Add("/Views/Shared/{0}.cshtml");
		}

		protected virtual void OnShutdown()
		{
			System.Console.Out.WriteLineAsync("Shutdown application...");
			// The shutdown command is published only when a command bus exists.
			if (Rhythm.EventSourcing.CommandBus.Default != null)
			{
				var e = new ApplicationShutdownCommand();
				Rhythm.EventSourcing.CommandBus.Default.Publish(e);
			}
		}
	}

}
