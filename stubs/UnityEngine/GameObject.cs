// Stand-in for Unity's engine (UnityEngine): GameObject with tag, layer, active state and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfFlag = true;
        Transform trans;

        /// <summary>
        /// Any string is accepted and stored here, whereas Unity throws a UnityException when a tag
        /// that is not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            trans = (Transform)Engine.CreateComponent(this, typeof(Transform));
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        // Used by Instantiate: no components and no registration messages yet.
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            Engine.Register(this);
        }

        public Transform transform { get { return trans; } internal set { trans = value; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag) return false;
                var p = trans.parentT;
                return p == null || p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.RefreshTree(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, false, false)); }

        // Depth first, this object first; inactive objects only when asked.
        List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly)
        {
            var found = new List<Component>();
            CollectInto(type, children, includeInactive, firstOnly, found);
            return found;
        }

        void CollectInto(Type type, bool children, bool includeInactive, bool firstOnly, List<Component> found)
        {
            if (children && !includeInactive && !activeInHierarchy) return;
            foreach (var c in comps)
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                found.Add(c);
                if (firstOnly) return;
            }
            if (!children) return;
            foreach (var child in trans.children.ToArray())
            {
                child.go.CollectInto(type, true, includeInactive, firstOnly, found);
                if (firstOnly && found.Count > 0) return;
            }
        }

        static T[] Cast<T>(List<Component> list)
        {
            var result = new T[list.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
            return result;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Engine.LiveObjects())
                if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }
    }
}
