// Stand-in for the outside JSONObject class that Jsonlization, ReflectionHelper and
// ScratchCardModel were written against: only the members they call, with parsing and printing
// handed to System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Bralefen.Serialization
{
    public class JSONObject
    {
        public enum Type
        {
            NULL,
            STRING,
            NUMBER,
            OBJECT,
            ARRAY,
            BOOL,
        }

        public Type type;
        public double n;
        public bool b;
        public string str;
        public List<JSONObject> list = new List<JSONObject>();
        public List<string> keys = new List<string>();

        public JSONObject()
        {
        }

        public JSONObject(Type t)
        {
            type = t;
        }

        public JSONObject(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Read(document.RootElement);
            }
        }

        private JSONObject(JsonElement element)
        {
            Read(element);
        }

        private void Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    type = Type.OBJECT;
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        keys.Add(property.Name);
                        list.Add(new JSONObject(property.Value));
                    }
                    break;
                case JsonValueKind.Array:
                    type = Type.ARRAY;
                    foreach (JsonElement child in element.EnumerateArray())
                    {
                        list.Add(new JSONObject(child));
                    }
                    break;
                case JsonValueKind.String:
                    type = Type.STRING;
                    str = element.GetString();
                    break;
                case JsonValueKind.Number:
                    type = Type.NUMBER;
                    n = element.GetDouble();
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    type = Type.BOOL;
                    b = element.GetBoolean();
                    break;
                default:
                    type = Type.NULL;
                    break;
            }
        }

        /// <summary>
        /// The field of that name, or null.
        /// </summary>
        public JSONObject this[string name]
        {
            get
            {
                int index = keys.IndexOf(name);
                return index < 0 ? null : list[index];
            }
        }

        /// <summary>
        /// Appends an element; a null object becomes an array.
        /// </summary>
        public void Add(JSONObject value)
        {
            // Only a NULL object becomes an array here, and a null value is appended as it is. The
            // library's JSONObject turns any non-array into an array and ignores a null value.
            if (type == Type.NULL)
            {
                type = Type.ARRAY;
            }
            list.Add(value);
        }

        public void AddField(int value)
        {
            Add(Number(value));
        }

        public void AddField(float value)
        {
            Add(Number((double)(decimal)value));
        }

        public void AddField(bool value)
        {
            Add(new JSONObject(Type.BOOL) { b = value });
        }

        public void AddField(string name, int value)
        {
            AddField(name, Number(value));
        }

        public void AddField(string name, float value)
        {
            AddField(name, Number((double)(decimal)value));
        }

        public void AddField(string name, bool value)
        {
            AddField(name, new JSONObject(Type.BOOL) { b = value });
        }

        public void AddField(string name, string value)
        {
            AddField(name, new JSONObject(Type.STRING) { str = value });
        }

        /// <summary>
        /// Adds a named field; a null object becomes an object.
        /// </summary>
        public void AddField(string name, JSONObject value)
        {
            // Only a NULL object becomes an object here, so fields added to an array keep the
            // ARRAY type and a null value is stored. The library's JSONObject converts an array
            // into an object, giving existing elements keys from their positions, and ignores a
            // null value.
            if (type == Type.NULL)
            {
                type = Type.OBJECT;
            }
            keys.Add(name);
            list.Add(value);
        }

        public string print()
        {
            MemoryStream stream = new MemoryStream();
            JsonWriterOptions options = new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private void Write(Utf8JsonWriter writer)
        {
            switch (type)
            {
                case Type.OBJECT:
                    writer.WriteStartObject();
                    for (int i = 0; i < list.Count; ++i)
                    {
                        writer.WritePropertyName(keys[i]);
                        list[i].Write(writer);
                    }
                    writer.WriteEndObject();
                    break;
                case Type.ARRAY:
                    writer.WriteStartArray();
                    foreach (JSONObject child in list)
                    {
                        child.Write(writer);
                    }
                    writer.WriteEndArray();
                    break;
                case Type.STRING:
                    writer.WriteStringValue(str);
                    break;
                case Type.NUMBER:
                    writer.WriteNumberValue(n);
                    break;
                case Type.BOOL:
                    writer.WriteBooleanValue(b);
                    break;
                default:
                    writer.WriteNullValue();
                    break;
            }
        }

        private static JSONObject Number(double value)
        {
            return new JSONObject(Type.NUMBER) { n = value };
        }
    }
}
