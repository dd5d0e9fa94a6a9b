// Stand-in for FairyGUI (GObject, GComponent, GRoot): the UI tree, each node backed by a GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class GObject : EventDispatcher
    {
        public string name = "";
        public GComponent parent { get; private set; }
        public PackageItem packageItem { get; internal set; }
        public DisplayObject displayObject { get; protected set; }
        GGroup _group;
        public GGroup group { get { return _group; } set { _group = value; displayObject.visible = internalVisible; } }
        public bool isDisposed { get; private set; }
        public bool focusable { get; set; }
        public bool fairyBatching { get; set; }

        float _x, _y, _z, _width, _height, _scaleX = 1, _scaleY = 1, _pivotX, _pivotY, _alpha = 1;
        bool _visible = true, _touchable = true, _grayed, _pivotAsAnchor;
        int _sortingOrder;
        string _text, _icon;
        internal bool explicitSize;

        public GObject()
        {
            displayObject = new DisplayObject(GetType().Name);
            displayObject.gOwner = this;
        }

        public EventListener onClick { get { return On("onClick"); } }
        public EventListener onPositionChanged { get { return On("onPositionChanged"); } }
        public EventListener onFocusIn { get { return On("onFocusIn"); } }
        public EventListener onFocusOut { get { return On("onFocusOut"); } }

        public virtual string text { get { return _text; } set { _text = value; } }
        public virtual string icon { get { return _icon; } set { _icon = value; } }

        public float x { get { return _x; } set { SetPosition(value, _y, _z); } }
        public float y { get { return _y; } set { SetPosition(_x, value, _z); } }
        public Vector3 position { get { return new Vector3(_x, _y, _z); } set { SetPosition(value.x, value.y, value.z); } }

        public void SetPosition(float xv, float yv, float zv)
        {
            if (_x == xv && _y == yv && _z == zv) return;
            _x = xv; _y = yv; _z = zv;
            Peek("onPositionChanged")?.Call();
        }

        public float width { get { return _width; } set { SetSize(value, _height); } }
        public float height { get { return _height; } set { SetSize(_width, value); } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { SetSize(value.x, value.y); } }
        public float actualWidth { get { return _width * Math.Abs(_scaleX); } }
        public float actualHeight { get { return _height * Math.Abs(_scaleY); } }
        public void SetSize(float wv, float hv) { explicitSize = true; SetSizeCore(wv, hv); }

        internal void SetSizeCore(float wv, float hv)
        {
            _width = wv; _height = hv;
        }

        public void MakeFullScreen() { SetSize(GRoot.inst.width, GRoot.inst.height); }

        /// <summary>
        /// Scale here, like rotationY, alpha, touchable and grayed below, is only kept in a field
        /// and read back (scale also by the coordinate math); unlike FairyGUI, which applies these
        /// to the display object, nothing here changes the backing GameObject.
        /// </summary>
        public float scaleX { get { return _scaleX; } set { _scaleX = value; } }
        public float scaleY { get { return _scaleY; } set { _scaleY = value; } }
        public Vector2 scale { get { return new Vector2(_scaleX, _scaleY); } set { _scaleX = value.x; _scaleY = value.y; } }

        public Vector2 pivot { get { return new Vector2(_pivotX, _pivotY); } set { _pivotX = value.x; _pivotY = value.y; } }
        public bool pivotAsAnchor { get { return _pivotAsAnchor; } set { _pivotAsAnchor = value; } }
        public void SetPivot(float xv, float yv) { SetPivot(xv, yv, false); }
        public void SetPivot(float xv, float yv, bool asAnchor) { _pivotX = xv; _pivotY = yv; _pivotAsAnchor = asAnchor; }

        public float rotationY { get; set; }
        public float alpha { get { return _alpha; } set { _alpha = value; } }

        public bool visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                displayObject.visible = internalVisible;
                if (this is GGroup && parent != null)
                    foreach (GObject c in parent.GetChildren())
                        if (c.group == this) c.displayObject.visible = c.internalVisible;
            }
        }

        // Shown on the pages of its display gear, if it has one.
        internal GearDisplay gearDisplay;

        // Shown: visible itself, on a page of its display gear and, as in FairyGUI, its group too.
        internal bool internalVisible { get { return _visible && (gearDisplay == null || gearDisplay.connected) && (_group == null || _group.internalVisible); } }

        public bool touchable { get { return _touchable; } set { _touchable = value; } }
        public bool grayed { get { return _grayed; } set { _grayed = value; } }

        // Children of a component are kept in ascending sortingOrder (stable), so a higher order draws above.
        public int sortingOrder
        {
            get { return _sortingOrder; }
            set
            {
                if (_sortingOrder == value) return;
                _sortingOrder = value;
                parent?.SortChildren();
            }
        }

        public void RequestFocus() { Stage.inst.SetFocus(this); }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GTextInput asTextInput { get { return this as GTextInput; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GImage asImage { get { return this as GImage; } }
        public GMovieClip asMovieClip { get { return this as GMovieClip; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GList asList { get { return this as GList; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }

        public GTweener TweenMoveX(float endValue, float duration) { return new GTweener(this, _x, endValue, duration, v => x = v); }
        public GTweener TweenMoveY(float endValue, float duration) { return new GTweener(this, _y, endValue, duration, v => y = v); }

        // Local point → parent point: position (top-left, or the pivot if pivotAsAnchor), scale around the pivot; rotation ignored.
        Vector2 ToParent(Vector2 p)
        {
            float px = _pivotX * _width, py = _pivotY * _height;
            float ox = _x - (_pivotAsAnchor ? px : 0), oy = _y - (_pivotAsAnchor ? py : 0);
            return new Vector2(ox + px + (p.x - px) * _scaleX, oy + py + (p.y - py) * _scaleY);
        }

        Vector2 FromParent(Vector2 p)
        {
            float px = _pivotX * _width, py = _pivotY * _height;
            float ox = _x - (_pivotAsAnchor ? px : 0), oy = _y - (_pivotAsAnchor ? py : 0);
            return new Vector2(_scaleX == 0 ? px : (p.x - ox - px) / _scaleX + px, _scaleY == 0 ? py : (p.y - oy - py) / _scaleY + py);
        }

        // The root has no offset or scale, so root, global and screen coordinates are the same.
        public Vector2 LocalToRoot(Vector2 pt, GRoot r) { return LocalToGlobal(pt); }

        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null && !(o is GRoot); o = o.parent) pt = o.ToParent(pt);
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            List<GObject> chain = new List<GObject>();
            for (GObject o = this; o != null && !(o is GRoot); o = o.parent) chain.Add(o);
            for (int i = chain.Count - 1; i >= 0; i--) pt = chain[i].FromParent(pt);
            return pt;
        }

        public void RemoveFromParent() { parent?.RemoveChild(this); }

        internal void SetParent(GComponent p)
        {
            parent = p;
            if (displayObject.isDisposed) return;
            displayObject.gameObject.transform.parent = p == null || p.displayObject.isDisposed ? null : p.displayObject.gameObject.transform;
        }

        // The display object of a GGraph is replaced by SetNativeObject.
        internal void ReplaceDisplayObject(DisplayObject obj)
        {
            DisplayObject old = displayObject;
            displayObject = obj;
            obj.gOwner = this;
            obj.visible = internalVisible;
            SetParent(parent);
            if (old != obj && old != null) old.Dispose();
        }

        // A click as a touch gives it: onClick of the object, then of each ancestor (bubbling) until one stops it.
        internal void DispatchClick()
        {
            EventContext context = new EventContext();
            for (GObject o = this; o != null && !context.stopped; o = o.parent) o.Peek("onClick")?.Call(context);
        }

        public virtual void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            RemoveFromParent();
            GTween.Kill(this);
            if (Stage.inst.focus == displayObject) Stage.inst.SetFocus(null);
            displayObject.Dispose();
        }
    }

    public class GComponent : GObject
    {
        List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> controllers = new List<Controller>();
        internal readonly List<Transition> transitions = new List<Transition>();
        ScrollPane _scrollPane;

        // A component shows its "title" child's text and its "icon" child's icon, as FairyGUI's label and button do.
        public override string text
        {
            get { GObject t = GetChild("title"); return t != null ? t.text : base.text; }
            set { GObject t = GetChild("title"); if (t != null) t.text = value; else base.text = value; }
        }

        public override string icon
        {
            get { GObject t = GetChild("icon"); return t != null ? t.icon : base.icon; }
            set { GObject t = GetChild("icon"); if (t != null) t.icon = value; else base.icon = value; }
        }

        public int numChildren { get { return _children.Count; } }
        public ScrollPane scrollPane { get { return _scrollPane ?? (_scrollPane = new ScrollPane(this)); } }

        public GObject AddChild(GObject child) { return AddChildAt(child, _children.Count); }

        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            // An index out of range is clamped here (99 with three children inserts at 3), whereas
            // FairyGUI throws for an index outside 0 to numChildren.
            _children.Insert(Math.Clamp(index, 0, _children.Count), child);
            child.SetParent(this);
            if (!child.displayObject.isDisposed && child.name.Length > 0) child.displayObject.name = child.name;
            SortChildren();
            return child;
        }

        internal void SortChildren() { _children = _children.OrderBy(c => c.sortingOrder).ToList(); ChildrenChanged(); }

        internal virtual void ChildrenChanged() { }

        public GObject RemoveChild(GObject child)
        {
            int i = _children.IndexOf(child);
            if (i >= 0) RemoveChildAt(i, false);
            return child;
        }

        public virtual GObject RemoveChildAt(int index, bool dispose)
        {
            GObject child = _children[index];
            _children.RemoveAt(index);
            child.SetParent(null);
            if (dispose) child.Dispose();
            ChildrenChanged();
            return child;
        }

        public void RemoveChildren() { RemoveChildren(0, -1, false); }

        public void RemoveChildren(int beginIndex, int endIndex, bool dispose = false)
        {
            if (endIndex < 0 || endIndex >= _children.Count) endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; i++) RemoveChildAt(beginIndex, dispose);
        }

        public GObject GetChild(string name) { return _children.Find(c => c.name == name); }
        public GObject GetChildAt(int index) { return _children[index]; }
        public int GetChildIndex(GObject child) { return _children.IndexOf(child); }
        public GObject[] GetChildren() { return _children.ToArray(); }

        public void SetChildIndex(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("Not a child of this container");
            _children.RemoveAt(old);
            _children.Insert(Math.Clamp(index, 0, _children.Count), child);
            SortChildren();
        }

        // As SetChildIndex, but index counts positions before the move (so moving down lands before the object at index).
        public int SetChildIndexBefore(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("Not a child of this container");
            if (old < index) index--;
            SetChildIndex(child, index);
            return _children.IndexOf(child);
        }

        public Controller GetController(string name) { return controllers.Find(c => c.name == name); }
        public Transition GetTransition(string name) { return transitions.Find(t => t.name == name); }

        internal void AddController(Controller c) { c.parent = this; controllers.Add(c); }

        // Called once the component's children are built from its view; project classes (BookPage, FairyBook) override it.
        public virtual void ConstructFromXML(XML xml)
        {
        }

        public override void Dispose()
        {
            if (isDisposed) return;
            foreach (Transition t in transitions) t.Stop(false, false);
            foreach (GObject c in _children.ToArray()) c.Dispose();
            base.Dispose();
        }
    }

    public class GRoot : GComponent
    {
        static GRoot _inst;

        // Made on first use; made again if the player destroyed its GameObject (Player.Reset).
        public static GRoot inst
        {
            get
            {
                if (_inst == null || _inst.displayObject.gameObject == null)
                {
                    _inst = new GRoot();
                    _inst.name = "GRoot";
                    _inst.displayObject.name = "GRoot";
                    // The root gets a fixed 1136×640 here, whereas FairyGUI sizes it from the
                    // screen and the content scale factor.
                    _inst.SetSize(1136, 640);
                }
                return _inst;
            }
        }

        // The root takes the design resolution as its size.
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY)
        {
            // Only the size is set here; FairyGUI instead derives a content scale factor from the
            // screen against this design resolution and sizes the root as the screen divided by
            // it, so here the root matches the design size whatever the screen is.
            SetSize(designResolutionX, designResolutionY);
        }
    }
}
