/*
 * Adds a fluent AddConverter that appends to Converters and returns the same settings object, so
 * converters can be chained in an initializer.
 */
using Newtonsoft.Json;

namespace Rhythm
{
    /// <summary>
    /// JsonSerializerSettings 扩展类
    /// </summary>
    public class CustomJsonSerializerSettings : JsonSerializerSettings
    {
        public CustomJsonSerializerSettings AddConverter(JsonConverter converter)
        {
            this.Converters.Add(converter);

            return this;
        }
    }
}
