/*
 * Two Json.NET converters: one only writes bools, and one only reads Map.Condition objects,
 * choosing the concrete type from the loaded JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Helpers
{
    /// <summary>
    /// Writes progress flags as JSON booleans.
    /// </summary>
    public class BooleanJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(bool);

        /// <summary>
        /// Deserialising a bool through this converter throws NotSupportedException.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue((bool)value);
    }

    /// <summary>
    /// Reads the conditions of a map extension: an object with EntryKey is a MapEntryCondition,
    /// any other a MultipleCondition.
    /// </summary>
    public class MapExtensionJsonConverter : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Json.NET serialises conditions with its default logic and never
        /// calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => typeof(Map.Condition).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var json = JObject.Load(reader);
            // The object is buffered as a JObject so its keys can be checked before the type is
            // chosen. Populate then fills that instance from a new reader over the same JSON. For
            // example, an object with EntryKey becomes a MapEntryCondition, and {} becomes a
            // MultipleCondition, whatever objectType asks for.
            Map.Condition condition = json["EntryKey"] != null ? new Map.MapEntryCondition() : (Map.Condition)new Map.MultipleCondition();
            serializer.Populate(json.CreateReader(), condition);
            return condition;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
