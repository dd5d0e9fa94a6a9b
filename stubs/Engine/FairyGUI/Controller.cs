// Stand-in for FairyGUI (Controller, Transition, GTween/GTweener): page state and timed effects on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    // Pages come from the view: pages="3" (named "0","1","2") or pages="up,down". Nothing is geared to them.
    public class Controller : EventDispatcher
    {
        public string name;
        public GComponent parent { get; internal set; }
        readonly List<string> _pages;
        int _selectedIndex, _previousIndex = -1;

        public Controller(string name, List<string> pages)
        {
            this.name = name;
            _pages = pages;
            _selectedIndex = pages.Count > 0 ? 0 : -1;
        }

        public EventListener onChanged { get { return On("onChanged"); } }
        public int pageCount { get { return _pages.Count; } }
        public int previsousIndex { get { return _previousIndex; } }

        // Fires onChanged when the page changes.
        public int selectedIndex
        {
            get { return _selectedIndex; }
            set { if (Select(value)) Peek("onChanged")?.Call(); }
        }

        // Changes the page without onChanged.
        public void SetSelectedIndex(int value) { Select(value); }

        public string selectedPage
        {
            get { return _selectedIndex < 0 ? null : _pages[_selectedIndex]; }
            set { selectedIndex = Math.Max(0, _pages.IndexOf(value)); }
        }

        bool Select(int value)
        {
            if (value < -1 || value >= _pages.Count)
                throw new ArgumentOutOfRangeException(nameof(value), "Controller '" + name + "' of '" + parent?.name + "' has " + _pages.Count + " pages, not index " + value);
            if (value == _selectedIndex) return false;
            _previousIndex = _selectedIndex;
            _selectedIndex = value;
            return true;
        }
    }

    // Plays for the view's `time` (times repeats, after delay) on the player loop, then calls back. Nothing is animated.
    // Unscaled time unless ignoreEngineTimeScale is set to false, so a Time.timeScale of 0 (waiting for the server,
    // a lost connection) doesn't freeze the panels' open and close transitions.
    public class Transition
    {
        public string name { get; }
        public GComponent owner { get; }
        public bool invalidateBatchingEveryFrame;
        public bool ignoreEngineTimeScale { get; set; } = true;
        public float totalDuration { get; }
        public bool playing { get; private set; }
        PlayCompleteCallback _onComplete;
        int _run;

        public Transition(GComponent owner, string name, float time)
        {
            this.owner = owner;
            this.name = name;
            totalDuration = time;
        }

        public void Play() { Play(1, 0, null); }
        public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
        public void Play(int times, float delay, PlayCompleteCallback onComplete) { Start(times, delay, onComplete); }
        public void PlayReverse() { Play(1, 0, null); }
        public void PlayReverse(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
        public void PlayReverse(int times, float delay, PlayCompleteCallback onComplete) { Start(times, delay, onComplete); }

        // Playing again restarts; the earlier callback is dropped. times <= 0 repeats until Stop.
        void Start(int times, float delay, PlayCompleteCallback onComplete)
        {
            int run = ++_run;
            playing = true;
            _onComplete = onComplete;
            float elapsed = 0, total = delay + totalDuration * times;
            Ticker.Add(() =>
            {
                if (run != _run) return false;
                elapsed += Ticker.Delta(ignoreEngineTimeScale);
                if (times <= 0 || elapsed < total) return true;
                Finish(true);
                return false;
            });
        }

        public void Stop() { Stop(true, false); }

        public void Stop(bool setToComplete, bool processCallback)
        {
            if (playing) Finish(processCallback);
        }

        void Finish(bool processCallback)
        {
            _run++;
            playing = false;
            PlayCompleteCallback callback = _onComplete;
            _onComplete = null;
            if (processCallback) callback?.Invoke();
        }
    }

    public enum EaseType { Linear, QuadIn, QuadOut, QuadInOut }

    public delegate void GTweenCallback();

    public static class GTween
    {
        internal static readonly List<GTweener> active = new List<GTweener>();

        public static void Kill(object target) { Kill(target, false); }
        public static void Kill(object target, bool complete)
        {
            foreach (GTweener t in active.ToArray()) if (t.target == target) t.Kill(complete);
        }
    }

    // Moves one value from its start to endValue over duration (after delay) on the player loop; unscaled time by default.
    public class GTweener
    {
        internal object target;
        readonly float _start, _end, _duration;
        readonly Action<float> _setter;
        float _delay, _elapsed;
        EaseType _ease = EaseType.QuadOut;
        bool _ignoreTimeScale = true, _done;
        GTweenCallback _onComplete;

        internal GTweener(object target, float start, float end, float duration, Action<float> setter)
        {
            this.target = target;
            _start = start;
            _end = end;
            _duration = duration;
            _setter = setter;
            GTween.active.Add(this);
            Ticker.Add(Step);
        }

        public GTweener SetDelay(float value) { _delay = value; return this; }
        public GTweener SetEase(EaseType value) { _ease = value; return this; }
        public GTweener SetIgnoreEngineTimeScale(bool value) { _ignoreTimeScale = value; return this; }
        public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }

        bool Step()
        {
            if (_done) return false;
            _elapsed += Ticker.Delta(_ignoreTimeScale);
            if (_elapsed < _delay) return true;
            float t = _duration <= 0 ? 1 : Math.Min(1, (_elapsed - _delay) / _duration);
            Apply(t);
            if (t < 1) return true;
            End(true);
            return false;
        }

        void Apply(float t)
        {
            float e = _ease == EaseType.QuadIn ? t * t : _ease == EaseType.QuadOut ? t * (2 - t)
                : _ease == EaseType.QuadInOut ? (t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t) : t;
            _setter(_start + (_end - _start) * e);
        }

        void End(bool callback)
        {
            _done = true;
            GTween.active.Remove(this);
            if (callback) _onComplete?.Invoke();
        }

        // Stops the tween; with complete, jumps to the end value and calls OnComplete.
        public void Kill(bool complete = false)
        {
            if (_done) return;
            if (complete) Apply(1);
            End(complete);
        }
    }
}
