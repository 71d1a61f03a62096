// Stand-in for Unity's GameObject: a named, layered, activatable holder of components in the
// transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab, keepOnLoad;
        bool active = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type t = components.FirstOrDefault(c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(t, true);
            transform.owner = this;
            this.components.Add(transform);
            Host.Created(this);
            foreach (Type c in components)
                if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool InScene { get { return !destroyed && !transform.root.gameObject.isPrefab; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy && InScene;
            active = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (FieldInfo f in rc.GetType().GetFields().Where(f => f.FieldType == typeof(Type)))
                {
                    Type required = (Type)f.GetValue(rc);
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            if (c is Transform t)
            {
                // A RectTransform replaces the plain Transform, keeping its place in the hierarchy.
                t.CopyFrom(transform);
                components[0] = t;
                transform = t;
                return t;
            }
            components.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T r && !c.destroyed) return r; return default(T); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                if (includeInactive || child.gameObject.activeInHierarchy)
                    foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        /// <summary>
        /// Every ancestor is searched, active or not, whereas Unity's GetComponentInParent skips
        /// inactive objects unless told to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false here, without
        /// the error Unity reports for it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            object[] args = value == null ? new object[0] : new[] { value };
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) received |= Host.Invoke(mb, methodName, args);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored. Each object gets DontRequireReceiver, so a
            // broadcast nobody receives logs nothing here, unlike Unity with RequireReceiver.
            foreach (GameObject g in Tree(false)) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Host.SceneObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
                Transform t = root == null ? null : root.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Host.SceneObjects().FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// This adds only a BoxCollider and a MeshRenderer. Unity's cube also gets a MeshFilter
        /// holding the cube mesh.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<BoxCollider>();
            g.AddComponent<MeshRenderer>();
            return g;
        }
    }
}
