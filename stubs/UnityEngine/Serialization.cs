// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// Which fields the engine stores, their defaults on a new component, and their copy on a clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Serialization
    {
        /// <summary>
        /// Nesting stops at 7 levels here, whereas Unity's serialization depth limit is 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) { return fields; }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) { continue; }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
                    if (Stored(f.FieldType)) { list.Add(f); }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool Stored(Type t)
        {
            if (t.IsArray) { return t.GetArrayRank() == 1 && StoredElement(t.GetElementType()); }
            if (IsList(t)) { return StoredElement(t.GetGenericArguments()[0]); }
            return StoredElement(t);
        }

        static bool StoredElement(Type t)
        {
            if (t.IsArray || IsList(t) || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) { return false; }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
            return t.IsSerializable && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsList(t);
        }

        // A null string becomes "", a null list or array an empty one, a null [Serializable] class a new
        // instance with the same defaults inside.
        internal static void ApplyDefaults(object target) { ApplyDefaults(target, 0); }

        static void ApplyDefaults(object target, int depth)
        {
            if (depth > MaxDepth) { return; }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) { value = ""; }
                    else if (t.IsArray) { value = Array.CreateInstance(t.GetElementType(), 0); }
                    else if (IsList(t) || (IsPlainClass(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
                    {
                        value = Activator.CreateInstance(t, true);
                    }
                    f.SetValue(target, value);
                }
                if (value != null && IsPlainClass(t)) { ApplyDefaults(value, depth + 1); }
            }
        }

        internal static void Copy(object from, object to, Dictionary<Object, Object> map) { Copy(from, to, map, 0); }

        static void Copy(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType())) { f.SetValue(to, CopyValue(f.GetValue(from), map, depth)); }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) { return null; }
            Object obj = value as Object;
            if (obj != (object)null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) { copy.SetValue(CopyValue(source.GetValue(i), map, depth), i); }
                return copy;
            }
            if (IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) { copy.Add(CopyValue(item, map, depth)); }
                return copy;
            }
            if (IsPlainClass(t))
            {
                if (depth >= MaxDepth) { return null; }
                object copy = Activator.CreateInstance(t, true);
                Copy(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
