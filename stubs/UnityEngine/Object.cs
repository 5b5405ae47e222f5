// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform) with Unity's activation, copying and destroy rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = (object)a == null || a.destroyed;
            var bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position);
        }

        private static Object Clone(Object original, Vector3? position)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(go, map);
            copy.name = go.name + "(Clone)";
            copy.transform.localPosition = position ?? go.transform.position;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            copy.SetActive(go.activeSelf);
            return map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.PendingDestroy.Add(obj as GameObject ?? ((Component)obj).gameObject);
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentSilently(copy.transform);
                childCopy.active = child.gameObject.activeSelf;
            }
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour) ((Behaviour)target).enabledField = ((Behaviour)source).enabledField;
            for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly) continue;
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped)) return mapped;
            if (value is UnityEvent) return ((UnityEvent)value).CopyFor(map);
            if (value is Array)
            {
                var array = (Array)value;
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        private readonly Transform _transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            _transform = new RectTransform { gameObject = this };
            components.Add(_transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            active = value;
            Engine.HierarchyChanged(this, was);
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponent<T>() ?? _transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T))) return _transform as T;
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour) Engine.Activate(component as MonoBehaviour);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                var script = this as MonoBehaviour;
                if (script != null && script.awoken && gameObject.activeInHierarchy)
                    Engine.Send(script, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.Invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 lossyScale
        {
            get
            {
                var parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                return new Vector3(localScale.x * parentScale.x, localScale.y * parentScale.y, localScale.z * parentScale.z);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                var was = gameObject.activeInHierarchy;
                SetParentSilently(value);
                Engine.HierarchyChanged(gameObject, was);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        internal void SetParentSilently(Transform value)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = value;
            if (value != null) value.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
