// Stands in for UnityEngine.Component, Behaviour, MonoBehaviour (coroutines, Invoke) and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started, m_EnabledState;   // lifecycle state kept by EngineHost

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set { if (m_GameObject is null) base.name = value; else m_GameObject.name = value; }
        }
        public bool CompareTag(string t) => m_GameObject.tag == t;

        internal void ResetForClone(GameObject go)
        {
            m_GameObject = go;
            m_Awoken = m_Started = m_EnabledState = false;
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        /// <summary>Setting it sends OnEnable/OnDisable when the object is active in hierarchy.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Runs the first step now; then each frame as its yields allow (see EngineHost.Step).</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(routine);
        public void StopCoroutine(IEnumerator routine) => CoroutineRunner.StopWhere(c => ReferenceEquals(c.m_Owner, this) && c.m_Root == routine);
        /// <summary>Stops only coroutines started by name (as Unity does): none are here.</summary>
        public void StopCoroutine(string methodName) { }
        public void StopAllCoroutines() => CoroutineRunner.StopWhere(c => ReferenceEquals(c.m_Owner, this));

        /// <summary>Calls the (possibly private) parameterless method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null || m.GetParameters().Length != 0)
            {
                Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            EngineHost.AddInvoke(this, m, time);
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
                    if (m.Name == name) return m;
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only runs the constructor; Unity also calls the new object's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
