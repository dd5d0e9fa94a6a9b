// Stand-in for Unity (UnityEngine.UI, .Events, .EventSystems, .SceneManagement, .Networking): the members the game calls.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    // The first enabled EventSystem is current.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system leaves current null even while another EventSystem is
        /// enabled. In Unity, current would then move to the next enabled one.
        /// </summary>
        void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, unlike Unity, which keeps it for the
        /// event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        // Calls the functor on each active handler component of the target; true if one was found.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (Component c in target.components.ToArray())
            {
                if (!(c is T handler) || c.destroyed || (c is Behaviour b && !b.enabled)) continue;
                handled = true;
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handled;
        }
    }
}

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        internal bool focused;

        /// <summary>
        /// Focus is only recorded, and at once. Unity's InputField activates the field on its next
        /// update.
        /// </summary>
        public void ActivateInputField() { focused = enabled && gameObject.activeInHierarchy; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    // Scene 0 is built by the program's start (Player.Start); any other scene has no objects.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Player.LoadScene(sceneBuildIndex); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Additive) Player.additiveScenes.Add(sceneName);
            else Player.LoadScene(-1);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation { activate = () => LoadScene(sceneName, mode) };
            Player.operations.Add(op);
            return op;
        }

        public static bool UnloadScene(string sceneName) { return Player.additiveScenes.Remove(sceneName); }
    }
}

namespace UnityEngine.Networking
{
    // Imported by the game; nothing in it is used.
    internal static class NetworkingNamespace
    {
    }
}
