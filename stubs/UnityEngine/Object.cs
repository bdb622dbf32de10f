// Stands in for UnityEngine.Object: identity, name, "fake null" (destroyed objects compare equal to null),
// Instantiate (hierarchy clone with reference re-pointing), deferred Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_InstanceID = ++s_nextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y)
        {
            if (ReferenceEquals(x, y)) return true;
            bool xn = IsNull(x), yn = IsNull(y);
            return xn && yn;
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        #region Destroy / DontDestroyOnLoad / Find
        /// <summary>Destroyed at the end of the frame (after t seconds of scaled time when t &gt; 0).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineHost.QueueDestroy(obj, t);
        }

        /// <summary>Keeps the root of the object's hierarchy across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // The flag goes on the hierarchy's root even when target is a child. Unity accepts
            // only root objects or their components, and for a child it logs a warning and keeps
            // nothing.
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        /// <summary>Components (or GameObjects) of live scene objects active in hierarchy; no assets.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go.m_Components)
                    if (c is T tc && !c.m_Destroyed) result.Add(tc);
            }
            return result.ToArray();
        }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, true, position, rotation);

        internal Object CloneRaw()
        {
            // MemberwiseClone copies every field, serialized or not, and RemapFields then handles
            // private and NonSerialized fields alike. Unity's Instantiate copies only serialized
            // fields and leaves every other field as a freshly created instance has it.
            var o = (Object)MemberwiseClone();
            o.m_InstanceID = ++s_nextId;
            o.m_Destroyed = false;
            return o;
        }

        static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot is null)
            {
                // Materials, ScriptableObjects, ...: shallow copy with a new identity.
                Object copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            GameObject root = CloneTree(srcRoot, null, map, created);
            root.name = srcRoot.name + "(Clone)";
            foreach (GameObject go in created)
                foreach (Component c in go.m_Components)
                    if (!(c is Transform)) RemapFields(c, c.GetType(), map);

            Transform t = root.transform, st = srcRoot.transform;
            if (parent is null)
            {
                t.m_LocalPosition = st.position;
                t.m_LocalRotation = st.rotation;
            }
            else
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            EngineHost.RegisterAndWake(created);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> created)
        {
            var go = new GameObject(src.name, false)
            {
                m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag
            };
            created.Add(go);
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                var cc = (Component)c.CloneRaw();
                cc.ResetForClone(go);
                go.m_Components.Add(cc);
                map[c] = cc;
            }
            Transform t = go.m_Transform = (Transform)go.m_Components[0];
            t.m_Parent = parent;
            t.m_Children = new List<Transform>();
            foreach (Transform child in src.transform.m_Children)
                t.m_Children.Add(CloneTree(child.gameObject, t, map, created).transform);
            return go;
        }

        static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object) };

        /// <summary>Re-points references into the cloned hierarchy; deep-copies arrays, List&lt;T&gt; and
        /// [Serializable] plain classes (as Unity's serializer does); keeps every other reference.</summary>
        static void RemapFields(object target, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object v = f.GetValue(target);
                    object nv = Remap(v, map);
                    if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
                }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            switch (v)
            {
                case Object _:
                    return v;
                case Delegate d:
                {
                    Delegate result = null;
                    bool changed = false;
                    foreach (Delegate e in d.GetInvocationList())
                    {
                        Delegate ne = e;
                        if (e.Target != null && map.TryGetValue(e.Target, out object nt))
                        {
                            ne = Delegate.CreateDelegate(e.GetType(), nt, e.Method);
                            changed = true;
                        }
                        result = Delegate.Combine(result, ne);
                    }
                    return changed ? result : d;
                }
                case Array a when a.Rank == 1:
                {
                    var na = (Array)a.Clone();
                    map[v] = na;
                    Type et = a.GetType().GetElementType();
                    if (!et.IsValueType && et != typeof(string))
                        for (int i = 0; i < na.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                }
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(type, src.Count);
                map[v] = nl;
                foreach (object e in src) nl.Add(Remap(e, map));
                return nl;
            }
            if (IsSerializablePlain(type))
            {
                object copy = s_MemberwiseClone.Invoke(v, null);
                map[v] = copy;
                RemapFields(copy, type, map);
                return copy;
            }
            return v;
        }

        static readonly MethodInfo s_MemberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static bool IsSerializablePlain(Type type)
        {
            if (type.Assembly == typeof(object).Assembly || (type.Namespace ?? "").StartsWith("System")) return false;
            for (Type t = type; t != null; t = t.BaseType)
                if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }
        #endregion
    }
}
