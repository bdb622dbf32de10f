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

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners run in the order added. [Serializable] so Instantiate copies it and re-points
    /// listeners whose target lies inside the cloned hierarchy.</summary>
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

// Namespaces src imports without using any type from them.
namespace UnityEngine.Analytics { internal static class Placeholder { } }
namespace UnityEngine.Assertions { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.Experimental.Rendering { internal static class Placeholder { } }
