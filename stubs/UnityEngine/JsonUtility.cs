// Stand-in for the game engine's JSON serializer: public and [SerializeField] fields, enums as
// numbers, lists and arrays, nested [Serializable] classes. Written from what the game's scripts
// call; the engine itself is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    WriteObject(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // The engine refuses types derived from UnityEngine.Object here and throws an
            // ArgumentException; this stub builds one anyway with Activator and fills its fields.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                ReadFields(doc.RootElement, objectToOverwrite);
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static bool IsListType(Type t)
        {
            return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (IsListType(t)) return IsSupported(ElementType(t));
            // Fields whose type is an engine object, such as a Transform, are neither
            // [Serializable] nor engine structs, so this stub leaves them out; the engine's
            // serializer writes such references as an object holding an instanceID.
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (!IsSupported(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (type == typeof(float)) { w.WriteNumberValue((float)value); return; }
            if (type == typeof(double)) { w.WriteNumberValue((double)value); return; }
            if (type.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (IsListType(type))
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value) WriteValue(w, item, ElementType(type));
                }
                w.WriteEndArray();
                return;
            }
            WriteObject(w, value ?? Activator.CreateInstance(type, true));
        }

        static void ReadFields(JsonElement element, object target)
        {
            if (element.ValueKind != JsonValueKind.Object) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (!IsSupported(f.FieldType) || !element.TryGetProperty(f.Name, out var value)) continue;
                f.SetValue(target, ReadValue(value, f.FieldType));
            }
        }

        static object ReadValue(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetInt64(), type);
            if (IsListType(type))
            {
                Type element = ElementType(type);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, element));
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            ReadFields(e, obj);
            return obj;
        }
    }
}
