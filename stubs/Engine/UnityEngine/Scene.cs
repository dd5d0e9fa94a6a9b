// Stand-in for Unity (the scene): live GameObjects, message dispatch (Awake, OnEnable, ...), activation, destruction, cloning.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    internal enum Message { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<Type, Action<object>[]> cache = new Dictionary<Type, Action<object>[]>();

        // Message methods of any visibility, the most derived first (virtual ones dispatch to overrides).
        internal static Action<object>[] Messages(Type type)
        {
            if (cache.TryGetValue(type, out Action<object>[] found)) return found;
            string[] names = Enum.GetNames(typeof(Message));
            Action<object>[] calls = new Action<object>[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                for (Type t = type; calls[i] == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(names[i], BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (m == null || m.IsAbstract || m.ContainsGenericParameters) continue;
                    ParameterExpression p = Expression.Parameter(typeof(object));
                    // Unlike Unity, a Start declared as IEnumerator is only called here: the
                    // enumerator it returns is dropped, so none of its body runs, whereas Unity
                    // runs such a Start as a coroutine.
                    calls[i] = Expression.Lambda<Action<object>>(Expression.Call(Expression.Convert(p, t), m), p).Compile();
                }
            }
            return cache[type] = calls;
        }

        // Calls a message; an exception is logged and the caller goes on, as in Unity.
        internal static void Send(Behaviour b, Message m)
        {
            Action<object> call = Messages(b.GetType())[(int)m];
            if (call == null) return;
            try { call(b); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            Send(b, Message.Awake);
            if (!b.destroyed && b.isEnabled && b.gameObject.activeInHierarchy) Send(b, Message.OnEnable);
        }

        // The object and its descendants, pre-order; activeOnly skips inactive children.
        internal static List<GameObject> Tree(GameObject g, bool activeOnly, List<GameObject> into = null)
        {
            into = into ?? new List<GameObject>();
            into.Add(g);
            foreach (Transform t in g.transform.children.ToArray()) if (!activeOnly || t.gameObject.activeSelf) Tree(t.gameObject, activeOnly, into);
            return into;
        }

        internal static void ChangeActive(GameObject g, bool nowActive)
        {
            foreach (GameObject n in Tree(g, true))
            {
                foreach (Component c in n.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed) continue;
                    if (nowActive)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.isEnabled) Send(b, Message.OnEnable);
                    }
                    else
                    {
                        if (b.awoken && b.isEnabled) Send(b, Message.OnDisable);
                        if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (g != null && !g.inScene) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else if (g == null || !g.pendingDestroy)
            {
                if (ReferenceEquals(o, g)) g.pendingDestroy = true;
                destroyQueue.Add(o);
            }
        }

        internal static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                List<GameObject> nodes = Tree(g, false);
                foreach (GameObject n in nodes)
                    if (n.activeInHierarchy)
                        foreach (Component c in n.components.ToArray())
                            if (c is Behaviour b && b.awoken && b.isEnabled && !b.destroyed) Send(b, Message.OnDisable);
                foreach (GameObject n in nodes)
                {
                    foreach (Component c in n.components.ToArray())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, Message.OnDestroy);
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                        c.destroyed = true;
                    }
                    n.destroyed = true;
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (c is Behaviour b && b.awoken)
                {
                    if (b.isEnabled && c.gameObject.activeInHierarchy) Send(b, Message.OnDisable);
                    Send(b, Message.OnDestroy);
                }
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static void Compact() { objects.RemoveAll(g => g.destroyed); }

        // A scene copy of the object with fresh components (public fields copied), then Awake on each.
        internal static GameObject Clone(GameObject source)
        {
            GameObject copy = Copy(source, null);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            if (copy.activeSelf)
                foreach (GameObject n in Tree(copy, true))
                    foreach (Component c in n.components.ToArray()) if (!c.destroyed && n.activeInHierarchy) Awaken(c);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject g = new GameObject(source.name, true);
            if (!source.activeSelf) g.SetActive(false);
            if (parent != null)
            {
                g.transform.SetParent(parent);
            }
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                // Only public fields are copied. Unity also copies private fields marked
                // [SerializeField], and it points references to objects inside the cloned
                // hierarchy at their clones, while here they still point at the source's objects.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Serialized(f.FieldType)) f.SetValue(n, Value(f.GetValue(c)));
                if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
                n.owner = g;
                g.components.Add(n);
            }
            foreach (Transform t in source.transform.children) Copy(t.gameObject, g.transform);
            return g;
        }

        // What Unity serializes: plain values, Object references, [Serializable] classes and lists/arrays of them.
        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serialized(t.GetElementType());
            // Nested arrays and lists count as serialized here and are copied, unlike in Unity,
            // which does not serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Serialized classes and lists are copied by value, as Instantiate does in Unity; Object references stay shared.
        static object Value(object v)
        {
            // A null serializable class field stays null in the copy. In Unity such a field comes
            // out of Instantiate holding a new empty instance.
            if (v == null || v is string || v is Object || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i)), i);
                return copy;
            }
            if (v is System.Collections.IList list)
            {
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(Value(e));
                return copy;
            }
            object o = Activator.CreateInstance(v.GetType(), true);
            foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Serialized(f.FieldType)) f.SetValue(o, Value(f.GetValue(v)));
            return o;
        }
    }
}
