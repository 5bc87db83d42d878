// Stand-in for Android.Views.LayoutInflater: builds plain views from the app's Resources/layout/<name>.xml
// (element name → view class; <include>, <merge>; android:id, text, hint, visibility, checked, enabled, clickable).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static readonly Dictionary<string, XElement> _layouts = new Dictionary<string, XElement>();

        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            if (resource == Android.Resource.Layout.SimpleListItem1)
                return Attach(new TextView(Context) { Id = Android.Resource.Id.Text1 }, root, attachToRoot);
            var name = AppResources.NameOf(resource);
            if (name == null || !name.StartsWith("layout/")) throw new InflateException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
            var top = Load(name.Substring(7));
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(top, root);
                return root;
            }
            return Attach(Build(top), root, attachToRoot);
        }

        static View Attach(View view, ViewGroup root, bool attachToRoot)
        {
            // With attachToRoot false the root is ignored here, while Android still uses it to
            // give the view its layout parameters.
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        static XElement Load(string name)
        {
            lock (_layouts)
            {
                if (!_layouts.TryGetValue(name, out var e))
                    _layouts[name] = e = XDocument.Load(AppResources.Xml("layout", name)).Root;
                return e;
            }
        }

        void AddChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName != "include") { parent.AddView(Build(child)); continue; }
                var layout = (string)child.Attribute("layout") ?? throw new InflateException("<include /> without layout");
                var top = Load(layout.Substring(layout.IndexOf('/') + 1));
                if (top.Name.LocalName == "merge") { AddChildren(top, parent); continue; }
                var view = Build(top);
                var over = new XmlAttributeSet(child);
                // Only android:id and android:visibility on the include override the included root
                // here; Android also applies the include's layout_ attributes.
                if (over.GetAttributeValue(XmlAttributeSet.AndroidNs, "id") != null) view.Id = IdOf(over);
                if (over.AndroidAttr("visibility") is string vis) view.Visibility = Visibility(vis);
                parent.AddView(view);
            }
        }

        View Build(XElement element)
        {
            var attrs = new XmlAttributeSet(element);
            var view = Create(TypeOf(element.Name.LocalName), attrs);
            Apply(view, attrs);
            if (view is ViewGroup group) AddChildren(element, group);
            else if (element.HasElements) throw new InflateException(element.Name.LocalName + " cannot hold child views");
            return view;
        }

        View Create(Type type, IAttributeSet attrs)
        {
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { Context, attrs });
                var plain = type.GetConstructor(new[] { typeof(Context) })
                    ?? throw new InflateException("Error inflating class " + type.FullName + ": no (Context[, IAttributeSet]) constructor");
                return (View)plain.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e) { throw new InflateException("Error inflating class " + type.FullName + ": " + e.InnerException); }
        }

        /// <summary>Framework widgets by simple name; support/design widgets by Java name; the app's own views by
        /// full .NET name matched case-insensitively.</summary>
        static Type TypeOf(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out var t)) return t;
                var own = typeof(View).Assembly;
                if (!name.Contains('.'))
                    t = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => own.GetType(ns + name)).FirstOrDefault(x => x != null);
                else
                    t = own.GetType(string.Join(".", name.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))))
                        ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                            .FirstOrDefault(x => typeof(View).IsAssignableFrom(x) && string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase));
                if (t == null || !typeof(View).IsAssignableFrom(t) || t.IsAbstract) throw new InflateException("Error inflating class " + name);
                return _types[name] = t;
            }
        }

        static int IdOf(XmlAttributeSet attrs)
        {
            var v = attrs.GetAttributeValue(XmlAttributeSet.AndroidNs, "id"); // @+id/x, @id/x, @android:id/x
            var slash = v.IndexOf('/');
            var id = AppResources.IdOf(v.Contains("android:") ? "android:id" : "id", v.Substring(slash + 1));
            // An id name the resources do not define gives View.NoId here, while Android's build
            // step gives every @+id name its own id.
            return id == 0 ? View.NoId : id;
        }

        static ViewStates Visibility(string value) => value switch
        {
            "invisible" => ViewStates.Invisible,
            "gone" => ViewStates.Gone,
            _ => ViewStates.Visible,
        };

        static void Apply(View view, XmlAttributeSet attrs)
        {
            if (attrs.GetAttributeValue(XmlAttributeSet.AndroidNs, "id") != null) view.Id = IdOf(attrs);
            if (attrs.AndroidAttr("visibility") is string vis) view.Visibility = Visibility(vis);
            if (attrs.AndroidAttr("enabled") == "false") view.Enabled = false;
            if (attrs.AndroidAttr("clickable") is string click) view.Clickable = click == "true";
            if (view is TextView tv)
            {
                if (attrs.AndroidAttr("text") is string text) tv.Text = text;
                if (attrs.AndroidAttr("hint") is string hint) tv.Hint = hint;
            }
            if (view is CompoundButton cb && attrs.AndroidAttr("checked") == "true") cb.Checked = true;
        }
    }
}
