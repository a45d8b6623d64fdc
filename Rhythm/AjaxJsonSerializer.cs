using Newtonsoft.Json;

namespace Rhythm
{
    /// <summary>
    /// Writes the JSON answers to ajax requests (ApiActionResult). Startup sets the formatting and
    /// settings once; until then no indentation and Json.NET's default settings are used.
    /// </summary>
    public static class AjaxJsonSerializer
    {
        private static Formatting formatting = Formatting.None;
        private static JsonSerializerSettings settings = new JsonSerializerSettings();

        /// <summary>
        /// Replaces the formatting and settings of every later call; a null settings keeps Json.NET's
        /// defaults.
        /// </summary>
        public static void Initialize(Formatting formatting, JsonSerializerSettings settings)
        {
            AjaxJsonSerializer.formatting = formatting;
            AjaxJsonSerializer.settings = settings ?? new JsonSerializerSettings();
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, formatting, settings);
        }
    }
}
