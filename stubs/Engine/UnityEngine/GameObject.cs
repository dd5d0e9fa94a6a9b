// Stand-in for Unity (GameObject, Component, Transform, Behaviour, MonoBehaviour): the object tree and its life cycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, dontDestroy, pendingDestroy;
        bool active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            inScene = scene;
            Add(typeof(Transform));
            if (scene) Scene.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

        internal Component Add(Type type)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            c.owner = this;
            components.Add(c);
            if (inScene && activeInHierarchy) Scene.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T GetComponentInChildren<T>() { return transform.FindInChildren<T>(); }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (inScene && was != activeInHierarchy) Scene.ChangeActive(this, !was);
        }

        // The first active scene object of that name.
        public static GameObject Find(string name)
        {
            // Unity also reads a name containing '/' as a path through the hierarchy; here the
            // whole string must equal one object's own name, so a path finds nothing.
            foreach (GameObject g in Scene.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true, awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy) Scene.Send(this, value ? Message.OnEnable : Message.OnDisable);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    // Position, rotation and scale relative to the parent; the world values follow the parents.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, scale = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        internal void SetParent(Transform p)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            for (Transform a = p; a is object; a = a.parentTransform) if (ReferenceEquals(a, this)) throw new InvalidOperationException("A transform can't be its own ancestor.");
            Vector3 pos = position, lossy = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            scale = new Vector3(Div(lossy.x, ps.x), Div(lossy.y, ps.y), Div(lossy.z, ps.z));
            if (gameObject.inScene && was != gameObject.activeInHierarchy) Scene.ChangeActive(gameObject, !was);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// Unity makes localRotation and lossyScale public; here both are internal, so game code
        /// can't read them.
        /// </summary>
        internal Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        internal Vector3 lossyScale { get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Unity also lets forward be set to turn the transform; here it is read-only.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// Public in Unity, internal here, as is InverseTransformPoint.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = localPos + localRot * Vector3.Scale(scale, p);
            return parentTransform == null ? w : parentTransform.TransformPoint(w);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(localRot) * ((parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPos);
            return new Vector3(Div(l.x, scale.x), Div(l.y, scale.y), Div(l.z, scale.z));
        }

        // A child by name, or a path of names ("a/b").
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal T FindInChildren<T>()
        {
            if (!gameObject.activeInHierarchy) return default;
            T found = gameObject.GetComponent<T>();
            for (int i = 0; found == null && i < children.Count; i++) found = children[i].FindInChildren<T>();
            return found;
        }
    }
}
