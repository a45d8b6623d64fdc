/*
 * Builds ComponentAggregateRegistration objects, either from ready instances or by making one
 * component per database instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Rhythm.Collections;
using Rhythm.Configuration;
using Rhythm.Data;

namespace Rhythm.Startup
{
	/// <summary>
	/// 为内部创建注册器使用，不要做为外部程序集使用。
	/// </summary>
    public class ComponentAggregateRegistrationUtility
    {
        public static ComponentAggregateRegistration<T> CreateAggregateRegistration<T>(Dictionary<string, T> instances)
        {
			return new ComponentAggregateRegistration<T>(instances, false, 0);
		}

		public static ComponentAggregateRegistration<DatabaseComponent<T>> CreateAggregateRegistration<T>(
			Func<DatabaseInstance, T> factory,
			Dictionary<string, DatabaseInstance> instanceMap,
			int capacity)
		{
			// Keys come from each instance's Name, not from the map's keys, and the factory runs
			// once per instance. Two instances with the same Name make ToDictionary throw
			// ArgumentException.
			var dict = instanceMap.Values.ToDictionary(
				k => k.Name,
				x => new DatabaseComponent<T>
				{
					Database = x,
					Component = factory(x)
				});
			return new ComponentAggregateRegistration<DatabaseComponent<T>>(dict, false, capacity);
		}
    }
}
