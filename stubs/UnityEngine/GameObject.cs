// Stands in for UnityEngine.GameObject: a named object holding components (the first is its Transform),
// with SetActive/activeSelf/activeInHierarchy and the GetComponent* family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        internal bool m_Dying;              // OnDisable/OnDestroy of its destruction are running

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            if (!live) return;
            m_Transform = new Transform { m_GameObject = this };
            m_Components.Add(m_Transform);
            EngineHost.RegisterObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which only accepts 0 to 31 and logs
        /// an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, where setting a tag that is not
        /// defined in the Tag Manager throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy =>
            m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) EngineHost.RefreshTree(this);
        }

        /// <summary>A cube-like object: MeshRenderer + BoxCollider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Every primitive type gets only a MeshRenderer and a BoxCollider here. Unity also
            // adds a MeshFilter with the shape's mesh and picks a collider that matches the shape:
            // a SphereCollider for a sphere, a CapsuleCollider for a capsule or cylinder, and a
            // MeshCollider for a plane or quad.
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        #region components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return ReplaceTransform();
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineHost.OnComponentAdded(c);
            return c;
        }

        // UI objects carry a RectTransform in place of the Transform (same pose, parent, children).
        RectTransform ReplaceTransform()
        {
            if (m_Transform is RectTransform r) return r;
            Transform old = m_Transform;
            var rt = new RectTransform
            {
                m_GameObject = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent, m_Children = old.m_Children
            };
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Tree(includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            foreach (GameObject go in Tree(includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform p = m_Transform; p is not null; p = p.m_Parent)
                if (includeInactive || p.m_GameObject.activeInHierarchy)
                    foreach (Component c in p.m_GameObject.m_Components)
                        if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (Transform p = m_Transform; p is not null; p = p.m_Parent)
                if (includeInactive || p.m_GameObject.activeInHierarchy)
                    foreach (Component c in p.m_GameObject.m_Components)
                        if (c is T t) l.Add(t);
            return l.ToArray();
        }

        /// <summary>This object and its descendants, depth first (only active ones unless includeInactive).</summary>
        internal List<GameObject> Tree(bool includeInactive = true)
        {
            var l = new List<GameObject>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, l);
            return l;
        }

        static void Collect(GameObject go, bool includeInactive, List<GameObject> l)
        {
            l.Add(go);
            foreach (Transform c in go.m_Transform.m_Children)
                if (includeInactive || c.m_GameObject.m_ActiveSelf) Collect(c.m_GameObject, includeInactive, l);
        }
        #endregion
    }
}
