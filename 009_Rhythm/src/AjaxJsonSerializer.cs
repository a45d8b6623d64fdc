using Newtonsoft.Json;

namespace Rhythm
{
    /// <summary>
    /// The JSON settings of Ajax responses.
    /// </summary>
    public static class AjaxJsonSerializer
    {
        public static Formatting Formatting { get; private set; }

        public static JsonSerializerSettings Settings { get; private set; }

        public static void Initialize(Formatting formatting, JsonSerializerSettings settings)
        {
            Formatting = formatting;
            Settings = settings;
        }
    }
}
