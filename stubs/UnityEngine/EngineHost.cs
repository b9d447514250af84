// Stand-in for Unity's engine (UnityEngine): the player loop. EngineHost is the host's side (the
// start and the Photon stand-in call it); Engine keeps the objects and calls the scripts' messages
// (Awake, OnEnable, Start, Update, coroutines, Invoke, LateUpdate, OnGUI, OnDisable, OnDestroy)
// the way Unity does, with no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool Realtime;
        public static bool QuitRequested;
        public static event Action FrameStart;
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataPath;
        public static readonly List<string> Played = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        // Labels and buttons drawn by the last OnGUI pass (buttons as "[label]").
        public static readonly List<string> GuiLabels = new List<string>();

        public static void BeginScene() { Engine.deferring = true; }

        public static void EndScene()
        {
            Engine.deferring = false;
            foreach (var c in Engine.components.ToArray())
                if (!c.destroyed && c.go.activeInHierarchy) Engine.Activate(c);
            // What the scene's Awakes destroyed is gone before the first frame.
            Engine.RunDestroys();
        }

        public static void RunInitializeMethods(bool beforeSceneLoad)
        {
            Type[] types;
            try { types = typeof(EngineHost).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
            foreach (var type in types)
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || (a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) != beforeSceneLoad) continue;
                    try { m.Invoke(null, null); }
                    catch (Exception e) { Engine.LogException(e); }
                }
        }

        /// <summary>
        /// Unlike Unity, a frame here runs no FixedUpdate or physics step. OnGUI is called once per
        /// frame instead of once for each GUI event, such as layout and repaint.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            try { FrameStart?.Invoke(); }
            catch (Exception e) { Engine.LogException(e); }
            var snap = Engine.components.ToArray();
            foreach (var c in snap)
                if (c is MonoBehaviour mb && !mb.started && mb.enabledState && !mb.destroyed)
                {
                    mb.started = true;
                    Engine.Call(mb, Engine.Msgs(mb).start);
                }
            Engine.RunPhase(snap, m => m.update);
            Engine.RunCoroutines();
            Engine.RunInvokes();
            Engine.RunPhase(snap, m => m.lateUpdate);
            GUI.BeginPass();
            Engine.RunPhase(Engine.components.ToArray(), m => m.onGUI);
            GUI.EndPass();
            Engine.RunDestroys();
            PlayerPrefs.Flush();
            Input.EndFrame();
            Engine.Compact();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60.0);
            var clock = Stopwatch.StartNew();
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
                if (!Realtime) continue;
                double wait = (i + 1) / 60.0 - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (var c in Engine.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && c.go.activeInHierarchy) Engine.Call(c, message, args);
        }

        public static void SendTo(GameObject go, string message, params object[] args)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Engine.Call(c, message, args);
        }

        public static IEnumerable<GameObject> AllObjects { get { return new List<GameObject>(Engine.LiveObjects()); } }

        public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }

        public static void TouchDown(float x, float y) { Input.HostDown(x, y); }
        public static void TouchMove(float x, float y) { Input.HostMove(x, y); }
        public static void TouchUp() { Input.HostUp(); }
        public static void PressKey(string key) { Input.HostKey(key); }

        // Clicks the button with that label in the next OnGUI pass; answers whether the last pass drew it.
        public static bool ClickGui(string label)
        {
            GUI.pendingClick = label;
            return GuiLabels.Contains("[" + label + "]");
        }

        public static void Seed(int seed) { Random.rng = new System.Random(seed); }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool deferring;
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static int dead;

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at, rate;
            internal int frame;
        }

        // The script messages of one type, looked up once.
        internal sealed class Messages
        {
            internal MethodInfo awake, onEnable, onDisable, start, update, lateUpdate, onGUI, onDestroy;
        }

        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static Messages Msgs(Component c)
        {
            var type = c.GetType();
            if (!messageCache.TryGetValue(type, out var m))
            {
                m = new Messages();
                if (c is MonoBehaviour)
                {
                    m.awake = Parameterless(type, "Awake");
                    m.onEnable = Parameterless(type, "OnEnable");
                    m.onDisable = Parameterless(type, "OnDisable");
                    m.start = Parameterless(type, "Start");
                    m.update = Parameterless(type, "Update");
                    m.lateUpdate = Parameterless(type, "LateUpdate");
                    m.onGUI = Parameterless(type, "OnGUI");
                    m.onDestroy = Parameterless(type, "OnDestroy");
                }
                messageCache[type] = m;
            }
            return m;
        }

        static MethodInfo Parameterless(Type type, string name)
        {
            foreach (var m in Methods(type, name))
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // Methods of that name on the most derived class that declares one (any visibility).
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    m => m.Name == name && !m.IsGenericMethodDefinition);
                if (ms.Length > 0) { found = ms; break; }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        internal static void Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Update and LateUpdate. Unity lets only some messages, such as Start,
                // be coroutines and reports an error for the others.
                if (m.Invoke(c, args) is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { LogException(e); }
        }

        // A message by name with arguments that fit the parameters; a parameterless method also takes it.
        internal static void Call(Component c, string name, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo pick = null, bare = null;
            foreach (var m in Methods(c.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) bare = m;
                if (ps.Length != args.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                {
                    var pt = ps[i].ParameterType;
                    fits = args[i] == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(args[i]);
                }
                if (fits) { pick = m; break; }
            }
            if (pick != null) Call(c, pick, args);
            else if (bare != null) Call(c, bare, null);
        }

        // List lookups by reference: Object.Equals treats any two destroyed objects as equal.
        internal static int IndexRef<T>(List<T> list, T item) where T : class
        {
            return list.FindIndex(x => ReferenceEquals(x, item));
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexRef(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Unity's Debug.LogException prints the whole stack trace. This prints only the
            // innermost exception's type, its message and the top line of its stack.
            string where = e.StackTrace == null ? "" : "\n  " + e.StackTrace.Split('\n')[0].Trim();
            Console.WriteLine(e.GetType().Name + ": " + e.Message + where);
        }

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++)
                if (!objects[i].destroyed) yield return objects[i];
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            for (int i = 0; i < components.Count; i++)
                if (!components[i].destroyed) yield return components[i];
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.comps.Add(c);
            components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent asks for a type that is not a concrete Component: " + type);
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return go.transform as RectTransform ?? ReplaceTransform(go);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0);
            var c = CreateComponent(go, type);
            if (!(c is Transform) && (type.Namespace == null || !type.Namespace.StartsWith("UnityEngine")))
                Serialization.FillNulls(c, type, 0);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }

        // Adding a UI component turns the object's Transform into a RectTransform, as in Unity.
        static RectTransform ReplaceTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform { go = go };
            rt.CopyPlacementFrom(old);
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[IndexRef(old.parentT.children, old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parentT = rt;
            go.comps[IndexRef(go.comps, old)] = rt;
            components[IndexRef(components, old)] = rt;
            go.transform = rt;
            return rt;
        }

        // Awake (once, if the object is active) and then OnEnable (if enabled), unless a scene is being built.
        internal static void Activate(Component c)
        {
            if (deferring || !(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, Msgs(mb).awake);
            }
            if (!mb.destroyed && mb.isEnabled && !mb.enabledState && mb.go.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, Msgs(mb).onEnable);
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, Msgs(mb).onDisable);
            }
        }

        // After an object's active state or parent changed: the messages of its whole subtree.
        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c.destroyed) continue;
                if (go.activeInHierarchy) Activate(c);
                else if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    StopCoroutines(mb);
                    CancelInvokes(mb, null);
                }
            }
            foreach (var child in go.transform.children.ToArray()) RefreshTree(child.go);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines)
                if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, mb) && (method == null || i.method == method));
        }

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsDead(obj)) return;
            if (t > 0f) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (IndexRef(pendingDestroys, obj) < 0) pendingDestroys.Add(obj);
        }

        internal static void RunDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
                if (timedDestroys[i].Value <= Time.time)
                {
                    Destroy(timedDestroys[i].Key, 0f);
                    timedDestroys.RemoveAt(i);
                }
            while (pendingDestroys.Count > 0)
            {
                var obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsDead(obj)) return;
            if (obj is GameObject g)
            {
                DestroyTree(g);
                if (g.transform.parentT != null) RemoveRef(g.transform.parentT.children, g.transform);
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                EndComponent(c);
                RemoveRef(c.go.comps, c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) EndComponent(c);
            foreach (var child in g.transform.children.ToArray()) DestroyTree(child.go);
            g.destroyed = true;
            dead++;
        }

        static void EndComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                StopCoroutines(mb);
                CancelInvokes(mb, null);
                if (mb.awoken) Call(mb, Msgs(mb).onDestroy);
            }
            c.destroyed = true;
            dead++;
        }

        internal static void Compact()
        {
            if (dead < 500) return;
            dead = 0;
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void RunPhase(Component[] snap, Func<Messages, MethodInfo> which)
        {
            foreach (var c in snap)
            {
                if (!(c is MonoBehaviour mb) || !mb.started || !mb.enabledState || mb.destroyed) continue;
                var m = which(Msgs(mb));
                if (m != null) Call(mb, m);
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                return;
            }
        }

        internal static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                switch (co.waitFor)
                {
                    case Coroutine other: ready = other.done; break;
                    case WWW www: ready = www.isDone; break;
                    // Any yielded value other than a Coroutine, a WWW or a nested enumerator,
                    // including null, resumes on the next frame's coroutine pass. So the separate
                    // resume points Unity gives WaitForEndOfFrame and WaitForFixedUpdate are not
                    // kept here.
                    default: ready = co.yieldFrame < Time.frameCount; break;
                }
                if (ready) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time || inv.frame >= Time.frameCount || !invokes.Contains(inv)) continue;
                if (inv.rate > 0f) inv.at += inv.rate;
                else invokes.Remove(inv);
                Call(inv.owner, inv.method, null);
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) Serialization.CopyFields(from, (Component)pair.Value, map);
            var t = copy.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent == null || worldStays)
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
            }
            if (copy.activeInHierarchy) RefreshTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name, true) { tag = g.tag, layer = g.layer, activeSelfFlag = g.activeSelfFlag };
            map[g] = copy;
            foreach (var c in g.comps)
            {
                if (c.destroyed) continue;
                var cc = CreateComponent(copy, c.GetType());
                if (c is Transform ct)
                {
                    copy.transform = (Transform)cc;
                    copy.transform.CopyPlacementFrom(ct);
                }
                map[c] = cc;
            }
            foreach (var child in g.transform.children)
            {
                var cg = CloneTree(child.go, map);
                cg.transform.parentT = copy.transform;
                copy.transform.children.Add(cg.transform);
            }
            return copy;
        }
    }
}
