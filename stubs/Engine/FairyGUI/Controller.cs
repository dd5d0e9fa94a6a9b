// Stand-in for FairyGUI (Controller, Transition, GTween/GTweener): page state and timed effects on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    // Pages come from the view: pages="3" (named "0","1","2") or pages="up,down". A child of the same component with a
    // display gear on the controller shows only on the gear's pages.
    public class Controller
    {
        public string name;
        internal GComponent parent;
        readonly List<string> _pages;
        int _selectedIndex;

        public Controller(string name, List<string> pages)
        {
            this.name = name;
            _pages = pages;
            _selectedIndex = pages.Count > 0 ? 0 : -1;
        }

        public int pageCount { get { return _pages.Count; } }
        public int selectedIndex { get { return _selectedIndex; } set { Select(value); } }
        public void SetSelectedIndex(int value) { Select(value); }

        public string selectedPage
        {
            get { return _selectedIndex < 0 ? null : _pages[_selectedIndex]; }
            set { selectedIndex = Math.Max(0, _pages.IndexOf(value)); }
        }

        void Select(int value)
        {
            if (value < -1 || value >= _pages.Count)
                throw new ArgumentOutOfRangeException(nameof(value), "Controller '" + name + "' of '" + parent?.name + "' has " + _pages.Count + " pages, not index " + value);
            _selectedIndex = value;
            if (parent != null)
                foreach (GObject c in parent.GetChildren())
                    if (c.gearDisplay != null && c.gearDisplay.controller == this) c.displayObject.visible = c.internalVisible;
        }
    }

    // The view's <gearDisplay controller="c1" pages="0,2"/> inside a child: the child shows only on those pages.
    internal class GearDisplay
    {
        internal readonly Controller controller;
        readonly string[] _pages;

        internal GearDisplay(Controller controller, string[] pages)
        {
            this.controller = controller;
            _pages = pages;
        }

        internal bool connected { get { return Array.IndexOf(_pages, controller.selectedPage) >= 0; } }
    }

    // Plays for the view's `time` (times repeats, after delay) on the player loop, then calls back. Nothing is animated.
    // Unscaled time unless ignoreEngineTimeScale is set to false, so a Time.timeScale of 0 (waiting for the server,
    // a lost connection) doesn't freeze the panels' open and close transitions.
    public class Transition
    {
        public string name { get; }
        public bool invalidateBatchingEveryFrame;
        public bool ignoreEngineTimeScale { get; set; } = true;
        readonly float _time;
        bool _playing;
        PlayCompleteCallback _onComplete;
        int _run;

        internal Transition(string name, float time)
        {
            this.name = name;
            _time = time;
        }

        public void Play() { Start(1, 0, null); }
        public void Play(PlayCompleteCallback onComplete) { Start(1, 0, onComplete); }
        public void PlayReverse(PlayCompleteCallback onComplete) { Start(1, 0, onComplete); }
        public void PlayReverse(int times, float delay, PlayCompleteCallback onComplete) { Start(times, delay, onComplete); }

        // Playing again restarts; the earlier callback is dropped. times <= 0 repeats until Stop.
        void Start(int times, float delay, PlayCompleteCallback onComplete)
        {
            int run = ++_run;
            _playing = true;
            _onComplete = onComplete;
            float elapsed = 0, total = delay + _time * times;
            Player.EachFrame(() =>
            {
                if (run != _run) return false;
                elapsed += ignoreEngineTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (times <= 0 || elapsed < total) return true;
                Finish(true);
                return false;
            });
        }

        public void Stop() { Stop(true, false); }

        public void Stop(bool setToComplete, bool processCallback)
        {
            if (_playing) Finish(processCallback);
        }

        void Finish(bool processCallback)
        {
            _run++;
            _playing = false;
            PlayCompleteCallback callback = _onComplete;
            _onComplete = null;
            if (processCallback) callback?.Invoke();
        }
    }

    public enum EaseType { Linear, QuadOut }

    public delegate void GTweenCallback();

    // The running tweens, so that a disposed object's tweens stop.
    internal static class GTween
    {
        internal static readonly List<GTweener> active = new List<GTweener>();

        internal static void Kill(object target)
        {
            foreach (GTweener t in active.ToArray()) if (t.target == target) t.Kill(false);
        }
    }

    // Moves one value from its start to endValue over duration (after delay) on the player loop, in unscaled time.
    public class GTweener
    {
        internal object target;
        readonly float _start, _end, _duration;
        readonly Action<float> _setter;
        float _delay, _elapsed;
        EaseType _ease = EaseType.QuadOut;
        bool _done;
        GTweenCallback _onComplete;

        internal GTweener(object target, float start, float end, float duration, Action<float> setter)
        {
            this.target = target;
            _start = start;
            _end = end;
            _duration = duration;
            _setter = setter;
            GTween.active.Add(this);
            Player.EachFrame(Step);
        }

        public GTweener SetDelay(float value) { _delay = value; return this; }
        public GTweener SetEase(EaseType value) { _ease = value; return this; }
        public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }

        bool Step()
        {
            if (_done) return false;
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed < _delay) return true;
            float t = _duration <= 0 ? 1 : Math.Min(1, (_elapsed - _delay) / _duration);
            Apply(t);
            if (t < 1) return true;
            End(true);
            return false;
        }

        void Apply(float t)
        {
            float e = _ease == EaseType.QuadOut ? t * (2 - t) : t;
            _setter(_start + (_end - _start) * e);
        }

        void End(bool callback)
        {
            _done = true;
            GTween.active.Remove(this);
            if (callback) _onComplete?.Invoke();
        }

        // Stops the tween; with complete, jumps to the end value and calls OnComplete.
        public void Kill(bool complete)
        {
            if (_done) return;
            if (complete) Apply(1);
            End(complete);
        }
    }
}
