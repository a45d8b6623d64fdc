/*
 * Collects component registrations for a set of named database instances, plus one shared set that
 * applies to every instance. The constructor makes one builder for each key of the instances
 * dictionary and one shared builder. Callers add registrations through All, Master or Of(name) and
 * then call Build. Build builds each per-instance builder, merges the shared result into each one,
 * attaches the matching instance, and stores the map in Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhythm.Depedency;

namespace Rhythm.Data {
    public class ComponentAggregateRegistration<T> {
        private ComponentRegistrationSourceBuilder<T> all;
        private Dictionary<string, ComponentRegistrationSourceBuilder<T>> builderMap;
        public Dictionary<string, T> Instances { get; set; }
        public Dictionary<string, RegistrationResult<T>> Results { get; set; }
        private ComponentRegistrationSourceBuilder<T> master;
        int capacity;
        public ComponentAggregateRegistration(Dictionary<string, T> instances, bool isThreadSafe = false, int capacity = 0) {
            this.capacity = capacity;

            all = new ComponentRegistrationSourceBuilder<T>(isThreadSafe, capacity);
            builderMap = new Dictionary<string, ComponentRegistrationSourceBuilder<T>>(instances.Count);
            Instances = instances;
            int i = 0;
            foreach (var k in instances) {
                builderMap[k.Key] = new ComponentRegistrationSourceBuilder<T>(isThreadSafe, capacity);
                i++;
            }
            // The instances dictionary must contain the key DatabaseInstance.MasterName; if it
            // does not, the indexer throws KeyNotFoundException and construction fails.
            master = builderMap[DatabaseInstance.MasterName];
        }

        public ComponentRegistrationSourceBuilder<T> All() {
            return all;
        }

        public ComponentRegistrationSourceBuilder<T> Master() {
            return master;
        }

        /// <summary>
        /// Names are looked up with the dictionary's default case-sensitive comparison. An unknown
        /// name throws InvalidOperationException rather than returning null.
        /// </summary>
        public ComponentRegistrationSourceBuilder<T> Of(string name) {
            if (!builderMap.TryGetValue(name, out var result)) {
                throw new InvalidOperationException("Could not get " + typeof(ComponentRegistrationSourceBuilder<T>).Name + ", no " + "database instance " + "'" + name + "'");
            }

            return result;
        }

        public Dictionary<string, RegistrationResult<T>> Build() {
            var results = builderMap.ToDictionary(k => k.Key, v => v.Value.Build());
            var allResult = all.Build();
            // When the shared builder yields null, each per-instance result is kept exactly as it
            // was built.
            if (allResult != null) {
                foreach (var m in results) {
                    m.Value.Merge(allResult);
                }
            }
            foreach (var m in results) {
                // Every key in results was taken from Instances at construction, so this lookup
                // succeeds unless Instances was replaced since then.
                m.Value.Instance = Instances[m.Key];
            }
            Results = results;
            return results;
        }
    }
}
