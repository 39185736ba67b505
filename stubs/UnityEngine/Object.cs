// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && this == null;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // This moves the root of any object given, whereas Unity only logs a warning and keeps
            // nothing alive when the object is not a root or a component on a root.
            go.transform.root.gameObject.ownScene = SceneManager.dontDestroyOnLoad;
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.Components<T>(false).ToArray();
    }

    public static class Resources
    {
        /// <summary>Inactive objects included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Components<T>(true).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene ownScene = SceneManager.GetActiveScene();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.parent != null ? transform.parent.gameObject.scene : ownScene;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.requiredType) == null)
                {
                    AddComponent(required.requiredType);
                }
            }

            if (type == typeof(RectTransform))
            {
                // UI objects swap their plain transform for a RectTransform, as in Unity.
                components[0] = new RectTransform(transform);
                return transform;
            }

            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.Activate(this, activeInHierarchy);
            }
        }

        /// <summary>Calls the named method on every MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(behaviour, methodName);
            }
        }

        /// <summary>
        /// This compares the whole name, so a name holding '/' matches only an object literally
        /// named so, whereas Unity treats such a name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>
        /// Only the getter is overridden, so setting a component's name leaves the game object's
        /// name unchanged, whereas in Unity it renames the game object.
        /// </summary>
        public override string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            // The object's own component is taken even when the object is inactive, whereas
            // Unity's overload without includeInactive returns components only from active game
            // objects.
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null && child.gameObject.activeInHierarchy)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, whereas Unity's default GetComponentInParent
            // returns components only from active game objects.
            T found = GetComponent<T>();
            return found == null && transform.parent != null ? transform.parent.GetComponentInParent<T>() : found;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => parentTransform;

        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parent != null)
            {
                point = parent.InverseTransformPoint(point);
            }
            Vector3 local = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        /// <summary>Turns by the Euler angles in the transform's own space.</summary>
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept, so localScale stays as it was and the world
            // scale changes under a scaled parent, whereas Unity also adjusts localScale to keep
            // the world scale.
            if (worldPositionStays)
            {
                SetPositionAndRotation(worldPosition, worldRotation);
            }
        }

        /// <summary>A direct child by name, inactive ones included.</summary>
        public Transform Find(string childName) => children.FirstOrDefault(child => child.name == childName);

        public bool IsChildOf(Transform other) => this == other || (parent != null && parent.IsChildOf(other));

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Takes the place of a plain transform in its hierarchy.</summary>
        internal void Replace(Transform old)
        {
            gameObject = old.gameObject;
            (localPosition, localRotation, localScale) = (old.localPosition, old.localRotation, old.localScale);
            parentTransform = old.parentTransform;
            children = old.children;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.ForEach(child => child.parentTransform = this);
        }
    }
}
