// Not a Unity type: the stand-in engine's own host API (for the player and the tests) and the lifecycle
// machinery Unity's player loop provides: object registry, messages (Awake, OnEnable, Start, Update, ...),
// frame stepping, deferred Destroy, Invoke, scene loading, input feeding, pointer events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Where Debug.Log goes.</summary>
        public static Action<string> LogSink = Console.WriteLine;
        /// <summary>Makes the argument of OnPointerDown/Up (set by the UI stand-in).</summary>
        public static Func<object> PointerEventFactory;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();     // creation order, assets too
        static readonly List<Component> s_Scripted = new List<Component>();     // components with messages
        static readonly List<Component> s_Pending = new List<Component>();      // held while building
        static int s_Building;
        static bool s_NeedsCompact;

        /// <summary>Live scene objects (DontDestroyOnLoad ones too, no assets), in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToArray();

        #region scenes
        static readonly Dictionary<int, (string name, Action build)> s_Scenes = new Dictionary<int, (string, Action)>();
        internal static Scene s_ActiveScene = new Scene(-1, "");
        static int s_PendingScene = -1;
        static AsyncOperation s_PendingOp;

        public static void RegisterScene(int buildIndex, string name, Action build) => s_Scenes[buildIndex] = (name, build);

        /// <summary>= SceneManager.LoadScene: takes effect at the end of the next Step.</summary>
        public static void LoadScene(int buildIndex) => SceneManager.LoadScene(buildIndex);

        internal static int SceneIndex(string name)
        {
            foreach (KeyValuePair<int, (string name, Action build)> kv in s_Scenes)
                if (kv.Value.name == name) return kv.Key;
            return -1;
        }

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (!s_Scenes.ContainsKey(index))
            {
                Debug.LogError($"Scene with build index {index} couldn't be loaded: it is not registered");
                return;
            }
            s_PendingScene = index;
            s_PendingOp = op;
        }

        static bool ProcessSceneLoad()
        {
            if (s_PendingScene < 0 || (s_PendingOp != null && !s_PendingOp.allowSceneActivation)) return false;
            int index = s_PendingScene;
            AsyncOperation op = s_PendingOp;
            s_PendingScene = -1;
            s_PendingOp = null;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.m_IsAsset && !go.m_DontDestroy && go.m_Transform.m_Parent is null)
                    DestroyGameObject(go);
            Scene old = s_ActiveScene;
            s_ActiveScene = new Scene(index, s_Scenes[index].name);
            if (old.buildIndex >= 0)
            {
                try { SceneManager.RaiseUnloaded(old); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Build(s_Scenes[index].build);
            op?.Complete();
            return true;
        }
        #endregion

        #region frames
        /// <summary>One frame: time, input, Start, Update, coroutines, Invoke, end-of-frame coroutines,
        /// destroy queue, pending scene load.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            foreach (Component c in s_Scripted.ToArray())
            {
                if (!Live(c) || !c.m_Awoken || c.m_Started || !ActiveAndEnabled(c)) continue;
                c.m_Started = true;
                if (Call(c, Msgs(c.GetType()).Start) is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            foreach (Component c in s_Scripted.ToArray())
            {
                MethodInfo update = Msgs(c.GetType()).Update;
                if (update != null && Live(c) && c.m_Started && ActiveAndEnabled(c)) Call(c, update);
            }
            CoroutineRunner.Tick();
            RunInvokes();
            CoroutineRunner.EndOfFrame();
            ProcessDestroyQueue();
            if (ProcessSceneLoad()) ProcessDestroyQueue();
            if (s_NeedsCompact)
            {
                s_NeedsCompact = false;
                s_Objects.RemoveAll(g => g.m_Destroyed);
                s_Scripted.RemoveAll(c => c.m_Destroyed);
            }
        }

        /// <summary>Destroys everything (scene, DontDestroyOnLoad, assets); keeps the registered scenes;
        /// time 0, timeScale 1, input cleared, PlayerPrefs reloaded from StandIns.Settings.DataFolder.</summary>
        public static void Reset()
        {
            s_Building = 0;
            s_Pending.Clear();
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent is null) DestroyGameObject(go);
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Scripted.Clear();
            CoroutineRunner.s_Running.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_PendingScene = -1;
            s_PendingOp = null;
            s_ActiveScene = new Scene(-1, "");
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
        }
        #endregion

        #region construction
        /// <summary>Marks the whole hierarchy as an asset (prefab): no messages, not in SceneObjects/Find*,
        /// survives scene loads; Instantiate of it makes live scene objects. Create it inside Build (or
        /// inactive) so that its Awake never runs.</summary>
        public static void MakeAsset(GameObject root)
        {
            foreach (GameObject g in root.Tree()) g.m_IsAsset = true;
        }

        /// <summary>Holds Awake/OnEnable of what build creates or activates, then runs them in creation order.</summary>
        public static void Build(Action build)
        {
            s_Building++;
            try { build(); }
            finally
            {
                if (--s_Building == 0)
                {
                    Component[] pending = s_Pending.Distinct().OrderBy(c => c.m_InstanceID).ToArray();
                    s_Pending.Clear();
                    foreach (Component c in pending) Apply(c);
                }
            }
        }

        internal static void RegisterObject(GameObject go) => s_Objects.Add(go);

        internal static void OnComponentAdded(Component c)
        {
            if (Msgs(c.GetType()).Any) s_Scripted.Add(c);
            Refresh(c);
        }

        internal static void RegisterAndWake(List<GameObject> created)
        {
            s_Objects.AddRange(created);
            List<Component> comps = created.SelectMany(g => g.m_Components).ToList();
            s_Scripted.AddRange(comps.Where(c => Msgs(c.GetType()).Any));
            foreach (Component c in comps) Refresh(c);
        }

        internal static void Refresh(Component c)
        {
            if (s_Building > 0) s_Pending.Add(c);
            else Apply(c);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.Tree().SelectMany(g => g.m_Components).ToArray()) Refresh(c);
        }

        // Brings a component's lifecycle in line with its object's state: Awake on first activation,
        // OnEnable/OnDisable on changes, coroutines stopped when inactive.
        static void Apply(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go.m_IsAsset || go.m_Dying || go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, Msgs(c.GetType()).Awake);
                if (c.m_Destroyed || go.m_Dying) return;
                active = go.activeInHierarchy;
            }
            bool want = active && (!(c is Behaviour b) || b.enabled);
            if (want != c.m_EnabledState)
            {
                c.m_EnabledState = want;
                Call(c, want ? Msgs(c.GetType()).OnEnable : Msgs(c.GetType()).OnDisable);
            }
            if (!go.activeInHierarchy && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        static bool Live(Component c) => !c.m_Destroyed && !c.m_GameObject.m_IsAsset && !c.m_GameObject.m_Dying;
        static bool ActiveAndEnabled(Component c) => c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        #endregion

        #region destroy and invoke
        static readonly List<(Object obj, double due)> s_DestroyQueue = new List<(Object, double)>();

        internal static void QueueDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(0f, t)));

        static void ProcessDestroyQueue()
        {
            for (int i = 0; i < s_DestroyQueue.Count;)
            {
                (Object obj, double due) = s_DestroyQueue[i];
                if (due > Time.s_Time + 1e-6) { i++; continue; }
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError($"Can't destroy Transform component of '{t.name}'."); break;
                case Component c: DestroyComponents(new List<Component> { c }); c.m_GameObject.m_Components.Remove(c); break;
                default: o.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = root.Tree();
            foreach (GameObject g in tree) g.m_Dying = true;
            DestroyComponents(tree.SelectMany(g => g.m_Components).ToList());
            root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
            foreach (GameObject g in tree) g.m_Destroyed = true;
        }

        // OnDisable, coroutines and invokes stopped, OnDestroy (if it woke), then marked destroyed.
        static void DestroyComponents(List<Component> comps)
        {
            foreach (Component c in comps)
                if (c.m_EnabledState)
                {
                    c.m_EnabledState = false;
                    Call(c, Msgs(c.GetType()).OnDisable);
                }
            var set = new HashSet<Component>(comps);
            CoroutineRunner.StopWhere(co => set.Contains(co.m_Owner));
            s_Invokes.RemoveAll(i => set.Contains(i.owner));
            foreach (Component c in comps)
                if (c.m_Awoken) Call(c, Msgs(c.GetType()).OnDestroy);
            foreach (Component c in comps) c.m_Destroyed = true;
            s_NeedsCompact = true;
        }

        static readonly List<(MonoBehaviour owner, MethodInfo method, double due)> s_Invokes =
            new List<(MonoBehaviour, MethodInfo, double)>();

        internal static void AddInvoke(MonoBehaviour owner, MethodInfo m, float t) =>
            s_Invokes.Add((owner, m, Time.s_Time + Math.Max(0f, t)));

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.Where(i => i.due <= Time.s_Time + 1e-6).ToArray())
            {
                s_Invokes.Remove(i);
                if (!i.owner.m_Destroyed) Call(i.owner, i.method);
            }
        }
        #endregion

        #region input and application messages
        /// <summary>Input.GetKeyUp/GetKeyDown(key) are true during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.Feed(key);

        /// <summary>Input.touchCount/GetTouch during the next frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.Feed(touches);

        /// <summary>Calls OnPointerDown on the enabled components of go (or of its nearest ancestor that has
        /// such a handler), as the input module does. False if go is inactive or nothing handled it.</summary>
        public static bool PointerDown(GameObject go) => Pointer(go, m => m.PointerDown);
        public static bool PointerUp(GameObject go) => Pointer(go, m => m.PointerUp);

        static bool Pointer(GameObject go, Func<Messages, MethodInfo> pick)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (Transform t = go.m_Transform; t is not null; t = t.m_Parent)
            {
                bool handled = false;
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                {
                    MethodInfo m = pick(Msgs(c.GetType()));
                    if (m == null || c.m_Destroyed || (c is Behaviour b && !b.enabled)) continue;
                    handled = true;
                    Call(c, m, PointerEventFactory?.Invoke());
                }
                if (handled) return true;
            }
            return false;
        }

        /// <summary>The app leaves (paused, unfocused) or comes back: OnApplicationPause and OnApplicationFocus
        /// on every awake behaviour of an active scene object.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (Component c in s_Scripted.ToArray())
            {
                Messages m = Msgs(c.GetType());
                if (!Live(c) || !c.m_Awoken || !c.m_GameObject.activeInHierarchy) continue;
                if (m.OnApplicationPause != null) Call(c, m.OnApplicationPause, paused);
                if (m.OnApplicationFocus != null) Call(c, m.OnApplicationFocus, !paused);
            }
        }
        #endregion

        #region messages (found by reflection, private too, cached per type)
        sealed class Messages
        {
            /// <summary>
            /// Only these messages are looked up and sent; Unity also sends others, such as
            /// FixedUpdate, LateUpdate and OnApplicationQuit, which never run under this stub.
            /// </summary>
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, OnDestroy, OnApplicationPause, OnApplicationFocus;
            public MethodInfo PointerDown, PointerUp;
            public bool Any;
        }

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();

        static Messages Msgs(Type type)
        {
            if (s_Messages.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake", null), OnEnable = Find(type, "OnEnable", null),
                OnDisable = Find(type, "OnDisable", null), Start = Find(type, "Start", null),
                Update = Find(type, "Update", null), OnDestroy = Find(type, "OnDestroy", null),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
                PointerDown = Find(type, "OnPointerDown", typeof(object)),
                PointerUp = Find(type, "OnPointerUp", typeof(object)),
            };
            m.Any = m.Awake != null || m.OnEnable != null || m.OnDisable != null || m.Start != null || m.Update != null
                    || m.OnDestroy != null || m.OnApplicationPause != null || m.OnApplicationFocus != null;
            return s_Messages[type] = m;
        }

        // param: null = no parameter; typeof(object) = any one parameter (also explicit interface implementations).
        static MethodInfo Find(Type type, string name, Type param)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Pointer handlers match by name here: any one-parameter OnPointerDown or
                    // OnPointerUp, private ones too. Unity's event system reaches them only
                    // through the IPointerDownHandler and IPointerUpHandler interfaces.
                    if (m.Name != name && !(param == typeof(object) && m.Name.EndsWith("." + name))) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (param == null ? ps.Length == 0 : ps.Length == 1 && (param == typeof(object) || ps[0].ParameterType == param))
                        return m;
                }
            return null;
        }

        static object Call(Component c, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
        #endregion
    }
}
