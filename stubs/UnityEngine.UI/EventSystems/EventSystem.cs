// Stand-in for UnityEngine.EventSystems (com.unity.ugui): UIBehaviour, EventSystem, BaseRaycaster.
using System.Runtime.CompilerServices;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;
        private static EventSystem s_hidden;

        // Lets EngineHost.PointerDown/Up pass a PointerEventData to the handlers it finds.
#pragma warning disable CA2255 // a library module initializer is intended here
        [ModuleInitializer]
        internal static void RegisterPointerEventFactory()
        {
            EngineHost.PointerEventFactory = () => new PointerEventData(current);
        }
#pragma warning restore CA2255

        /// <summary>The first live, enabled EventSystem in the scene, else a hidden one (an asset).</summary>
        public static EventSystem current
        {
            get
            {
                if (IsLive(s_current)) return s_current;
                s_current = null;
                foreach (GameObject go in EngineHost.SceneObjects)
                {
                    EventSystem es = go.GetComponent<EventSystem>();
                    if (IsLive(es)) return s_current = es;
                }
                // Unlike Unity, whose current is null when no EventSystem is enabled, this stub
                // never gives null: it makes the hidden one once and reuses it while it exists.
                if (s_hidden == null)
                {
                    GameObject go = new GameObject("EventSystem (hidden)");
                    s_hidden = go.AddComponent<EventSystem>();
                    EngineHost.MakeAsset(go);
                }
                return s_hidden;
            }
        }

        private static bool IsLive(EventSystem es) =>
            es != null && es.enabled && es.gameObject.activeInHierarchy;
    }
}
