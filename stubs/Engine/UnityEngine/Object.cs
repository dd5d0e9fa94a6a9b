// Stand-in for Unity (UnityEngine.Object and plain assets): null-like destroyed objects, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public string name
        {
            get { return this is Component c && c.gameObject is GameObject g ? g.name : objectName; }
            set { if (this is Component c && c.gameObject is GameObject g) g.name = value; else objectName = value; }
        }

        // A destroyed object compares equal to null and tests false, as in Unity.
        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object x, Object y) { return IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y); }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other == null ? destroyed : ReferenceEquals(this, other); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return Scene.Clone(g);
            if (original is Component c)
            {
                GameObject copy = Scene.Clone(c.gameObject);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            // Any other object, such as a ScriptableObject, is copied field by field with
            // MemberwiseClone, so arrays and lists it holds stay shared with the original. Unity's
            // Instantiate instead copies the serialized data.
            Object o = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            o.name = original.name + "(Clone)";
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // Destroy runs at the end of the frame; DestroyImmediate now.
        public static void Destroy(Object obj) { if (!IsNull(obj)) Scene.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Scene.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.dontDestroy = true;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public string text { get { return Text(data); } }

        // UTF-8 without a leading byte order mark.
        internal static string Text(byte[] data) { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
    }

    // A sound without samples: nothing is played.
    public class AudioClip : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
