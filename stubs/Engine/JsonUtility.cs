// Stand-in for the Unity engine: JsonUtility, handing on to LitJson with Unity's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public sealed class JsonUtility
    {
        // Unity's rules: public fields and [SerializeField] private fields, no properties, no static or
        // [NonSerialized] fields; keys missing from the JSON keep the values the constructor set.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JsonWriter w = new JsonWriter();
            w.PrettyPrint = prettyPrint;
            w.IndentValue = 4;
            Write(w, obj, obj.GetType());
            return w.ToString();
        }

        static void Write(JsonWriter w, object value, Type type)
        {
            if (type == typeof(string)) w.Write((string)value ?? "");
            else if (type == typeof(bool)) w.Write((bool)value);
            else if (type == typeof(float)) w.Write(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            else if (type == typeof(double)) w.Write((double)value);
            else if (type == typeof(long)) w.Write((long)value);
            else if (type == typeof(ulong) || type == typeof(uint)) w.Write(Convert.ToUInt64(value));
            else if (type.IsEnum || type.IsPrimitive) w.Write(Convert.ToInt32(value));
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type elem = ElementType(type);
                w.WriteArrayStart();
                if (value != null) foreach (object item in (IList)value) Write(w, item, elem);
                w.WriteArrayEnd();
            }
            else
            {
                // Fields of any class type are written, a null one as a freshly made default
                // instance; Unity writes a nested class field only when that class carries
                // [Serializable] and skips it otherwise.
                if (value == null) value = Activator.CreateInstance(type, true);
                w.WriteObjectStart();
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value), f.FieldType);
                }
                w.WriteObjectEnd();
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Read(JsonMapper.ToObject(json), type, Activator.CreateInstance(type, true));
        }

        static object Read(JsonData d, Type type, object current)
        {
            if (d == null) return current;
            if (type == typeof(string)) return d.IsString ? (string)d : d.ToString();
            if (type == typeof(bool)) return d.IsBoolean ? (bool)d : current;
            if (type.IsEnum || type.IsPrimitive || type == typeof(decimal))
            {
                object n = Number(d);
                if (n == null) return current;
                if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(n));
                return Convert.ChangeType(n, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                if (!d.IsArray) return current;
                Type elem = ElementType(type);
                IList list = type.IsArray ? (IList)Array.CreateInstance(elem, d.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < d.Count; i++)
                {
                    object item = Read(d[i], elem, Default(elem));
                    if (type.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            if (!d.IsObject) return current;
            object obj = current ?? Activator.CreateInstance(type, true);
            foreach (FieldInfo f in Fields(type))
            {
                if (d.Keys.Contains(f.Name)) f.SetValue(obj, Read(d[f.Name], f.FieldType, f.GetValue(obj)));
            }
            return obj;
        }

        static object Number(JsonData d)
        {
            if (d.IsInt) return (int)d;
            if (d.IsLong) return (long)d;
            if (d.IsDouble) return (double)d;
            return null;
        }

        static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        static object Default(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsArray || typeof(IList).IsAssignableFrom(t) || !t.IsClass) return null;
            return Activator.CreateInstance(t, true);
        }
    }
}
