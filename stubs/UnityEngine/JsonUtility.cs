// Stand-in for Unity's engine (UnityEngine): JsonUtility over the serialized fields (public or
// [SerializeField]) as Unity writes them: null strings as "", enums as numbers, nested
// [Serializable] objects, arrays and Lists; Object references as {"instanceID":n}.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // Types derived from Object are built with Activator like any other class here,
            // whereas Unity's FromJson throws an ArgumentException for MonoBehaviour and
            // ScriptableObject types and needs FromJsonOverwrite for them.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            try
            {
                using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                    ReadObject(doc.RootElement, objectToOverwrite, 0);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteNumberValue((float)v);
            else if (type == typeof(double)) w.WriteNumberValue((double)v);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (type == typeof(char)) w.WriteNumberValue((char)v);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.IsDead((Object)v) ? 0 : ((Object)v).id);
                w.WriteEndObject();
            }
            else if (type.IsArray || v is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, element, depth + 1);
                w.WriteEndArray();
            }
            else if (v == null || depth > 7) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v, depth + 1);
        }

        static void ReadObject(JsonElement e, object target, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Serialization.Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var value)) continue;
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), depth));
            }
        }

        static object ReadValue(JsonElement e, Type type, object existing, int depth)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type == typeof(long)) return e.GetInt64();
            if (type == typeof(ulong)) return e.GetUInt64();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type);
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new ArrayList();
                foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, element, null, depth + 1));
                if (type.IsArray) return items.ToArray(element);
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (depth > 7) return existing;
            object obj = existing ?? Activator.CreateInstance(type, true);
            ReadObject(e, obj, depth + 1);
            return obj;
        }
    }
}
