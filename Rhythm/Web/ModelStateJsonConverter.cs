using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using System;

namespace Rhythm.Web
{
    /// <summary>
    /// Writes a ModelStateDictionary as its field errors only, { "Name": ["Name is required"] },
    /// leaving out the entries' internals and any exception they hold. Write-only.
    /// </summary>
    public class ModelStateJsonConverter : JsonConverter<ModelStateDictionary>
    {
        public override bool CanRead => false;

        public override void WriteJson(JsonWriter writer, ModelStateDictionary value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            serializer.Serialize(writer, new SerializableError(value));
        }

        public override ModelStateDictionary ReadJson(JsonReader reader, Type objectType, ModelStateDictionary existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
