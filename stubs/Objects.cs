// Stand-in for the Unity engine's object model (Object, Component, Transform, GameObject,
// MonoBehaviour, ScriptableObject, AnimationClip) and the small runtime types beside it
// (SerializeField, WaitForSeconds, Screen): only the members that the project, its tests and the
// example use. The host builds the objects with new.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
    }

    public class Transform : Component
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform parent)
        {
            if (_parent != null)
                _parent._children.Remove(this);
            _parent = parent;
            if (_parent != null)
                _parent._children.Add(this);
        }

        /// <summary>
        /// This transform first, then its children depth first. Nothing here is ever inactive, so
        /// includeInactive changes nothing.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> ret = new List<T>();
            AddComponentsInChildren(ret);
            return ret.ToArray();
        }

        private void AddComponentsInChildren<T>(List<T> ret)
        {
            if (this is T component)
                ret.Add(component);
            foreach (Transform child in _children)
                child.AddComponentsInChildren(ret);
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            transform.name = name;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    public class SerializeField : System.Attribute
    {
    }

    /// <summary>
    /// A coroutine yields it; the host waits the seconds before resuming.
    /// </summary>
    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Pixels; the host sets it.
        /// </summary>
        public static int width { get; set; }
    }
}
