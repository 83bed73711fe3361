// Stand-in for Unity's JsonUtility: Unity's serialization rules (public or [SerializeField] fields of [Serializable] types, lists, arrays, nested objects never null), parsed with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> FieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            if (IsSimple(obj.GetType()) || ElementType(obj.GetType()) != null) return "{}";
            var sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || IsList(type) || type.IsAbstract || type.IsInterface)
                throw new ArgumentException("JSON must represent an object type.");
            object target = Create(type);
            Overwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Overwrite(json, objectToOverwrite);
        }

        private static void Overwrite(string json, object target)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Populate(target, target.GetType(), doc.RootElement, 0);
            }
        }

        // ---- type rules ----

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        /// <summary>A [Serializable] class or struct of the game or the engine (not of the .NET library: DateTime, TimeSpan, Dictionary... are skipped).</summary>
        private static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters) return false;
            // This check means a field of a UnityEngine.Object type, or a list of them, is not
            // serialized at all here, whereas Unity writes each such reference as an object
            // holding its instance ID.
            if (t.Assembly == typeof(object).Assembly || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsSimple(Type t) => t == typeof(string) || t.IsEnum || (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr));

        private static bool IsSerializableType(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return (t.IsArray ? t.GetArrayRank() == 1 : true) && ElementType(e) == null && (IsSimple(e) || IsComposite(e));
            return IsSimple(t) || IsComposite(t);
        }

        /// <summary>Serialized fields, base class first; a field hiding a base field of the same name takes its place.</summary>
        private static FieldInfo[] Fields(Type type) => FieldCache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c.Assembly != typeof(object).Assembly; c = c.BaseType) chain.Insert(0, c);
            var list = new List<FieldInfo>();
            foreach (Type c in chain)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    int i = list.FindIndex(x => x.Name == f.Name);
                    if (i >= 0) list[i] = f; else list.Add(f);
                }
            }
            return list.ToArray();
        });

        /// <summary>As Unity: the parameterless constructor when there is one, otherwise an object whose constructor never ran.</summary>
        private static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                try { return Activator.CreateInstance(t, true); }
                catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- reading ----

        private static void Populate(object target, Type type, JsonElement? element, int depth)
        {
            foreach (FieldInfo f in Fields(type))
            {
                object current = f.GetValue(target);
                object value;
                if (!(element.HasValue && element.Value.TryGetProperty(f.Name, out JsonElement p) && TryRead(f.FieldType, p, current, depth + 1, out value)))
                    value = Default(f.FieldType, current, depth + 1);
                f.SetValue(target, value);
            }
        }

        /// <summary>What a field not in the JSON holds: its value, with lists and nested objects created where null.</summary>
        private static object Default(Type t, object current, int depth)
        {
            Type e = ElementType(t);
            if (e != null) return current ?? (t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t));
            if (IsComposite(t) && depth <= MaxDepth)
            {
                object obj = current ?? Create(t);
                Populate(obj, t, null, depth);
                return obj;
            }
            return current;
        }

        private static bool TryRead(Type t, JsonElement p, object current, int depth, out object result)
        {
            result = null;
            try
            {
                Type e = ElementType(t);
                if (e != null)
                {
                    if (p.ValueKind != JsonValueKind.Array) return false;
                    var items = new List<object>();
                    foreach (JsonElement item in p.EnumerateArray())
                    {
                        if (!TryRead(e, item, null, depth, out object v)) v = Default(e, e.IsValueType ? Activator.CreateInstance(e) : null, depth);
                        items.Add(v);
                    }
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(e, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        result = a;
                    }
                    else
                    {
                        var l = (IList)Activator.CreateInstance(t);
                        foreach (object v in items) l.Add(v);
                        result = l;
                    }
                    return true;
                }
                if (IsComposite(t))
                {
                    if (p.ValueKind != JsonValueKind.Object || depth > MaxDepth) return false;
                    object obj = current ?? Create(t);
                    Populate(obj, t, p, depth);
                    result = obj;
                    return true;
                }
                if (t == typeof(string))
                {
                    if (p.ValueKind == JsonValueKind.String) result = p.GetString();
                    else if (p.ValueKind == JsonValueKind.Number || p.ValueKind == JsonValueKind.True || p.ValueKind == JsonValueKind.False) result = p.GetRawText();
                    else return false;
                    return true;
                }
                if (t == typeof(bool))
                {
                    if (p.ValueKind == JsonValueKind.True || p.ValueKind == JsonValueKind.False) result = p.GetBoolean();
                    else if (p.ValueKind == JsonValueKind.Number) result = p.GetDouble() != 0;
                    else if (p.ValueKind == JsonValueKind.String && bool.TryParse(p.GetString(), out bool b)) result = b;
                    else return false;
                    return true;
                }
                string text;
                if (p.ValueKind == JsonValueKind.Number) text = p.GetRawText();
                else if (p.ValueKind == JsonValueKind.String && !t.IsEnum) text = p.GetString().Trim();
                else return false;
                Type n = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                object number;
                if (n == typeof(float) || n == typeof(double))
                {
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return false;
                    number = n == typeof(float) ? (object)(float)d : d;
                }
                else if (n == typeof(char))
                {
                    if (!ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ushort c)) return false;
                    number = (char)c;
                }
                else if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) number = Convert.ChangeType(l, n, CultureInfo.InvariantCulture);
                else if (n == typeof(ulong) && ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong u)) number = u;
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double dd)) number = Convert.ChangeType(Math.Truncate(dd), n, CultureInfo.InvariantCulture);
                else return false;
                result = t.IsEnum ? Enum.ToObject(t, number) : number;
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        // ---- writing ----

        private static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', indent * 4);
        }

        private static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int depth)
        {
            FieldInfo[] fields = Fields(type);
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].FieldType, fields[i].GetValue(obj), pretty, depth + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        private static void WriteValue(StringBuilder sb, Type t, object v, bool pretty, int depth)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                var items = (IList)v ?? Array.Empty<object>();
                sb.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    NewLine(sb, pretty, depth + 1);
                    WriteValue(sb, e, items[i], pretty, depth + 1);
                }
                if (items.Count > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            else if (IsComposite(t))
            {
                if (depth > MaxDepth) { sb.Append("{}"); return; }
                WriteObject(sb, v ?? Default(t, null, depth), t, pretty, depth);
            }
            else if (t == typeof(string)) WriteString(sb, (string)v ?? string.Empty);
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(char)) sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float) || t == typeof(double))
            {
                string s = t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                if (s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) s += ".0";
                sb.Append(s);
            }
            else sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
