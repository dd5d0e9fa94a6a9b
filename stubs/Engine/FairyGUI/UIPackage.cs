// Stand-in for FairyGUI (UIPackage, PackageItem, UIObjectFactory, Utils.XML): builds views from Resources/ui/<package>.xml.
//
// View format (one file per package, any root element; its children are the package's items):
//   <package>
//     <component name="Panel" size="1136,640">      an item; its tag gives the class CreateObject makes (component, button, list, ...)
//       <controller name="c1" pages="3"/>          pages="N" (pages named "0".."N-1") or pages="a,b,c"
//       <transition name="open" time="0.3"/>        plays `time` seconds (default 0)
//       <button name="OkBtn" title="OK"/>
//       <text name="label" text="..."/>  <richtext/>  <input name="age"/>
//       <component name="notice" src="Notice"/>    child built from item Notice of this package, or src="ui://pkg/Item"
//       <component name="box"> ...children... </component>   inline children (with or without src)
//       <list name="n22" item="MailItem"/>          defaultItem: the url the game makes its items from
//       <loader name="icon"/> <graph name="fx"/> <image name="bg"/> <movieclip name="LvUp" time="1"/>
//       <progress/> <group name="g"/>              a child joins a group with group="g"
//       <button name="b"><gearDisplay controller="c1" pages="0,2"/></button>   shown only on those pages of c1
//     </component>
//     <image name="hero01"/>                         an image item (GetItemByURL("ui://pkg/hero01") finds it)
//     <sound name="btn1"/>                           a sound item: GetItemAsset gives a NAudioClip
//   </package>
// Attributes of any object: name, text (title for buttons), icon (url for loaders), visible="false", xy="x,y", size="w,h",
// group; item for lists (and for a FairyBook: its page component). A <component src="X"/> child takes the class of item X's
// tag (so it is a GButton when X is a <button>); any other tag wins over the item's. An object made from an item is named
// after it unless the view names it. A component's text and icon go to its "title" and "icon" children when it has them.
// An image's fillAmount (0 to 1) starts at the view's fillAmount, else 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class PackageItem
    {
        public UIPackage owner { get; internal set; }
        public string name { get; internal set; }
        public string url { get { return "ui://" + owner.name + "/" + name; } }
        internal XElement xml;
        internal object asset;
    }

    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        readonly Dictionary<string, PackageItem> items = new Dictionary<string, PackageItem>();

        public string name { get; private set; }

        public static UIPackage AddPackage(string descFilePath)
        {
            string name = Path.GetFileName(descFilePath);
            if (packages.TryGetValue(name, out UIPackage pkg)) return pkg;
            TextAsset asset = Resources.Load<TextAsset>(descFilePath);
            if (asset == null) throw new Exception("FairyGUI: Cannot load ui package in '" + descFilePath + "'");
            pkg = new UIPackage { name = name };
            foreach (XElement e in XElement.Parse(asset.text).Elements())
            {
                string itemName = (string)e.Attribute("name") ?? throw new Exception("FairyGUI: an item of " + descFilePath + " has no name");
                pkg.items[itemName] = new PackageItem { owner = pkg, name = itemName, xml = e };
            }
            packages[name] = pkg;
            return pkg;
        }

        public static void RemovePackage(string packageIdOrName)
        {
            if (!packages.Remove(Path.GetFileName(packageIdOrName)))
                throw new Exception("FairyGUI: '" + packageIdOrName + "' is not a valid package id or name.");
        }

        public static void RemoveAllPackages() { packages.Clear(); }

        public static UIPackage GetByName(string name) { return packages.TryGetValue(name, out UIPackage p) ? p : null; }

        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            if (pkg == null)
            {
                Debug.LogError("FairyGUI: package not found - " + pkgName);
                return null;
            }
            return pkg.CreateObject(resName);
        }

        public GObject CreateObject(string resName)
        {
            if (!items.TryGetValue(resName, out PackageItem item))
            {
                Debug.LogError("FairyGUI: resource not found - " + resName + " in " + name);
                return null;
            }
            return Build(item, null, this);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            PackageItem item = GetItemByURL(url);
            if (item == null)
            {
                Debug.LogError("FairyGUI: resource not found - " + url);
                return null;
            }
            return Build(item, null, item.owner);
        }

        public static PackageItem GetItemByURL(string url)
        {
            if (url == null || !url.StartsWith("ui://")) return null;
            int slash = url.IndexOf('/', 5);
            if (slash < 0) return null;
            return GetByName(url.Substring(5, slash - 5))?.GetItem(url.Substring(slash + 1));
        }

        public PackageItem GetItem(string itemName) { return items.TryGetValue(itemName, out PackageItem i) ? i : null; }

        // A <sound> item gives a NAudioClip (with a blank AudioClip); other items have no asset.
        public static object GetItemAsset(string pkgName, string resName)
        {
            PackageItem item = GetByName(pkgName)?.GetItem(resName);
            if (item == null || item.xml.Name.LocalName != "sound") return null;
            return item.asset ?? (item.asset = new NAudioClip(new AudioClip { name = resName }));
        }

        // An item given by src: "Name" in pkg, or "ui://package/Name".
        static PackageItem Resolve(string src, UIPackage pkg)
        {
            PackageItem item = src.StartsWith("ui://") ? GetItemByURL(src) : pkg.GetItem(src);
            if (item == null) throw new Exception("FairyGUI: '" + src + "' not found (from package " + pkg.name + ")");
            return item;
        }

        // Makes an object of item (its view), of the instance element inst, or both (inst's tag and attributes win).
        static GObject Build(PackageItem item, XElement inst, UIPackage pkg)
        {
            XElement def = item?.xml;
            string tag = inst == null || (inst.Name.LocalName == "component" && def != null) ? def.Name.LocalName : inst.Name.LocalName;
            GObject obj = UIObjectFactory.NewObject(item, tag);
            obj.packageItem = item;
            if (item != null) obj.name = item.name;
            if (obj is GComponent com)
            {
                if (def != null) BuildChildren(com, def, item.owner);
                if (inst != null) BuildChildren(com, inst, pkg);
            }
            if (def != null) Apply(obj, def, item.owner);
            if (inst != null) Apply(obj, inst, pkg);
            obj.displayObject.name = obj.name.Length > 0 ? obj.name : tag;
            if (obj is GComponent c) c.ConstructFromXML(new XML(def ?? inst));
            return obj;
        }

        static void BuildChildren(GComponent com, XElement parent, UIPackage pkg)
        {
            foreach (XElement e in parent.Elements())
            {
                string tag = e.Name.LocalName, name = (string)e.Attribute("name") ?? "";
                if (tag == "controller")
                {
                    string pages = (string)e.Attribute("pages") ?? "0";
                    List<string> names = new List<string>();
                    if (int.TryParse(pages, out int n)) for (int i = 0; i < n; i++) names.Add(i.ToString());
                    else names.AddRange(pages.Split(','));
                    com.AddController(new Controller(name, names));
                }
                else if (tag == "transition")
                    com.transitions.Add(new Transition(name, Float((string)e.Attribute("time"))));
                else if (tag != "gearDisplay")
                {
                    string src = (string)e.Attribute("src");
                    GObject child = com.AddChild(Build(src == null ? null : Resolve(src, pkg), e, pkg));
                    XElement gear = e.Element("gearDisplay");
                    if (gear != null)
                    {
                        child.gearDisplay = new GearDisplay(com.GetController((string)gear.Attribute("controller")), ((string)gear.Attribute("pages")).Split(','));
                        child.displayObject.visible = child.internalVisible;
                    }
                }
            }
            foreach (XElement e in parent.Elements())
            {
                string g = (string)e.Attribute("group");
                if (g != null) com.GetChild((string)e.Attribute("name") ?? "").group = com.GetChild(g) as GGroup;
            }
        }

        static void Apply(GObject obj, XElement e, UIPackage pkg)
        {
            foreach (XAttribute a in e.Attributes())
            {
                string v = a.Value;
                switch (a.Name.LocalName)
                {
                    case "name": obj.name = v; break;
                    case "text": case "title": obj.text = v; break;
                    case "icon": case "url": obj.icon = v; break;
                    case "visible": obj.visible = v != "false" && v != "0"; break;
                    case "xy": { float[] p = Pair(v); obj.SetPosition(p[0], p[1], 0); break; }
                    case "size": { float[] p = Pair(v); obj.SetSize(p[0], p[1]); break; }
                    case "time": if (obj is GMovieClip mc) mc.cycleTime = Float(v); break;
                    case "fillAmount": if (obj is GImage img) img.fillAmount = Float(v); break;
                    case "item": if (obj is GList list) list.defaultItem = Resolve(v, pkg).url; break;
                }
            }
        }

        static float Float(string s) { return s == null ? 0 : float.Parse(s, CultureInfo.InvariantCulture); }
        static float[] Pair(string s) { string[] p = s.Split(','); return new[] { Float(p[0]), Float(p[1]) }; }
    }

    public static class UIObjectFactory
    {
        static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();

        // Objects made from the item at url are of type (a GComponent subclass of the project).
        public static void SetPackageItemExtension(string url, Type type) { extensions[url] = type; }

        internal static GObject NewObject(PackageItem item, string tag)
        {
            if (item != null && extensions.TryGetValue(item.url, out Type t)) return (GObject)Activator.CreateInstance(t, true);
            switch (tag)
            {
                case "component": return new GComponent();
                case "button": return new GButton();
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                case "list": return new GList();
                case "loader": return new GLoader();
                case "graph": return new GGraph();
                case "image": return new GImage();
                case "movieclip": return new GMovieClip();
                case "progress": return new GProgressBar();
                case "group": return new GGroup();
                default: throw new Exception("FairyGUI: no object for <" + tag + "> (item " + item?.url + ")");
            }
        }
    }
}

namespace FairyGUI.Utils
{
    // An element of a view, handed to ConstructFromXML.
    public class XML
    {
        readonly XElement element;
        internal XML(XElement element) { this.element = element; }
        public string GetAttribute(string attrName) { return (string)element.Attribute(attrName); }
    }
}
