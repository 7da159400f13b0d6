// Stand-in for the Boomlagoon JSON library (no registry serves it); hands parsing and writing to System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JsonValue
    {
        internal readonly object value;

        internal JsonValue(object value)
        {
            this.value = value;
        }

        public string Str { get { return value as string; } }

        public double Number { get { return value is double ? (double)value : 0; } }

        public bool Boolean { get { return value is bool && (bool)value; } }

        public JsonObject Obj { get { return value as JsonObject; } }

        public JSONArray Array { get { return value as JSONArray; } }

        internal static JsonValue Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj.values[property.Name] = Read(property.Value);
                    }
                    return new JsonValue(obj);
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray())
                    {
                        array.values.Add(Read(item));
                    }
                    return new JsonValue(array);
                case JsonValueKind.String:
                    return new JsonValue(element.GetString());
                case JsonValueKind.Number:
                    return new JsonValue(element.GetDouble());
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new JsonValue(element.GetBoolean());
                default:
                    return new JsonValue(null);
            }
        }

        internal void Write(Utf8JsonWriter writer)
        {
            switch (value)
            {
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case double d:
                    writer.WriteNumberValue(d);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case JsonObject obj:
                    writer.WriteStartObject();
                    foreach (var pair in obj.values)
                    {
                        writer.WritePropertyName(pair.Key);
                        pair.Value.Write(writer);
                    }
                    writer.WriteEndObject();
                    break;
                case JSONArray array:
                    writer.WriteStartArray();
                    foreach (var item in array.values)
                    {
                        item.Write(writer);
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    writer.WriteNullValue();
                    break;
            }
        }
    }

    public class JsonObject
    {
        internal readonly OrderedDictionary<string, JsonValue> values = new OrderedDictionary<string, JsonValue>();

        public static JsonObject Parse(string text)
        {
            try
            {
                using (var document = JsonDocument.Parse(text))
                {
                    var result = JsonValue.Read(document.RootElement).Obj;
                    if (result == null)
                    {
                        UnityEngine.Debug.LogError("JSON text is not an object");
                    }
                    return result;
                }
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.LogError("JSON text can't be read: " + e.Message);
                return null;
            }
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public JsonValue GetValue(string key)
        {
            JsonValue value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public JsonObject GetObject(string key)
        {
            return GetValue(key)?.Obj;
        }

        public JSONArray GetArray(string key)
        {
            return GetValue(key)?.Array;
        }

        public string GetString(string key)
        {
            return GetValue(key)?.Str ?? string.Empty;
        }

        public long GetLong(string key)
        {
            return GetValue(key)?.value is double d ? (long)d : 0;
        }

        public double GetNumber(string key)
        {
            return GetValue(key)?.value is double d ? d : double.NaN;
        }

        public bool GetBoolean(string key)
        {
            return GetValue(key)?.Boolean ?? false;
        }

        public void Add(string key, string value)
        {
            values[key] = new JsonValue(value);
        }

        public void Add(string key, long value)
        {
            values[key] = new JsonValue((double)value);
        }

        public void Add(string key, int value)
        {
            Add(key, (long)value);
        }

        public void Add(string key, double value)
        {
            values[key] = new JsonValue(value);
        }

        public void Add(string key, float value)
        {
            Add(key, (double)(decimal)value);
        }

        public void Add(string key, bool value)
        {
            values[key] = new JsonValue(value);
        }

        public void Add(string key, JsonObject value)
        {
            values[key] = new JsonValue(value);
        }

        public void Add(string key, JSONArray value)
        {
            values[key] = new JsonValue(value);
        }

        public override string ToString()
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                new JsonValue(this).Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    public class JSONArray
    {
        internal readonly List<JsonValue> values = new List<JsonValue>();

        public IEnumerator<JsonValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public void Add(JsonObject value)
        {
            values.Add(new JsonValue(value));
        }
    }
}
