// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform): own code, written from the game's calls.
// The lifecycle, coroutines and scene loading that drive these objects are in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName ?? ""; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            Player.Destroy(obj, 0.0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            Player.Destroy(obj, delay);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
            {
                // The root of the hierarchy holding obj is marked even when obj is a child. Unity
                // keeps only root objects across loads and ignores a child with a warning.
                go.transform.root.gameObject.keptAcrossScenes = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Player.ActiveComponents())
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Player.ActiveComponents())
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Player.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Player.Instantiate(original, parent);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keptAcrossScenes;
        // A prefab is a template that lives outside the scene: it never wakes and is not found.
        internal bool isPrefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, which gives a plain Transform
            // unless a RectTransform is asked for. For that reason, Transform types among
            // componentTypes are skipped below.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Player.Register(this);
            foreach (Type t in componentTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    if (!t.gameObject.active || t.gameObject.isPrefab || t.gameObject.destroyed)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Player.Refresh(this);
            }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Player.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            Collect(results, false, false);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(results, includeInactive, false);
        }

        private bool Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy && !(isPrefab && active))
            {
                return false;
            }
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if ((includeInactive || child.gameObject.active) && child.gameObject.Collect(found, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The whole name is compared, so a name containing slashes only matches an object
        /// literally named that way. Unity's Find also accepts hierarchy paths.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }


    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
        public bool CompareTag(string value) { return gameObject.tag == value; }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Player.Refresh(gameObject);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Player.Call(this, methodName));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
                coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Holds(routine))
                {
                    StopCoroutine(c);
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                StopCoroutine(c);
            }
        }

        public void Invoke(string methodName, float time)
        {
            Player.Schedule(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Player.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Player.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Player.IsInvoking(this, methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// When worldPositionStays is true, only the world position is kept. Rotation and scale
        /// keep their local values, unlike Unity, which keeps world rotation and scale as well.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.isPrefab = false;
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Player.Refresh(gameObject);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// Only this transform's own localScale is applied, not any parent's. The result matches
        /// Unity's only while no ancestor is scaled.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            return position + rotation * scaled;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0.0f ? 0.0f : a / b;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers.x, eulers.y, eulers.z);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.magnitude > 0.0f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        /// <summary>
        /// Only direct children are searched, by exact name, unlike Unity's Find, which also
        /// follows slash-separated paths down the hierarchy.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.gameObject.name == childName)
                {
                    return child;
                }
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100.0f, 100.0f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMax;

        public Rect rect
        {
            // sizeDelta is treated as the full size, which matches Unity only when the min and max
            // anchors coincide. Stretched anchors are not modelled.
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
