// Stand-in for FairyGUI (buttons, text, loaders, graphs, images, movie clips, groups, progress bars, lists, scroll panes).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace FairyGUI
{
    public class GButton : GComponent
    {
        public NAudioClip sound;
    }

    public class GTextField : GObject
    {
        const float CharWidth = 20, LineHeight = 24;
        string _text = "", _shown = "";
        Dictionary<string, string> _templateVars;

        public override string text { get { return _text; } set { _text = value ?? ""; Render(); } }

        // The text as drawn: {name=default} and {name} replaced by templateVars when those are set.
        public string displayText { get { return _shown; } }

        public Dictionary<string, string> templateVars { get { return _templateVars; } set { _templateVars = value; Render(); } }

        public GTextField SetVar(string name, string value)
        {
            if (_templateVars == null) _templateVars = new Dictionary<string, string>();
            _templateVars[name] = value;
            return this;
        }

        public void FlushVars() { Render(); }

        void Render()
        {
            _shown = _templateVars == null ? _text : Regex.Replace(_text, @"\{(\w+)(?:=([^}]*))?\}",
                m => _templateVars.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Groups[2].Value);
            if (!explicitSize)
            {
                int longest = 0;
                string[] lines = _shown.Split('\n');
                foreach (string l in lines) longest = Math.Max(longest, l.Length);
                SetSizeCore(longest * CharWidth, lines.Length * LineHeight);
            }
        }
    }

    public class GRichTextField : GTextField
    {
    }

    public class GTextInput : GTextField
    {
        public EventListener onChanged { get { return On("onChanged"); } }
    }

    public class GLoader : GObject
    {
        public string url { get { return base.icon; } set { base.icon = value; } }
    }

    public class GGraph : GObject
    {
        // Puts obj (usually a GoWrapper) in place of the graph's display object, disposing the old one.
        public void SetNativeObject(DisplayObject obj) { ReplaceDisplayObject(obj); }
    }

    public class GImage : GObject
    {
        public float fillAmount { get; set; } = 1;
    }

    // Plays for `time` seconds per cycle (from the view, default 1) on the player loop; onPlayEnd after the set number of cycles.
    public class GMovieClip : GObject
    {
        internal float cycleTime = 1;
        bool _playing = true;
        int _times, _run;
        float _elapsed;

        public EventListener onPlayEnd { get { return On("onPlayEnd"); } }

        public bool playing
        {
            get { return _playing; }
            set { if (_playing == value) return; _playing = value; if (value && _times > 0) Start(); }
        }

        public void SetPlaySettings(int start, int end, int times, int endAt)
        {
            _times = times;
            _run++;
            if (_playing && times > 0) Start();
        }

        void Start()
        {
            int run = ++_run;
            _elapsed = 0;
            Player.EachFrame(() =>
            {
                if (run != _run || !_playing || isDisposed) return false;
                _elapsed += Time.unscaledDeltaTime;
                if (_elapsed < cycleTime * _times) return true;
                _times = 0;
                onPlayEnd.Call();
                return false;
            });
        }
    }

    public class GGroup : GObject
    {
    }

    // Its title child shows the value as a percentage of 100 (FairyGUI's default title type and max; the game sets no other).
    public class GProgressBar : GComponent
    {
        double _value;

        public double value
        {
            get { return _value; }
            set
            {
                _value = value;
                GObject title = GetChild("title");
                if (title != null) title.text = Math.Floor(value) + "%";
            }
        }
    }

    // Items sit in one column; the game adds them as children, made from defaultItem (the view's `item`).
    public class GList : GComponent
    {
        public string defaultItem;
        public bool foldInvisibleItems;

        internal override void ChildrenChanged()
        {
            float y = 0;
            foreach (GObject c in GetChildren())
            {
                if (!c.visible && foldInvisibleItems) continue;
                c.y = y;
                y += c.height;
            }
        }

        public void ScrollToView(int index, bool ani) { ScrollToView(index, ani, false); }
        public void ScrollToView(int index, bool ani, bool setFirst) { scrollPane.ScrollToView(GetChildAt(index), ani, setFirst); }
    }

    // Scrolls by position only (nothing is drawn): the view is the owner's size, the content the children's bounds.
    // Animated scrolls (ani) take their end position at once.
    public class ScrollPane
    {
        const float ScrollStep = 25;
        readonly GComponent owner;
        public float TWEEN_TIME_GO = 0.5f;
        float _posX, _posY;

        internal ScrollPane(GComponent owner) { this.owner = owner; }

        public float viewWidth { get { return owner.width; } set { owner.width = value; } }
        public float viewHeight { get { return owner.height; } set { owner.height = value; } }

        public Vector2 _overlapSize { get { Vector2 b = Bounds(); return new Vector2(Math.Max(0, b.x - viewWidth), Math.Max(0, b.y - viewHeight)); } }

        Vector2 Bounds()
        {
            float w = 0, h = 0;
            bool fold = owner is GList l && l.foldInvisibleItems;
            foreach (GObject c in owner.GetChildren())
            {
                if (!c.visible && fold) continue;
                w = Math.Max(w, c.x + c.width);
                h = Math.Max(h, c.y + c.height);
            }
            return new Vector2(w, h);
        }

        public float posY { get { return _posY; } set { SetPosY(value, false); } }

        public void SetPosX(float value, bool ani) { Scroll(value, _posY); }
        public void SetPosY(float value, bool ani) { Scroll(_posX, value); }

        void Scroll(float xv, float yv)
        {
            Vector2 o = _overlapSize;
            _posX = Math.Clamp(xv, 0, o.x);
            _posY = Math.Clamp(yv, 0, o.y);
        }

        public void ScrollUp(float ratio, bool ani) { SetPosY(_posY - ScrollStep * ratio, ani); }
        public void ScrollDown(float ratio, bool ani) { SetPosY(_posY + ScrollStep * ratio, ani); }
        public void ScrollTop(bool ani = false) { SetPosY(0, ani); }

        // Brings obj into the view: to the top when setFirst, else by the least scroll.
        public void ScrollToView(GObject obj, bool ani = false, bool setFirst = false)
        {
            float top = obj.y, bottom = obj.y + obj.height;
            if (setFirst || top < _posY) SetPosY(top, ani);
            else if (bottom > _posY + viewHeight) SetPosY(bottom - viewHeight, ani);
        }
    }
}
