// Stand-in for UnityEngine.JsonUtility (plain engine stand-in): real JSON over the fields Unity's
// serializer would save (public or [SerializeField], not [NonSerialized], static or readonly).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        #region Public API
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null || (obj is Object o && !Object.IsAlive(o))) return string.Empty;
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options)) WriteFields(writer, obj, obj.GetType(), 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>A new object of the type with the JSON's values; fields the JSON lacks keep their initial values.</summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (JsonDocument document = Parse(json))
            {
                object target = New(type);
                ReadFields(document.RootElement, target, type, 0);
                return target;
            }
        }

        /// <summary>Writes the JSON's values into an existing object; fields the JSON lacks are left as they are.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null || (objectToOverwrite is Object o && !Object.IsAlive(o)))
                throw new ArgumentNullException(nameof(objectToOverwrite));
            using (JsonDocument document = Parse(json))
                ReadFields(document.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }
        #endregion

        #region Field rules
        /// <summary>The serialized fields of a type, base class fields first, engine base classes left out.</summary>
        static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var chain = new Stack<Type>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !engineBases.Contains(c); c = c.BaseType) chain.Push(c);
                var fields = new List<FieldInfo>();
                foreach (Type c in chain)
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && ObjectCloner.IsSerialized(f) && IsSerializableType(f.FieldType, false)) fields.Add(f);
                return fields.ToArray();
            });
        }

        static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

        static Type ElementType(Type type) { return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]; }

        /// <summary>Unity's rule: primitives, strings, enums, engine objects, one level of array/List, and [Serializable] types of the project.</summary>
        static bool IsSerializableType(Type type, bool inCollection)
        {
            if (type.IsPointer || type.IsByRef || type == typeof(IntPtr) || type == typeof(UIntPtr)) return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if ((type.IsArray && type.GetArrayRank() == 1) || IsList(type))
                return !inCollection && IsSerializableType(ElementType(type), true);
            if (type.IsArray || type.IsInterface || type.IsAbstract || type.ContainsGenericParameters) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System."))) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }
        #endregion

        #region Writing
        static void WriteFields(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo field in Fields(type))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type.IsEnum)
            {
                if (Enum.GetUnderlyingType(type) == typeof(ulong)) writer.WriteNumberValue(Convert.ToUInt64(value));
                else writer.WriteNumberValue(Convert.ToInt64(value));
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.WriteBooleanValue((bool)value); return;
                case TypeCode.Char: writer.WriteNumberValue((int)(char)value); return;
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64: writer.WriteNumberValue(Convert.ToInt64(value)); return;
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64: writer.WriteNumberValue(Convert.ToUInt64(value)); return;
                case TypeCode.Single: WriteReal((float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture), writer); return;
                case TypeCode.Double: WriteReal((double)value, ((double)value).ToString("R", CultureInfo.InvariantCulture), writer); return;
                case TypeCode.String: writer.WriteStringValue((string)value ?? string.Empty); return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var reference = value as Object;
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", Object.IsAlive(reference) ? reference.GetInstanceID() : 0);
                writer.WriteEndObject();
                return;
            }
            if (type.IsArray || IsList(type))
            {
                Type elementType = ElementType(type);
                writer.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) WriteValue(writer, item, elementType, depth + 1);
                writer.WriteEndArray();
                return;
            }
            // A null [Serializable] class is written as a default instance, as Unity does.
            WriteFields(writer, value ?? New(type), type, depth + 1);
        }

        /// <summary>Round-trip text; whole numbers keep a ".0" and NaN/Infinity are written as strings.</summary>
        static void WriteReal(double number, string text, Utf8JsonWriter writer)
        {
            if (double.IsNaN(number) || double.IsInfinity(number)) { writer.WriteStringValue(text); return; }
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) text += ".0";
            writer.WriteRawValue(text);
        }
        #endregion

        #region Reading
        static JsonDocument Parse(string json)
        {
            JsonDocument document;
            try { document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (document.RootElement.ValueKind != JsonValueKind.Object)
            {
                document.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return document;
        }

        static void ReadFields(JsonElement element, object target, Type type, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object || depth > MaxDepth) return;
            foreach (FieldInfo field in Fields(type))
            {
                if (!FindProperty(element, field, out JsonElement value)) continue;
                if (TryRead(value, field.FieldType, field.GetValue(target), depth, out object result)) field.SetValue(target, result);
            }
        }

        /// <summary>The JSON member for a field, by its name or a [FormerlySerializedAs] name.</summary>
        static bool FindProperty(JsonElement element, FieldInfo field, out JsonElement value)
        {
            if (element.TryGetProperty(field.Name, out value)) return true;
            foreach (var former in field.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>(false))
                if (element.TryGetProperty(former.oldName, out value)) return true;
            return false;
        }

        /// <summary>Reads one value of the type; false when the JSON does not fit it (the field keeps its value).</summary>
        static bool TryRead(JsonElement v, Type type, object current, int depth, out object result)
        {
            result = null;
            if (type.IsEnum)
            {
                if (v.ValueKind != JsonValueKind.Number) return false;
                if (v.TryGetInt64(out long l)) result = Enum.ToObject(type, l);
                else if (v.TryGetUInt64(out ulong u)) result = Enum.ToObject(type, u);
                else return false;
                return true;
            }
            TypeCode code = Type.GetTypeCode(type);
            switch (code)
            {
                case TypeCode.Boolean:
                    if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { result = v.GetBoolean(); return true; }
                    if (v.ValueKind == JsonValueKind.Number && v.TryGetDouble(out double b)) { result = b != 0; return true; }
                    return false;
                case TypeCode.Single:
                case TypeCode.Double:
                    double d;
                    if (v.ValueKind == JsonValueKind.Number) d = v.GetDouble();
                    else if (v.ValueKind != JsonValueKind.String || !double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                    result = code == TypeCode.Single ? (object)(float)d : d;
                    return true;
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return TryReadInteger(v, type, out result);
                case TypeCode.String:
                    if (v.ValueKind == JsonValueKind.String) { result = v.GetString(); return true; }
                    if (v.ValueKind == JsonValueKind.Null) { result = string.Empty; return true; }
                    return false;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.ValueKind == JsonValueKind.Null) return true;
                if (v.ValueKind != JsonValueKind.Object) return false;
                if (v.TryGetProperty("instanceID", out JsonElement id) && id.TryGetInt32(out int instanceId))
                {
                    Object found = FindLive(instanceId);
                    if (type.IsInstanceOfType(found)) result = found;
                }
                return true;
            }
            if (type.IsArray || IsList(type))
            {
                if (v.ValueKind != JsonValueKind.Array) return false;
                Type elementType = ElementType(type);
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (JsonElement item in v.EnumerateArray())
                {
                    object initial = elementType.IsValueType ? Activator.CreateInstance(elementType) : null;
                    items.Add(TryRead(item, elementType, initial, depth + 1, out object read) ? read : initial);
                }
                if (IsList(type)) { result = items; return true; }
                Array array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                result = array;
                return true;
            }
            if (v.ValueKind != JsonValueKind.Object) return false;
            // Structs arrive boxed: the fields are set on the box, which is then stored back.
            object target = current ?? New(type);
            ReadFields(v, target, type, depth + 1);
            result = target;
            return true;
        }

        static bool TryReadInteger(JsonElement v, Type type, out object result)
        {
            result = null;
            if (v.ValueKind != JsonValueKind.Number) return false;
            try
            {
                if (v.TryGetInt64(out long l)) result = type == typeof(char) ? (object)checked((char)l) : Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
                else if (v.TryGetUInt64(out ulong u)) result = Convert.ChangeType(u, type, CultureInfo.InvariantCulture);
                else
                {
                    double d = Math.Truncate(v.GetDouble());
                    result = type == typeof(char) ? (object)checked((char)d) : Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (OverflowException) { return false; }
        }

        /// <summary>The live object with the instance id (scene objects, their components, assets), or null.</summary>
        static Object FindLive(int instanceId)
        {
            if (instanceId == 0) return null;
            foreach (GameObject go in GameObject.all)
            {
                if (!Object.IsAlive(go)) continue;
                if (go.GetInstanceID() == instanceId) return go;
                foreach (Component c in go.components)
                    if (c.GetInstanceID() == instanceId && Object.IsAlive(c)) return c;
            }
            foreach (Object asset in ScriptableObject.all.Cast<Object>().Concat(Resources.Loaded))
                if (asset.GetInstanceID() == instanceId && Object.IsAlive(asset)) return asset;
            return null;
        }
        #endregion
    }
}
