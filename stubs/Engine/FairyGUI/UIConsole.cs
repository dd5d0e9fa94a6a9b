// Stand-in for FairyGUI: the console's view of the UI tree (tree, click, type). Owned by the FairyGUI stand-in.
//
// tree: one line per visible object under GRoot (an invisible object and its children are skipped), two spaces per depth:
//   TYPE NAME ["text"] [controller=selectedIndex/pageCount ...] [[focus]]
//   e.g. `GButton StartBtn "开始" c1=0/2 [focus]`. NAME is `#N` (its index among the parent's children) for a list item and
//   for an object without a name. The text is the object's text (a component's is its "title" child's), newlines as \n.
// PATH (click, type): names from GRoot's children down, joined by '/' (`NoticePanel/notice/YesBtn`); a segment `#N` is the
//   N-th child (`MailPanel/list/#2`). The first name may also be a name that is unique among the visible objects
//   (`YesBtn`, `YesBtn/title`). Where names repeat, visible objects are preferred; if still several, the path is ambiguous.
// click: refused when the object or an ancestor is invisible or not touchable; else onClick of the object and then of each
//   ancestor, as a touch bubbles.
// type: the object is a GTextInput or a component whose "title" child is one; it takes the focus, gets the text, and fires
//   onChanged.
using System;
using System.Collections.Generic;
using System.Text;

namespace FairyGUI
{
    public static class UIConsole
    {
        // Set by the program: the object that has the remote's focus, marked [focus] by tree.
        public static Func<GObject> Focus;

        public static string Tree()
        {
            StringBuilder sb = new StringBuilder();
            GObject focus = Focus?.Invoke();
            foreach (GObject o in GRoot.inst.GetChildren()) Print(sb, o, 0, focus);
            return sb.ToString();
        }

        static void Print(StringBuilder sb, GObject o, int depth, GObject focus)
        {
            if (!o.internalVisible) return;
            sb.Append(' ', depth * 2).Append(o.GetType().Name).Append(' ').Append(Label(o));
            string text = o is GTextField tf ? tf.displayText : o.text;
            if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (o is GComponent c)
                foreach (Controller ctl in c.controllers) sb.Append(' ').Append(ctl.name).Append('=').Append(ctl.selectedIndex).Append('/').Append(ctl.pageCount);
            if (focus != null && o == focus) sb.Append(" [focus]");
            sb.Append('\n');
            if (o is GComponent com)
                foreach (GObject child in com.GetChildren()) Print(sb, child, depth + 1, focus);
        }

        static string Label(GObject o)
        {
            return o.parent is GList || o.name.Length == 0 ? "#" + o.parent?.GetChildIndex(o) : o.name;
        }

        public static string Click(string path)
        {
            GObject o = Find(path, out string error);
            if (o == null) return error;
            error = CheckReachable(o, path);
            if (error != null) return error;
            o.DispatchClick();
            return "";
        }

        public static string Type(string path, string text)
        {
            GObject o = Find(path, out string error);
            if (o == null) return error;
            GTextInput input = o as GTextInput ?? (o as GComponent)?.GetChild("title") as GTextInput;
            if (input == null) return "error: " + path + " is not a text input";
            error = CheckReachable(input, path);
            if (error != null) return error;
            input.RequestFocus();
            input.text = text;
            input.Peek("onChanged")?.Call();
            return "";
        }

        static string CheckReachable(GObject o, string path)
        {
            for (GObject p = o; p != null; p = p.parent)
            {
                if (!p.internalVisible) return "error: " + path + " is not visible" + (p == o ? "" : " (" + Label(p) + " is hidden)");
                if (!p.touchable) return "error: " + path + " is not touchable" + (p == o ? "" : " (" + Label(p) + " is not)");
            }
            return null;
        }

        static GObject Find(string path, out string error)
        {
            string[] segs = path.Trim().Split('/', StringSplitOptions.RemoveEmptyEntries);
            error = null;
            if (segs.Length == 0)
            {
                error = "error: empty path";
                return null;
            }
            List<GObject> found = Match(GRoot.inst, segs[0]);
            if (found.Count == 0)
            {
                List<GObject> all = new List<GObject>();
                Collect(GRoot.inst, segs[0], all);
                found = all.FindAll(Shown);
                if (found.Count == 0) found = all;
            }
            GObject cur = Pick(found, segs[0], ref error);
            for (int i = 1; i < segs.Length && cur != null; i++)
            {
                if (!(cur is GComponent com))
                {
                    error = "error: " + string.Join("/", segs, 0, i) + " has no children";
                    return null;
                }
                cur = Pick(Match(com, segs[i]), string.Join("/", segs, 0, i + 1), ref error);
            }
            return cur;
        }

        static List<GObject> Match(GComponent parent, string seg)
        {
            if (seg.StartsWith("#") && int.TryParse(seg.Substring(1), out int n))
                return n >= 0 && n < parent.numChildren ? new List<GObject> { parent.GetChildAt(n) } : new List<GObject>();
            return new List<GObject>(Array.FindAll(parent.GetChildren(), c => c.name == seg));
        }

        static void Collect(GComponent parent, string name, List<GObject> into)
        {
            foreach (GObject c in parent.GetChildren())
            {
                if (c.name == name) into.Add(c);
                if (c is GComponent com) Collect(com, name, into);
            }
        }

        static GObject Pick(List<GObject> found, string path, ref string error)
        {
            if (found.Count > 1)
            {
                List<GObject> shown = found.FindAll(Shown);
                if (shown.Count > 0) found = shown;
            }
            if (found.Count == 1) return found[0];
            error = found.Count == 0 ? "error: " + path + " not found" : "error: " + path + " is ambiguous (" + found.Count + " objects)";
            return null;
        }

        // Visible with all its ancestors, and under GRoot.
        static bool Shown(GObject o)
        {
            for (; o != null; o = o.parent)
            {
                if (!o.internalVisible) return false;
                if (o is GRoot) return true;
            }
            return false;
        }
    }
}
