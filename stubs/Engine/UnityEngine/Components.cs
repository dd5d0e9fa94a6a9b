// Stand-in for Unity (AudioSource, Camera, Canvas, renderers, ParticleSystem, Screen, GUI, Event, AndroidJava*): state only, no drawing or sound.
using System.Collections.Generic;

namespace UnityEngine
{
    // Remembers what would be playing; there is no sound.
    public class AudioSource : Behaviour
    {
        internal bool playing, paused;
        internal float delay;
        internal AudioClip oneShot;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;

        public void Play() { playing = true; paused = false; delay = 0; }
        public void PlayDelayed(float delay) { Play(); this.delay = delay; }
        public void PlayOneShot(AudioClip clip) { oneShot = clip; }
        public void Stop() { playing = paused = false; }
        public void Pause() { paused = playing; }
        public void UnPause() { paused = false; }

        // As in Unity, a temporary object plays the clip and goes away once the (empty) clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject g = new GameObject("One shot audio");
            g.transform.position = position;
            AudioSource source = g.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(g);
        }
    }

    // An orthographic camera over a Screen-sized view: size is half the view height in world units.
    public class Camera : Behaviour
    {
        float size = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Scene.objects)
                    if (!g.destroyed && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float unit = Screen.height / (2 * size);
            return new Vector3(d.x * unit + Screen.width / 2f, d.y * unit + Screen.height / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = Screen.height / (2 * size);
            Vector3 p = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / unit + p.x, (position.y - Screen.height / 2f) / unit + p.y, position.z + p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider2D : Behaviour
    {
    }

    // Keeps the simulated time; nothing is drawn.
    public class ParticleSystem : Component
    {
        internal float time;

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            if (withChildren)
                foreach (Transform child in transform.children)
                    foreach (Component c in child.gameObject.components)
                        if (c is ParticleSystem p) p.Simulate(t, true, restart);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    // The event OnGUI is called for: a key event of the frame, or the repaint.
    public class Event
    {
        public static Event current { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isKey { get; internal set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        // Nothing is drawn.
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    // There is no Java side: statics are unset and calls do nothing.
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal AndroidJavaObject(string className) { this.className = className; }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject " + className + "." + methodName + ": no Java runtime"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
            return default;
        }
    }
}
