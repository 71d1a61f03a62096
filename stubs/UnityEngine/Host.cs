// The host's part that Unity plays: the scene's objects, the player loop (messages, coroutines,
// deferred destroys), scene loading, prefabs and cloning. Not a Unity type; the start (example/)
// and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int suppress;
        static string pendingScene;
        static string dataRoot;

        /// <summary>Exceptions thrown by scripts; Unity logs them and carries on, and so does the host.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string ActiveScene { get; private set; }

        /// <summary>The folder holding dataPath, persistentDataPath and temporaryCachePath (setting SME_DATA_ROOT).</summary>
        public static string DataRoot
        {
            get { return dataRoot ?? (dataRoot = Environment.GetEnvironmentVariable("SME_DATA_ROOT") ?? Path.Combine(Path.GetTempPath(), "sme-data")); }
            set { dataRoot = value; }
        }

        static partial void OnAfterFrame();
        static partial void OnPhysicsStep();
        static partial void OnReset();

        // ---- scenes and prefabs ----

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }

        /// <summary>Builds the scene now: every object and its inspector values first, then Awake and OnEnable.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in roots.ToList()) if (!g.keepOnLoad) DestroyNow(g);
            ActiveScene = name;
            Build(build);
        }

        /// <summary>Runs code that creates objects as a scene file holds them: no messages until it is done.</summary>
        public static void Build(Action build)
        {
            suppress++;
            try { build(); }
            finally { suppress--; }
            if (suppress == 0) foreach (GameObject g in roots.ToList()) if (g.InScene && g.activeInHierarchy) Activate(g);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Takes the object out of the scene: a prefab gets no messages and is not found.</summary>
        public static T MarkPrefab<T>(T obj) where T : Object
        {
            GameObject g = obj as GameObject ?? ((Component)(Object)obj).gameObject;
            g.isPrefab = true;
            roots.Remove(g);
            return obj;
        }

        public static void Reset()
        {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear(); toDestroy.Clear(); coroutines.Clear(); Exceptions.Clear();
            pendingScene = null; ActiveScene = null; suppress = 0;
            Time.scaledTime = Time.unscaledTime = 0f; Time.frames = 0; Time.timeScale = 1f;
            ResetInputAndServices();
            OnReset();
        }

        public static void SendApplicationFocus(bool focus)
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>().ToList()) Invoke(mb, "OnApplicationFocus", focus);
        }

        // ---- the player loop ----

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        public static void RunFrame()
        {
            if (pendingScene != null) LoadScene(pendingScene);
            RunStarts();
            // Each frame is exactly one fixed step. FixedUpdate runs once per frame while
            // timeScale is above zero, whereas Unity runs it as many times as the elapsed time
            // needs, possibly none.
            Time.unscaledTime += Time.fixedDeltaTime;
            if (Time.timeScale > 0f)
            {
                Time.scaledTime += Time.deltaTime;
                Send("FixedUpdate");
                OnPhysicsStep();
            }
            RunStarts();
            Send("Update");
            // A coroutine that yields a value of any type not checked here is never resumed,
            // whereas Unity treats any unrecognised value like null and resumes it on the next
            // frame.
            Resume(c => c.waitingOn == null || IsNumber(c.waitingOn) ? c.resumeFrame <= Time.frames
                : c.waitingOn is WaitForSeconds ? Time.scaledTime >= c.resumeTime
                : c.waitingOn is Coroutine w ? w.done
                : c.waitingOn is IYieldWait y ? !y.keepWaiting : false);
            Send("LateUpdate");
            Resume(c => c.waitingOn is WaitForEndOfFrame);
            DestroyDue();
            Time.frames++;
            OnAfterFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static bool IsNumber(object o) { return o is int || o is float || o is double || o is long; }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>().ToList())
                if (!mb.started && mb.awoken && mb.onEnableSent && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Invoke(mb, "Start");
                }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>().ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Invoke(mb, message);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methods[key] = m;
        }

        /// <summary>Calls a message on a component by name, as Unity does; false when it has no such method.</summary>
        internal static bool Invoke(Component c, string message, params object[] args)
        {
            if (c == null) return false;
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null && args.Length == 1) m = FindMethod(c.GetType(), message, 0);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? new object[0] : args);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            return true;
        }

        static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0 && !c.done)
                {
                    IEnumerator top = c.stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception ex) { Report(ex); c.done = true; break; }
                    if (!more) { c.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitingOn = y;
                    c.resumeFrame = Time.frames + 1;
                    if (y is WaitForSeconds w) c.resumeTime = Time.scaledTime + w.seconds;
                    return;
                }
                c.done = true;
            }
            finally
            {
                if (c.done) coroutines.Remove(c);
            }
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && !c.owner.destroyed && due(c)) Advance(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        // ---- objects in the scene ----

        internal static void Created(GameObject g) { roots.Add(g); }
        internal static void RootAdded(GameObject g) { if (!g.isPrefab && !g.destroyed && !roots.Contains(g)) roots.Add(g); }
        internal static void RootRemoved(GameObject g) { roots.Remove(g); }

        static IEnumerable<GameObject> Walk(GameObject g, bool includeInactive = false)
        {
            if (g.destroyed || (!g.activeSelf && !includeInactive)) yield break;
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
                foreach (GameObject d in Walk(child.gameObject, includeInactive)) yield return d;
        }

        /// <summary>Every object of the scene, inactive ones too, in hierarchy order (for the host's commands).</summary>
        public static List<GameObject> AllObjects() { return roots.ToList().Where(g => g.InScene).SelectMany(g => Walk(g, true)).ToList(); }

        /// <summary>Active objects of the loaded scene (and those kept across loads), in hierarchy order.</summary>
        internal static IEnumerable<GameObject> SceneObjects() { return roots.ToList().Where(g => g.InScene).SelectMany(g => Walk(g)); }

        internal static IEnumerable<T> SceneComponents<T>()
        {
            foreach (GameObject g in SceneObjects())
                foreach (Component c in g.components.ToList())
                    if (c is T t && !c.destroyed) yield return t;
        }

        static bool Live(GameObject g) { return suppress == 0 && g.InScene && g.activeInHierarchy; }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour) FillDefaults(c, 0);
            if (c is Behaviour b && Live(c.gameObject)) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Invoke(b, "Awake");
            }
            if (b.enabled && !b.onEnableSent && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableSent = true;
                Invoke(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.onEnableSent) return;
            b.onEnableSent = false;
            Invoke(b, "OnDisable");
        }

        static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy || g.destroyed) return;
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToList()) Wake(b);
            foreach (Transform child in g.transform.children.ToList()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject g)
        {
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
            {
                Sleep(b);
                if (b is MonoBehaviour mb) StopCoroutines(mb, c => true);
            }
            foreach (Transform child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ActiveChanged(GameObject g, bool wasLive)
        {
            if (suppress > 0) return;
            bool now = g.InScene && g.activeInHierarchy;
            if (now && !wasLive) Activate(g);
            else if (!now && wasLive) Deactivate(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!Live(b.gameObject) || !b.awoken) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void KeepOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            // For a child object this marks its root, so the whole hierarchy survives scene loads.
            // Unity only warns that DontDestroyOnLoad works for root objects and does not keep the
            // child.
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- destroying ----

        internal static void DestroyLater(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.scaledTime + delay));
        }

        static void DestroyDue()
        {
            foreach (var d in toDestroy.ToList())
                if (d.Value <= Time.scaledTime)
                {
                    toDestroy.Remove(d);
                    DestroyNow(d.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (g.InScene && g.activeInHierarchy) Deactivate(g);
                DestroyTree(g);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is Behaviour b) Sleep(b);
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); if (mb.awoken) Invoke(mb, "OnDestroy"); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in g.components.ToList())
            {
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); if (mb.awoken && g.InScene) Invoke(mb, "OnDestroy"); }
                c.destroyed = true;
            }
            g.destroyed = true;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suppress++;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            }
            finally { suppress--; }
            if (Live(copy)) Activate(copy);
            return map[original];
        }

        /// <summary>
        /// Every field is copied as it is, private and non-serialized ones included, without
        /// running a constructor, so lists and arrays stay shared with the original. Unity clones
        /// such an asset through its serializer, which gives the copy fresh collections of the
        /// serialized fields only.
        /// </summary>
        static Object CloneAsset(Object original)
        {
            Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            foreach (FieldInfo f in Fields(original.GetType())) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.owner = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Host).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine"); }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>The fields Unity's serializer keeps: public or [SerializeField], not [NonSerialized]; all fields of the engine's own types.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type, bool engine)
        {
            return Fields(type).Where(f => !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && !(f.DeclaringType == typeof(Transform) && (f.Name == "parentTransform" || f.Name == "children"))
                && !(f.DeclaringType == typeof(Behaviour) && f.FieldType == typeof(bool) && f.Name != "isEnabled"));
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(from.GetType());
            foreach (FieldInfo f in SerializedFields(from.GetType(), engine))
            {
                object value = CopyValue(f.GetValue(from), map, engine, out bool ok);
                if (ok) f.SetValue(to, value);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsValueType) return CopyObject(v, t, map, engine);
            if (v is Delegate) { ok = false; return null; }
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, engine, out _), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) r.Add(CopyValue(item, map, engine, out _));
                return r;
            }
            if (t.IsSerializable) return CopyObject(v, t, map, engine);
            ok = engine;
            return v;
        }

        static object CopyObject(object v, Type t, Dictionary<Object, Object> map, bool engine)
        {
            object r = RuntimeHelpers.GetUninitializedObject(t);
            bool inner = engine || IsEngineType(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (!t.IsValueType && !inner && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                object value = CopyValue(f.GetValue(v), map, inner, out bool ok);
                if (ok) f.SetValue(r, value);
            }
            return r;
        }

        /// <summary>Null serialized fields get what Unity's serializer gives them: "", empty lists and arrays, new [Serializable] objects.</summary>
        static void FillDefaults(object target, int depth)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || f.IsInitOnly || f.IsStatic || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    object o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
                    FillDefaults(o, depth + 1);
                    f.SetValue(target, o);
                }
            }
        }
    }
}
