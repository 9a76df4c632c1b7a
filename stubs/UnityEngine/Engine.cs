// The engine stand-in's player loop: the live objects, the life-cycle messages found by name, coroutines,
// deferred Destroy, Instantiate of whole hierarchies and the frame order (Start, FixedUpdate, Update,
// coroutines, tweens, LateUpdate, end of frame, destroys, scene loads). The host drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_BuildDepth;
        static bool s_BuildingAsset;
        static float s_FixedAccum;
        internal static bool s_InFixed;

        /// <summary>Where Debug.Log lines go; the host prints them, a test may collect them.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Exceptions thrown by the game's code during messages and coroutines.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Runs once a frame after the Update coroutines (tweens, waypoint movers, Lean Touch).</summary>
        public static event Action Tick;

        public static int FrameCount { get; private set; }

        /// <summary>Forgets every object, coroutine and pending destroy, for a new world.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear();
            Exceptions.Clear();
            s_BuildDepth = 0; s_BuildingAsset = false; s_FixedAccum = 0; FrameCount = 0;
            Time.Reset();
            Physics2D.Reset();
            Graphics.Reset();
            Input.EndFrame();
            Tick = null;
        }

        internal static void Register(GameObject go)
        {
            if (s_BuildingAsset) { go.m_IsAsset = true; return; }
            go.m_Scene = SceneManagement.SceneManager.s_ActiveHandle;
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed).ToList();

        /// <summary>The root objects that are alive, in creation order.</summary>
        public static List<GameObject> Roots() => s_Objects.Where(g => !g.m_Destroyed && g.transform.parent == null).ToList();

        /// <summary>Builds objects that wake together at the end, as a loaded scene does.</summary>
        public static void Build(Action build)
        {
            s_BuildDepth++;
            try { build(); }
            finally { s_BuildDepth--; }
            if (s_BuildDepth == 0)
                foreach (var root in Roots()) if (root.activeInHierarchy) Activate(root);
        }

        /// <summary>Builds a prefab: an asset outside every scene that only Instantiate brings to life.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = s_BuildingAsset;
            s_BuildingAsset = true;
            try { return build(); }
            finally { s_BuildingAsset = was; }
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.m_IsAsset) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (s_BuildDepth == 0 && go.activeInHierarchy) WakeComponent(c);
        }

        static void WakeComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnabledCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_IsAsset || s_BuildDepth > 0 || !go.activeInHierarchy) return;
            go.m_Awakened = true;
            foreach (var c in go.m_Components.ToList())
            {
                if (!go.activeInHierarchy) return;
                WakeComponent(c);
            }
            foreach (var child in go.transform.m_Children.ToList()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.m_IsAsset) return;
            foreach (var c in go.m_Components.ToList())
                if (c is MonoBehaviour mb) DisableBehaviour(mb);
            foreach (var child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        static void DisableBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            if (mb.m_OnEnabledCalled)
            {
                mb.m_OnEnabledCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_OnEnabledCalled) { mb.m_OnEnabledCalled = true; Send(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.m_OnEnabledCalled) { mb.m_OnEnabledCalled = false; Send(mb, "OnDisable"); }
        }

        // ----- messages -----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name);
            s_Methods[(type, name)] = m;
            return m;
        }

        /// <summary>The method that a stored call names: of those with its name, the one that takes its argument (or none).</summary>
        internal static MethodInfo FindMethod(Type type, string name, object argument)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (argument == null ? 0 : 1)
                        && (argument == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(argument)));
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls a message such as "Start" or "OnCollisionEnter2D" by name, private ones too.</summary>
        public static bool Send(Component c, string message, params object[] args)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return false;
            object[] call = m.GetParameters().Length == 0 ? null : args;
            try
            {
                var result = m.Invoke(c, call);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every live script.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in s_Behaviours.ToList())
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Send(mb, message, args);
        }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Output("exception: " + e);
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                int frame = FrameCount;
                c.m_Phase = 0;
                switch (y)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.m_Seconds;
                        c.m_Ready = () => FrameCount > frame && Time.time >= until - 1e-5f;
                        break;
                    case WaitForEndOfFrame _: c.m_Phase = 1; c.m_Ready = () => true; break;
                    case WaitForFixedUpdate _: c.m_Phase = 2; c.m_Ready = () => true; break;
                    case Coroutine other: c.m_Ready = () => other.m_Done; break;
                    case AsyncOperation op: c.m_Ready = () => op.isDone; break;
                    default: c.m_Ready = () => FrameCount > frame; break;
                }
                return;
            }
        }

        static void RunCoroutines(int phase)
        {
            foreach (var c in s_Coroutines.Where(x => x.m_Phase == phase && !x.m_Done).ToList())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (c.m_Ready()) Step(c);
            }
            s_Coroutines.RemoveAll(x => x.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines)
                if (c.m_Owner == (object)owner && which(c)) c.m_Done = true;
        }

        // ----- destroy -----

        internal static void Destroy(Object obj, float delay, bool immediate)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (immediate) { DoDestroy(obj); return; }
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DoDestroy(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform t) DoDestroy(t.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.gameObject.activeInHierarchy) DisableBehaviour(mb);
                    if (mb.m_Awoken) Send(mb, "OnDestroy");
                    s_Behaviours.Remove(mb);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in go.m_Components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.m_Awoken) Send(mb, "OnDestroy");
                    s_Behaviours.Remove(mb);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        /// <summary>The player quitting: OnApplicationQuit to every script, then every object disabled and destroyed.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            foreach (var root in Roots()) DoDestroy(root);
        }

        /// <summary>Destroys every root that is not kept across loads (a scene change).</summary>
        internal static void DestroyScene()
        {
            foreach (var root in Roots())
                if (!root.m_Persistent) DoDestroy(root);
            s_DestroyQueue.RemoveAll(p => p.Key.m_Destroyed);
        }

        // ----- instantiate -----

        internal static Object Instantiate(Object original, Transform parent, bool world, Vector3 pos, Quaternion rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var clone = CloneTree(sourceGo, map);
            clone.m_Name = sourceGo.m_Name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, pair.Value, map, oc.GetType().Assembly == typeof(Engine).Assembly);
            if (parent != null) clone.transform.SetParentSilently(parent);
            if (world) { clone.transform.position = pos; clone.transform.rotation = rot; }
            foreach (var pair in map)
                if (pair.Value is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (s_BuildDepth == 0 && clone.activeInHierarchy) Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_Name, src.transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag; go.layer = src.layer;
            var t = go.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if (src.transform is RectTransform sr) CopyFields(sr, t, map, true, typeof(RectTransform));
            map[src] = go; map[src.transform] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
            {
                var ct = CloneTree(child.gameObject, map).transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engineType) return !f.Name.StartsWith("m_") || f.DeclaringType == typeof(Behaviour);
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engineType, Type stopAt = null)
        {
            for (var type = src.GetType(); type != null && type != typeof(object) && type != typeof(Object); type = type.BaseType)
            {
                if (type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Transform)) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, engineType || type.Assembly == typeof(Engine).Assembly))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                if (type == stopAt) break;
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map));
                return list;
            }
            // A Dictionary field gets a new dictionary with the same keys and values, unlike
            // Unity, which does not serialize dictionaries and leaves the clone with whatever its
            // own field initializer or constructor gives.
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return Activator.CreateInstance(vt, v);
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(object).Assembly)
            {
                var copy = Activator.CreateInstance(vt, true);
                CopyFields(v, copy, map, vt.Assembly == typeof(Engine).Assembly);
                return copy;
            }
            // Any other reference, such as an instance of a class not marked [Serializable], ends
            // up shared by original and clone here, whereas Unity does not serialize such a field
            // and the clone keeps its own initial value.
            return v;
        }

        // ----- the frame -----

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = s_Behaviours.Where(b => !b.m_Started && b.m_Awoken && b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.m_Started || b.m_Destroyed || !b.m_Enabled || !b.gameObject.activeInHierarchy) continue;
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in s_Behaviours.ToList())
                if (b.m_Started && b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            SceneManagement.SceneManager.RunPendingLoad();
            FrameCount++;
            Time.Advance();
            RunStarts();
            s_FixedAccum += Time.deltaTime;
            while (s_FixedAccum >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                s_InFixed = true;
                Broadcast("FixedUpdate");
                Physics2D.Step();
                s_InFixed = false;
                RunCoroutines(2);
            }
            Broadcast("Update");
            RunCoroutines(0);
            Tick?.Invoke();
            Broadcast("LateUpdate");
            // End-of-frame coroutines resume here, before the cameras below render, whereas Unity
            // resumes WaitForEndOfFrame only after all cameras and GUI have rendered.
            RunCoroutines(1);
            // The renderer: each enabled camera passes its frame through its image effects.
            foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
                if (cam.enabled) cam.Render();
            // Due destroys are carried out only after rendering, whereas Unity performs a deferred
            // Destroy after the current update loop but before rendering.
            var due = s_DestroyQueue.Where(p => p.Value <= Time.time + 1e-5f).ToList();
            foreach (var p in due) { s_DestroyQueue.Remove(p); DoDestroy(p.Key); }
        }
    }

    internal static class TransformExtensions
    {
        /// <summary>Instantiate(original, parent): the clone keeps its local values under the new parent.</summary>
        internal static void SetParentSilently(this Transform t, Transform parent)
        {
            t.m_Parent = parent;
            parent.m_Children.Add(t);
            t.gameObject.m_Scene = parent.gameObject.m_Scene;
        }
    }
}
