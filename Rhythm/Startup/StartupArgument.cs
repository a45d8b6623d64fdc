/*
 * Carries the MVC builder, service collection, configuration, hosting environment, unit-test flag
 * and a free data dictionary from ConfigureServices to pre-start and the startup commands.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;

namespace Rhythm.Startup
{
	public class StartupArgument
	{
		public IMvcBuilder MvcBuilder
		{
			get;
			set;
		}
		public IServiceCollection ServiceCollection
		{
			get;
			set;
		}
		public IConfiguration Configuration
		{
			get;
			set;
		}
		public IWebHostEnvironment HostingEnvironment
		{
			get;
			set;
		}
		public bool IsUnitTest
		{
			get;
			set;
		}
		public IDictionary<object, object> Data
		{
			get;
			set;
		}
	}
}
