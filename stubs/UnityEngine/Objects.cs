// Stand-in for the Unity engine's object model (UnityEngine): objects with a name, tag, layer,
// active state, components and a child hierarchy, copied by Instantiate and removed by Destroy.
// It is a plain host that keeps state for src/ and the start; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene as objects whose component list starts with their Transform, links the
    /// hierarchy through each Transform's children, and hands copying, destroying, waking and
    /// coroutine stepping to Engine.
    /// </summary>
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// Unity overloads == so that a destroyed object equals null; this class does not, so only the
    /// destroyed flag marks such an object.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        /// <summary>Removes the object, or the component, at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

        /// <summary>The first live component of type T on an active scene object.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault(c => !c.destroyed);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool active = true;

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Objects that become active for the first time are woken (Awake) now.</summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value && Engine.InScene(this)) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        /// <summary>Components of type T on this object and its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Engine.Tree(this).Where(g => g == this || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Live().Where(g => g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
            }
        }

        internal void SetParent(Transform value)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = value;
            if (value != null) value.children.Add(this);
        }

        /// <summary>
        /// Parent scale is ignored here: world position is the parent's rotation applied to the
        /// local position plus the parent's position, while Unity also applies the parents' scale,
        /// and setting parent above keeps no world scale.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.rotation * localPosition + parent.position; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        /// <summary>Turns about the object's own axes.</summary>
        public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        /// <summary>The child of that name; a path "a/b" goes down several levels.</summary>
        public Transform FindChild(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine, frame = Time.frameCount };
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float until;
    }

    public class YieldInstruction { }

    public class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
