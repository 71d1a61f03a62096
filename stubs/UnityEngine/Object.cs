// Stand-in for Unity's UnityEngine.Object: names, instance ids, destroyed-equals-null, Destroy,
// Instantiate and the scene searches. The work is done by Host (the player loop).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj, float t = 0f) { Host.DestroyLater(obj, t); }
        public static void DontDestroyOnLoad(Object obj) { Host.KeepOnLoad(obj); }

        public static Object Instantiate(Object original) { return Host.Clone(original, null, null, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Host.Clone(original, null, null, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Host.Clone(original, null, null, parent, instantiateInWorldSpace); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, position, rotation, null, true); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Host.Clone(original, position, rotation, parent, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Find(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>
        /// Only GameObjects and components are searched, so FindObjectsOfType&lt;Object&gt;() gives
        /// just components and an asset type such as AnimationClip gives nothing, while Unity's
        /// search covers every loaded object of the type.
        /// </summary>
        static IEnumerable<Object> Find(Type type)
        {
            if (type == typeof(GameObject)) return Host.SceneObjects().Cast<Object>();
            return Host.SceneComponents<Component>().Where(c => type.IsInstanceOfType(c)).Cast<Object>();
        }
    }
}
