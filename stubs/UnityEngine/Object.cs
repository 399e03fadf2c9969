// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms,
// as Unity 3.5/4 gives them to the scripts. Only the members that the game, the start and the
// tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Unity's rule: a destroyed object equals null and tests false.
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return Engine.Clone((GameObject)original, null);
            return original;
        }

        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        internal bool keep;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            if (inScene) Engine.objects.Add(this);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.FindAll(c => c is T && c).ConvertAll(c => (T)c).ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            if (inScene) Engine.Awake(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray()) if (go && go.name == name) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(go => go && go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Camera camera { get { return gameObject.camera; } }
        public Animation animation { get { return gameObject.animation; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        internal void Attach(GameObject go) { gameObject = go; }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled && !value && gameObject.inScene) Engine.Send(this, "OnDisable");
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield at once, as Unity does; the engine resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            if (co.Step()) Engine.coroutines.Add(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal readonly int startFrame = Time.frameCount;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Waiting { get { AsyncOperation op = routine.Current as AsyncOperation; return op != null && !op.isDone; } }

        // Moves the routine on; false once it has ended, failed or lost its object.
        internal bool Step()
        {
            if (!owner) return false;
            try { return routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); return false; }
        }
    }

    public sealed class Transform : Component
    {
        private Vector3 local;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition { get { return local; } set { local = value; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, local); }
            set { local = parentTransform == null ? value : Vector3.Unscale(value - parentTransform.position, parentTransform.lossyScale); }
        }

        // Setting the parent keeps the world position, as in Unity.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = world;
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string childName)
        {
            foreach (Transform t in children) if (t.gameObject.name == childName) return t;
            return null;
        }

        internal List<Transform> Children { get { return children; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute { public RequireComponent(params Type[] types) { } }
}
