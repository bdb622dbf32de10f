// Stands in for UnityEngine.SceneManagement (Scene, SceneManager), UnityEngine.Events (UnityAction, UnityEvent),
// UnityEngine.Serialization (FormerlySerializedAs) and the namespaces src only imports.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; }
        public string name { get; }
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public bool IsValid() => buildIndex >= 0;
        public override string ToString() => $"{name} ({buildIndex})";
    }

    /// <summary>Scenes are the builders registered with EngineHost.RegisterScene; loads take effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => EngineHost.s_ActiveScene;

        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(EngineHost.SceneIndex(sceneName), null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.RequestLoad(sceneBuildIndex, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(EngineHost.SceneIndex(sceneName));

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners run in the order added. [Serializable] so Instantiate copies it and re-points
    /// listeners whose target lies inside the cloned hierarchy.</summary>
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

// Namespaces src imports without using any type from them.
namespace UnityEngine.Analytics { internal static class Placeholder { } }
namespace UnityEngine.Assertions { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.Experimental.Rendering { internal static class Placeholder { } }
