// Stand-in for FairyGUI (events, display objects, stage, config): the plumbing under the GObject tree.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);
    public delegate void PlayCompleteCallback();

    public enum VertAlignType { Top, Middle, Bottom }

    // What a callback is told of the event; StopPropagation ends a bubbling click at this object.
    public class EventContext
    {
        internal bool stopped;
        public void StopPropagation() { stopped = true; }
    }

    public class EventListener
    {
        readonly List<Delegate> callbacks = new List<Delegate>();

        public void Add(EventCallback0 callback) { AddCallback(callback); }
        internal void AddCallback(Delegate callback) { if (!callbacks.Contains(callback)) callbacks.Add(callback); }
        public void Clear() { callbacks.Clear(); }

        // Runs every callback; one that throws is logged and the others still run.
        internal void Call(EventContext context = null)
        {
            foreach (Delegate callback in callbacks.ToArray())
            {
                try
                {
                    if (callback is EventCallback1 withContext) withContext(context ?? new EventContext());
                    else ((EventCallback0)callback)();
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    // Add(EventCallback1) as an extension, so that a parameterless `delegate { }` still binds to Add(EventCallback0).
    public static class EventListenerExtensions
    {
        public static void Add(this EventListener listener, EventCallback1 callback) { listener.AddCallback(callback); }
    }

    public class EventDispatcher
    {
        Dictionary<string, EventListener> listeners;

        internal EventListener On(string type)
        {
            if (listeners == null) listeners = new Dictionary<string, EventListener>();
            if (!listeners.TryGetValue(type, out EventListener l)) listeners[type] = l = new EventListener();
            return l;
        }

        internal EventListener Peek(string type)
        {
            return listeners != null && listeners.TryGetValue(type, out EventListener l) ? l : null;
        }
    }

    // What a GObject shows through: a GameObject that MonoBehaviours can be added to. Hiding it is a flag: the
    // GameObject stays active, so the remote's OK (ExecuteEvents) still reaches a hidden focused button (BoxPanel).
    public class DisplayObject : EventDispatcher
    {
        public GameObject gameObject { get; protected set; }
        public string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public bool perspective { get; set; }
        public bool isDisposed { get; private set; }
        internal GObject gOwner;

        internal DisplayObject(string goName)
        {
            gameObject = new GameObject(goName);
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            gameObject.AddComponent<DisplayObjectInfo>().displayObject = this;
        }

        bool _visible = true;
        public bool visible
        {
            get { return !isDisposed && _visible; }
            set { _visible = value; }
        }

        public virtual void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    // On every backing GameObject: lets ExecuteEvents(pointerClickHandler) click the GObject, as TVBtnG does for the remote's OK.
    public class DisplayObjectInfo : MonoBehaviour, IPointerClickHandler
    {
        public DisplayObject displayObject;
        public void OnPointerClick(PointerEventData eventData) { displayObject?.gOwner?.DispatchClick(); }
    }

    // Shows a GameObject of the scene (a Spine actor, an effect) inside a GGraph: the target becomes a child of the wrapper's GameObject.
    public class GoWrapper : DisplayObject
    {
        public bool supportStencil;

        public GoWrapper(GameObject go) : base("GoWrapper")
        {
            if (go != null) go.transform.parent = gameObject.transform;
        }
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;
        public NAudioClip(AudioClip audioClip) { nativeClip = audioClip; }
    }

    public class UIConfig : MonoBehaviour
    {
        public static string defaultFont = "";
        public static NAudioClip buttonSound;
        public static int inputCaretSize = 1;
        public static VertAlignType richTextRowVerticalAlign = VertAlignType.Bottom;
    }

    public class GearBase
    {
        public static bool disableAllTweenEffect;
    }

    // Keeps the input focus (RequestFocus, the console's type command).
    public class Stage
    {
        static Stage _inst;
        public static Stage inst { get { return _inst ?? (_inst = new Stage()); } }
        public DisplayObject focus { get; private set; }

        internal void SetFocus(GObject target)
        {
            GObject old = focus?.gOwner;
            if (old == target) return;
            focus = target?.displayObject;
            old?.Peek("onFocusOut")?.Call();
            target?.Peek("onFocusIn")?.Call();
        }
    }

    // The camera the UI is drawn with; made on first use, kept across scene loads.
    public class StageCamera : MonoBehaviour
    {
        static Camera _main;
        public static Camera main
        {
            get
            {
                if (_main == null)
                {
                    GameObject go = new GameObject("Stage Camera");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    go.AddComponent<StageCamera>();
                    _main = go.AddComponent<Camera>();
                }
                return _main;
            }
        }
    }
}

namespace FairyGUI.CustomeComponent
{
    // Imported by CountryFightDetailPanel.cs; nothing in it is used.
    internal static class Unused
    {
    }
}
