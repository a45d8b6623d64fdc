/*
 * Writes any System.Type as its short Name, so typeof(List<int>) becomes "List`1", with no
 * namespace or generic arguments. Reading back throws NotSupportedException.
 */
using Newtonsoft.Json;
using System;

namespace Newtonsoft.Json
{
    public sealed class TypeToNameJsonConverter : JsonConverter
    {
        private static readonly Type type = typeof(Type);
        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom also accepts runtime subclasses of Type.
            return objectType == type || type.IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Type)value).Name);
        }
    }
}
