// Stand-in for the Unity engine (not Unity's code): the object model. A destroyed Object equals
// null, Instantiate copies a hierarchy as Unity serializes it, Destroy takes effect at the end of
// the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source)
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component component in go.components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    map[component] = copy.AddComponent(component.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // Public fields holding values, strings, Objects or arrays of these are copied; a reference
        // into the copied hierarchy points at its copy.
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            // Unity also copies private fields marked SerializeField and lists, and skips fields
            // marked NonSerialized; only public instance fields are looked at here.
            foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (Serialized(field.FieldType))
                {
                    field.SetValue(copy, Remap(field.GetValue(source), map));
                }
            }
        }

        private static bool Serialized(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsArray && Serialized(type.GetElementType()));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                var clone = (Array)array.Clone();
                for (int i = 0; i < clone.Length; i++)
                {
                    clone.SetValue(Remap(array.GetValue(i), map), i);
                }
                return clone;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        public int layer;
        /// <summary>
        /// Any string is taken here, while Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Type transformType = Array.Find(components, type => typeof(Transform).IsAssignableFrom(type)) ?? typeof(Transform);
            transform = (Transform)AddComponent(transformType);
            foreach (Type type in components)
            {
                if (type != transformType)
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes here, where Unity also sends OnEnable or OnDisable to the scripts
        /// whose active state in the hierarchy changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // As in Unity, only components on active objects are found.
        public T GetComponentInChildren<T>()
        {
            if (!gameObject.activeInHierarchy)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here; in Unity it is a property whose change sends OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: unlike Unity, adding a component that carries this attribute adds
        /// no component it requires.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
