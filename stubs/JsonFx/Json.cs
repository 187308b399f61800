// Stands in for the JsonFx.Json library: reading and writing handed on to Newtonsoft.Json (enums by name, plain values).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter(), new PlainObjectConverter() }
        };

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }
    }

    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, JsonWriter.Settings);
        }

        public static T CoerceType<T>(object value)
        {
            return value is T typed ? typed : Deserialize<T>(JsonWriter.Serialize(value));
        }
    }

    // Values of untyped members read as JsonFx gives them: objects as dictionaries, arrays, int where it fits.
    internal class PlainObjectConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ToPlain(JToken.Load(reader));
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToArray();
                case JTokenType.Integer:
                    long l = token.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
