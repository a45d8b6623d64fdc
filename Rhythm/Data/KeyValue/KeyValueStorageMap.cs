/*
 * Maps the key-value entity to table bx_rhythm_keyvalue, loaded eagerly, with the key as
 * identifier and JSON as large text.
 */
namespace Rhythm.Data.KeyValue
{
    public class KeyValueStorageMap : ClassMapBase<KeyValueStorageEntity>
    {
        public KeyValueStorageMap()
        {
            this.Not.LazyLoad();

            Table("bx_rhythm_keyvalue");

            Id(m => m.Id);
            Map(m => m.ValueJson).CustomType("StringClob");
        }
    }
}
