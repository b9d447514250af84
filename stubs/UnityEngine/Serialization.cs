// Stand-in for Unity's engine (UnityEngine): the serialization rules shared by Instantiate and
// JsonUtility. A field is serialized when it is public or [SerializeField], not static, readonly or
// [NonSerialized], and of a serializable type: primitives, enums, strings, Unity structs, Object
// references, [Serializable] classes and structs (not System ones), and arrays or Lists of those.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"))
                && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        // The serialized fields of a type, base classes first.
        internal static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                list.InsertRange(0, Array.FindAll(t.GetFields(Declared), IsSerialized));
            fieldCache[type] = list;
            return list;
        }

        // A scene never holds null strings, arrays, Lists or [Serializable] objects in serialized fields.
        internal static void FillNulls(object target, Type type, int depth)
        {
            // Stops past depth 7, where Unity's serializer allows ten levels of nesting.
            if (depth > 7) return;
            foreach (var f in Fields(type))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object value;
                if (f.FieldType == typeof(string)) value = "";
                else if (f.FieldType.IsArray) value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                else
                {
                    try { value = Activator.CreateInstance(f.FieldType, true); }
                    catch (MissingMethodException) { continue; }
                    if (!(value is IList)) FillNulls(value, f.FieldType, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        // Instantiate: copies what Unity serializes from one component to its fresh copy; references
        // into the copied hierarchy point at the copies. The stand-in's own engine types copy all state.
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            for (var t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || (!engine && !IsSerialized(f))) continue;
                    object value = f.GetValue(from);
                    if (TryCopy(value, map, 0, out object copy)) f.SetValue(to, copy);
                    else if (engine) f.SetValue(to, value);
                }
            }
        }

        static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            var t = value.GetType();
            if (value is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) copy = mapped;
                return true;
            }
            if (t.IsPrimitive || t.IsEnum || value is string) return true;
            if (!IsSerializableType(t) || depth > 7) return false;
            if (t.IsValueType) return true;
            if (value is Array array)
            {
                var result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), map, depth + 1, out object item)) result.SetValue(item, i);
                copy = result;
                return true;
            }
            if (value is IList list)
            {
                var result = (IList)Activator.CreateInstance(t);
                foreach (var element in list)
                    result.Add(TryCopy(element, map, depth + 1, out object item) ? item : null);
                copy = result;
                return true;
            }
            var obj = Activator.CreateInstance(t, true);
            foreach (var f in Fields(t))
                if (TryCopy(f.GetValue(value), map, depth + 1, out object item)) f.SetValue(obj, item);
            copy = obj;
            return true;
        }
    }
}
