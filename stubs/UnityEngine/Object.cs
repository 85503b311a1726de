// Stand-in for UnityEngine (the engine can't be had here): scene objects, components and the
// MonoBehaviour lifecycle, as far as the plug-in and its host call them. Time.RunFrame runs a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies a GameObject with its children and components, points the references inside the
        /// original at the copy, places it and adds it to the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = original.Copy(null, copies);

            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is object value && copies.TryGetValue(value, out object copied))
                        {
                            field.SetValue(component, copied);
                        }
                    }
                }
            }

            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.AddToScene();
            return copy;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _inScene;

        /// <summary>
        /// A new GameObject is in the scene at once, as in Unity.
        /// </summary>
        public GameObject(string name) : this(name, inScene: true)
        {
        }

        /// <summary>
        /// Assets (a bundle's objects and the copies being made) stay out of the scene until
        /// AddToScene.
        /// </summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _inScene = inScene;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)_components[0];

        public bool activeSelf { get; private set; } = true;

        internal IEnumerable<Component> Components => _components;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, nonPublic: true);
            component.gameObject = this;
            _components.Add(component);

            if (_inScene && component is MonoBehaviour behaviour)
            {
                behaviour.Wake();
            }

            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = GetComponent<T>();
            return component != null;
        }

        internal GameObject Copy(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name, inScene: false) { activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;

            foreach (Component component in _components.Skip(1))
            {
                Component copied = component.Copy();
                copy._components.Add(copied);
                copies[component] = copied;
            }

            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, copies);
            }

            return copy;
        }

        internal void AddToScene()
        {
            _inScene = true;

            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>())
            {
                behaviour.Wake();
            }

            foreach (Transform child in transform.children)
            {
                child.gameObject.AddToScene();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) where T : Component => gameObject.TryGetComponent(out component);

        /// <summary>
        /// Field values are copied as they are; Instantiate then points them at the copy.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    /// <summary>
    /// Positions add up along the parents; rotation and scale are each object's own.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;

        internal List<Transform> children { get; } = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion rotation { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
    }

    /// <summary>
    /// Awake when added to a scene object, Start once before its first Update, Update each frame
    /// while its GameObject is active; the methods are found by name, private ones too, as Unity
    /// does.
    /// </summary>
    public class MonoBehaviour : Component
    {
        private static readonly List<MonoBehaviour> Scene = new List<MonoBehaviour>();

        private bool _started;

        internal void Wake()
        {
            Scene.Add(this);
            Call("Awake");
        }

        internal static void UpdateScene()
        {
            foreach (MonoBehaviour behaviour in Scene.ToArray())
            {
                if (!behaviour.gameObject.activeSelf)
                {
                    continue;
                }

                if (!behaviour._started)
                {
                    behaviour._started = true;
                    behaviour.Call("Start");
                }

                behaviour.Call("Update");
            }
        }

        private void Call(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
