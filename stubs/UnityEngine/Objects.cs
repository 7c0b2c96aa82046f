// Plain stand-in for the Unity engine: objects, game objects, components, transforms, coroutines, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        /// <summary>
        /// Plain reference equality: in Unity, Equals goes through the same null check as ==, so a
        /// destroyed object's Equals(null) is true there but false here.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.Destroy(obj, Engine.inFrame);

        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = source.Copy(null);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Awaken(copy);
            return original is Component c ? (T)(Object)copy.comps[source.comps.IndexOf(c)] : (T)(Object)copy;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.components.OfType<T>().FirstOrDefault(c => Engine.Live(c as Component));
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new();
        internal bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.Attach(this, new Transform());
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; internal set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            Engine.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.Add(this, typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
            {
                if (c is T found && !c.destroyed)
                    return found;
            }
            return default;
        }

        // Itself first, then its active children, depth first.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null && child.gameObject.active)
                    found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);

        // Copies this object, its components (member-wise) and its children under parent.
        internal GameObject Copy(Transform parent)
        {
            GameObject g = (GameObject)MemberwiseClone();
            g.comps = new List<Component>();
            g.transform = null;
            Engine.objects.Add(g);
            foreach (Component c in comps)
            {
                // Fields are copied shallowly: a reference field that Cloned does not reset, such
                // as a list or a link to another component of the original, still points at the
                // original's object, whereas Unity copies serialized lists and remaps links inside
                // the copied hierarchy.
                Component k = (Component)c.MemberwiseCopy();
                k.Cloned();
                Engine.Attach(g, k);
            }
            g.transform.parentT = parent;
            parent?.children.Add(g.transform);
            foreach (Transform child in transform.children)
                child.gameObject.Copy(g.transform);
            return g;
        }
    }

    public class Component : Object
    {
        internal long id;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal object MemberwiseCopy() => MemberwiseClone();

        // Fixes up a member-wise copy made by Instantiate.
        internal virtual void Cloned()
        {
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void Cloned()
        {
            awoken = started = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = null;
            for (Type t = GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() => Engine.StopRoutines(this);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent => parentT;

        // Rotation and scale don't move children: world position is the parent's plus the local one.
        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = parent;
            parentT?.children.Add(this);
            if (worldPositionStays)
                position = world;
            Engine.Changed(gameObject, was);
        }

        /// <summary>
        /// Rotation is ignored; Unity's Translate moves along the transform's own rotated axes by
        /// default.
        /// </summary>
        public void Translate(Vector3 translation) => localPosition += translation;

        /// <summary>
        /// Only adds the world position; Unity's TransformPoint also applies rotation and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + point;

        public Transform FindChild(string name) => children.FirstOrDefault(child => child.gameObject.name == name);

        public void SetAsLastSibling()
        {
            if (parentT?.children.Remove(this) == true)
                parentT.children.Add(this);
        }

        internal override void Cloned()
        {
            parentT = null;
            children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// The same value as localPosition here; in Unity it is measured from the anchors, so the
        /// two differ unless the anchors sit at the parent's pivot.
        /// </summary>
        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}
