// Stand-in for the Unity engine's player loop: the objects of the open scene, the MonoBehaviour
// lifecycle in the engine's order (Awake/OnEnable, Start, Update, coroutines, tweens, LateUpdate,
// end of frame, destroy, scene load), coroutines, Invoke, Instantiate and the scene builders that
// the host registers. Own code, written from the game's calls; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal float resumeTime;
        internal int lastStepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Holds(IEnumerator routine)
        {
            return stack.Contains(routine);
        }
    }

    internal sealed class Invocation
    {
        public MonoBehaviour target;
        public string method;
        public float time;
    }

    /// <summary>The host's handle on the engine: scenes, frames, input and quitting.</summary>
    public static class Player
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static int loadingDepth;
        internal static string pendingScene;
        internal static AsyncOperation pendingSceneOperation;
        internal static int frameCount;

        /// <summary>The name of the scene that is open.</summary>
        public static string SceneName { get; private set; }

        /// <summary>Called with the scene's name after each scene has loaded.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by the game's callbacks; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder)
        {
            builders[name] = builder;
        }

        /// <summary>Drops every object and timer of the engine, as at a new start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            builders.Clear();
            SceneLoaded = null;
            loadingDepth = 0;
            pendingScene = null;
            pendingSceneOperation = null;
            SceneName = null;
            QuitRequested = false;
            Errors.Clear();
            frameCount = 0;
            Time.Reset();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>Builds the scene at once: the first scene of a start.</summary>
        public static void LoadFirstScene(string name)
        {
            LoadNow(name);
        }

        /// <summary>Runs one frame of dt seconds of game time.</summary>
        public static void Step(float dt)
        {
            frameCount++;
            Time.Advance(dt);

            List<MonoBehaviour> live = ActiveBehaviours().ToList();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    object r = Call(mb, "Start");
                    if (r is IEnumerator e)
                    {
                        mb.StartCoroutine(e);
                    }
                }
            }
            // No FixedUpdate is ever called, because no fixed-timestep or physics step runs. Unity
            // calls FixedUpdate before Update.
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    Call(mb, "Update");
                }
            }

            RunInvocations();
            RunCoroutines(false);
            DG.Tweening.DOTween.Tick(dt);
            AudioSource.Tick(dt);

            foreach (MonoBehaviour mb in live)
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    Call(mb, "LateUpdate");
                }
            }

            RunCoroutines(true);
            RunDestroyQueue();
            Input.Clear();

            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation op = pendingSceneOperation;
                pendingScene = null;
                pendingSceneOperation = null;
                LoadNow(name);
                if (op != null)
                {
                    op.Finish();
                }
            }
        }

        /// <summary>Application.Quit's end: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours().ToList())
            {
                Call(mb, "OnApplicationQuit");
            }
            foreach (GameObject go in Roots().ToList())
            {
                DestroyNow(go);
            }
        }

        /// <summary>Makes a template object that lives outside the scene, as a prefab asset does.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            return go;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return objects.Where(go => go.transform.parent == null && !go.destroyed).ToList();
        }

        /// <summary>Every object of the scene in hierarchy order (inactive ones too).</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in Roots())
            {
                foreach (GameObject go in Walk(root))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Walk(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            foreach (GameObject go in SceneObjects().ToList())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed)
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        private static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            return ActiveComponents().OfType<MonoBehaviour>();
        }

        // Brings the lifecycle of go's subtree up to date with its active state: Awake and
        // OnEnable for what became active, OnDisable for what stopped.
        internal static void Refresh(GameObject go)
        {
            if (loadingDepth > 0 || go == null || go.isPrefab)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active && !mb.awoken)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    bool enable = active && mb.enabled && !mb.destroyed && go.activeInHierarchy;
                    if (enable && !mb.onEnableCalled)
                    {
                        mb.onEnableCalled = true;
                        Call(mb, "OnEnable");
                    }
                    else if (!enable && mb.onEnableCalled)
                    {
                        mb.onEnableCalled = false;
                        if (!go.activeInHierarchy)
                        {
                            mb.StopAllCoroutines();
                        }
                        Call(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            Type type = mb.GetType();
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogError(e.InnerException, type.Name + "." + name);
                return null;
            }
        }

        internal static void LogError(Exception e, string where)
        {
            Errors.Add(e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        // Coroutines ----------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy && loadingDepth == 0)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            c.lastStepFrame = frameCount;
            c.waitingFor = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogError(e, c.owner.GetType().Name + " coroutine");
                    moved = false;
                    c.stack.Clear();
                }
                if (!moved)
                {
                    if (c.stack.Count > 0)
                    {
                        c.stack.Pop();
                    }
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        c.owner.coroutines.Remove(c);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    c.resumeTime = Time.time + w.seconds;
                }
                c.waitingFor = y;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.waitingFor;
            if (y is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || c.lastStepFrame == frameCount)
            {
                return false;
            }
            if (y is WaitForSeconds)
            {
                return Time.time >= c.resumeTime;
            }
            if (y is Coroutine other)
            {
                return other.done;
            }
            if (y is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !c.owner.destroyed && Ready(c, endOfFrame))
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void Schedule(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invocations.Any(i => i.target == target && i.method == method);
        }

        private static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.time <= Time.time && invocations.Remove(i) && !i.target.destroyed)
                {
                    // A method that does not exist is skipped silently, because Call returns null
                    // for it. Unity logs an error for such an Invoke.
                    Call(i.target, i.method);
                }
            }
        }

        // Destroy ---------------------------------------------------------------------------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void RunDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform is destroyed here like any other component, with no error. Unity
                // refuses to destroy a Transform and logs an error instead.
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            DG.Tweening.DOTween.Kill(c);
            c.destroyed = true;
        }

        // Scenes ------------------------------------------------------------------------------

        internal static void LoadNow(string name)
        {
            foreach (GameObject root in Roots().ToList())
            {
                if (!root.keptAcrossScenes)
                {
                    DestroyNow(root);
                }
            }
            destroyQueue.RemoveAll(e => e.Key == null);
            SceneName = name;
            Time.timeSinceLevelLoad = 0.0f;
            if (builders.TryGetValue(name, out Action build))
            {
                loadingDepth++;
                try
                {
                    build();
                }
                finally
                {
                    loadingDepth--;
                }
            }
            // SceneLoaded fires before the scene's Awake and OnEnable, which only run in the
            // Refresh loop below. Unity calls sceneLoaded after OnEnable and before Start.
            if (SceneLoaded != null)
            {
                SceneLoaded(name);
            }
            foreach (GameObject root in Roots().ToList())
            {
                Refresh(root);
            }
        }

        // Instantiate -------------------------------------------------------------------------

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            loadingDepth++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
            }
            finally
            {
                loadingDepth--;
            }
            Refresh(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform;
            Transform to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform fr && to is RectTransform tr)
            {
                // The pivot is not copied, so a clone keeps the default centre pivot. Unity copies
                // the pivot with the rest of the RectTransform.
                tr.anchoredPosition = fr.anchoredPosition;
                tr.sizeDelta = fr.sizeDelta;
                tr.offsetMax = fr.offsetMax;
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.gameObject = go;
                    go.components.Add(clone);
                    map[c] = clone;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)clone).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            return go;
        }

        // Copies what the engine would serialize: every field of the engine's own components, and
        // the public or [SerializeField] fields of the game's, with references inside the copied
        // tree pointed at their copies.
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType, engineType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        private static bool Serializable(Type t, bool engineType)
        {
            if (engineType || t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
            {
                return true;
            }
            if (t.IsArray)
            {
                return Serializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0], false);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field stays null in the copy. For a field of a plain [Serializable] class,
            // Unity's serializer would give a new instance instead.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value.GetType().IsValueType)
            {
                // A struct such as a navigation may point at objects inside the copied tree.
                foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.FieldType.IsValueType)
                    {
                        f.SetValue(value, CopyValue(f.GetValue(value), map));
                    }
                }
                return value;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate d)
            {
                return d.Target != null && map.TryGetValue(d.Target, out object target)
                    ? Delegate.CreateDelegate(d.GetType(), target, d.Method)
                    : d;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            object clone = Activator.CreateInstance(value.GetType(), true);
            // Recording the clone in map means that fields sharing one object also share one copy.
            // Without SerializeReference, Unity's serializer gives each such field its own copy of
            // a plain serializable class.
            map[value] = clone;
            for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(clone, CopyValue(f.GetValue(value), map));
                }
            }
            return clone;
        }
    }
}
