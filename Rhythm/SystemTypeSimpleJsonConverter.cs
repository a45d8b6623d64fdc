/*
 * Lets Json.NET write System.Type values as a single string from TypeNameAndAssemblyName and read
 * them back with Type.GetType, which returns null instead of throwing when the type cannot be
 * found.
 */
using Newtonsoft.Json;
using Rhythm.Reflection;
using System;

namespace Rhythm
{
    public class SystemTypeSimpleJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Type).IsAssignableFrom(objectType);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                return;
            writer.WriteValue(((Type)value).TypeNameAndAssemblyName());
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A string token replaces any existing value; for other tokens the existing value
            // decides the result, and any existing value that is not null, a string or a Type
            // throws.
            if (reader.TokenType == JsonToken.String)
                existingValue = reader.Value;

            if (existingValue == null)
                return null;

            if (existingValue is string)
            {
                string str = existingValue.ToString();
                if (str.Length == 0)
                    return null;

                return Type.GetType(str, false);

            }
            else if (existingValue is Type)
            {
                return existingValue;
            }

            throw new JsonSerializationException("Unsupported Object Type " + existingValue.GetType().FullName);
        }
    }
}
