// Stand-in for Unity's engine (UnityEngine): Object, Component, Behaviour and ScriptableObject.
// A destroyed Object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal bool destroyed;
        internal int id = ++lastId;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a), deadB = IsDead(b);
            if (deadA || deadB) return deadA && deadB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsDead(o); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        /// <summary>
        /// The body is empty, so nothing changes here, whereas Unity keeps the target's root
        /// GameObject alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, false, null, null); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, false, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var c in Engine.LiveComponents())
                if (type.IsInstanceOfType(c) && c.go.activeInHierarchy) return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var c in Engine.LiveComponents())
                if (type.IsInstanceOfType(c) && c.go.activeInHierarchy) found.Add(c);
            return found.ToArray();
        }

        // Fresh id for a copy made by Instantiate of a plain asset.
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        // Lifecycle bookkeeping of the stand-in: Awake done, OnEnable in force, Start done.
        internal bool awoken, enabledState, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go == null) base.name = value; else go.name = value; } }

        public bool CompareTag(string tag) { return go.CompareTag(tag); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
    }

    public class ScriptableObject : Object { }
}
