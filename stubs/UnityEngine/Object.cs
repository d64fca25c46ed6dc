// Stand-in for the Unity engine: the scene objects and components that the save system uses, with the engine
// behaviour it relies on done plainly (activation, Instantiate, Destroy, Find). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>False for null and for destroyed objects, as in Unity.</summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>
        /// Copies the original's object with its children and their components under parent, as its last child,
        /// keeping the original's active flag. Fields of the copies that point at parts of the original point at
        /// the copy's own parts; other field values are copied as they are.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<Object, Object>();
            var copy = source.CloneTree(copies);
            foreach (var component in copies.Values.OfType<Component>())
                for (var type = component.GetType(); type != null; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object target && copies.TryGetValue(target, out var mapped))
                            field.SetValue(component, mapped);
            copy.transform.parent = parent;
            return (T)copies[original];
        }

        /// <summary>Destroys a game object with its children: it leaves its parent and the scene at once.</summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.DestroyTree();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        internal Object CloneObject() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal GameObject parentObject;
        internal List<GameObject> children = new List<GameObject>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && !destroyed && (parentObject == null || parentObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Activate(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Adding a Transform kind (RectTransform) replaces the object's transform, as in Unity.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform)
                components[0] = component;
            else
                components.Add(component);
            Engine.Activate(this);
            return component;
        }

        /// <summary>The first active object with that name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        internal GameObject CloneTree(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copies[this] = copy;
            copy.components = components.Select(c =>
            {
                var clone = (Component)c.CloneObject();
                clone.gameObject = copy;
                clone.awoken = clone.enabledNow = clone.started = false;
                copies[c] = clone;
                return clone;
            }).ToList();
            foreach (var child in children)
            {
                var childCopy = child.CloneTree(copies);
                childCopy.parentObject = copy;
                copy.children.Add(childCopy);
            }
            return copy;
        }

        internal void SetParent(GameObject parent)
        {
            parentObject?.children.Remove(this);
            parentObject = parent;
            parent?.children.Add(this);
            Engine.Activate(this);
        }

        internal void DestroyTree()
        {
            foreach (var child in children.ToList())
                child.DestroyTree();
            destroyed = true;
            Engine.Activate(this);
            components.ForEach(c => c.destroyed = true);
            parentObject?.children.Remove(this);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledNow, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;

        public Transform parent
        {
            get => gameObject.parentObject?.transform;
            set => gameObject.SetParent(value?.gameObject);
        }

        public int childCount => gameObject.children.Count;

        public Transform GetChild(int index) => gameObject.children[index].transform;
    }

    /// <summary>The transform of UI objects; AddComponent&lt;RectTransform&gt;() puts it in place.</summary>
    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.Step(routine);
            return new Coroutine();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }
}
