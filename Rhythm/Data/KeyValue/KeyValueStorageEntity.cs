/*
 * Persisted record for one key: the key, its JSON text, and last write time.
 */
using System;

namespace Rhythm.Data.KeyValue
{
    public class KeyValueStorageEntity
    {
        public virtual string Id { get; set; }

        public virtual string ValueJson { get; set; }

        public virtual DateTime LastUpdateDate { get; set; }
    }
}
