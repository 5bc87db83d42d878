// Stand-in for the Android resource system (aapt's tables): ids from the app's Resource class, values from Resources/values/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Host
{
    /// <summary>The app's resources: the Resource class named by [assembly: ResourceDesigner(…, IsApplication = true)],
    /// Resources/ and Assets/ beside the app assembly. Names are "type/name" ("layout/activity_login", "id/username");
    /// framework ids (Android.Resource) are "android:type/name" ("android:id/home", "android:layout/simple_list_item_1").</summary>
    public static class AppResources
    {
        static Assembly _app;
        static Dictionary<int, string> _names;
        static Dictionary<string, int> _ids;
        static Dictionary<string, string> _strings;
        static Dictionary<string, string> _colors;

        /// <summary>The app assembly (set by the device at start; else found among the loaded assemblies).</summary>
        public static Assembly App
        {
            get => _app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => Designer(a) != null);
            set { _app = value; _names = null; _ids = null; _strings = null; _colors = null; }
        }

        /// <summary>Folder holding Resources/ and Assets/.</summary>
        public static string Root => App != null && App.Location.Length > 0 ? Path.GetDirectoryName(App.Location) : AppContext.BaseDirectory;

        static ResourceDesignerAttribute Designer(Assembly a) =>
            a.IsDynamic ? null : a.GetCustomAttributes<ResourceDesignerAttribute>().FirstOrDefault(d => d.IsApplication);

        static void LoadIds()
        {
            if (_names != null) return;
            var names = new Dictionary<int, string>();
            var ids = new Dictionary<string, int>();
            void Add(Type resource, string prefix)
            {
                if (resource == null) return;
                foreach (var nested in resource.GetNestedTypes())
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        string name = prefix + nested.Name.ToLowerInvariant() + "/" + (prefix.Length == 0 ? f.Name : Framework(f.Name));
                        int id = (int)f.GetValue(null);
                        names.TryAdd(id, name);
                        ids.TryAdd(name, id);
                    }
            }
            Add(typeof(Android.Resource), "android:");
            var d = App == null ? null : Designer(App);
            if (d != null) Add(App.GetType(d.FullName), "");
            _ids = ids;
            _names = names;
        }

        // Framework resource names as aapt knows them (Android.Resource field → android:type/name).
        static string Framework(string field) => field switch
        {
            "SimpleListItem1" => "simple_list_item_1",
            _ => System.Text.RegularExpressions.Regex.Replace(field, "(?<=[a-z])([A-Z])", "_$1").ToLowerInvariant(),
        };

        /// <summary>"type/name" of a resource id, or null.</summary>
        public static string NameOf(int id) { LoadIds(); return _names.TryGetValue(id, out var n) ? n : null; }

        /// <summary>The id of a resource ("layout", "activity_login"); type "android:id" etc. for framework ids; 0 if none.</summary>
        public static int IdOf(string type, string name) { LoadIds(); return _ids.TryGetValue(type + "/" + name, out var id) ? id : 0; }

        static void LoadValues()
        {
            if (_strings != null) return;
            var strings = new Dictionary<string, string>();
            var colors = new Dictionary<string, string>();
            var dir = Path.Combine(Root, "Resources", "values");
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        if (e.Name.LocalName == "string") strings[name] = Unescape(e.Value);
                        else if (e.Name.LocalName == "color") colors[name] = e.Value.Trim();
                    }
            _colors = colors;
            _strings = strings;
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[^1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }

        static string NameAfter(int id, string type)
        {
            var n = NameOf(id);
            if (n == null || !n.StartsWith(type + "/")) throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return n.Substring(type.Length + 1);
        }

        /// <summary>The text of a string resource (Resources.NotFoundException if unknown).</summary>
        public static string GetString(int id) => String(NameAfter(id, "string"))
            ?? throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));

        /// <summary>The text of the string resource of that name, or null.</summary>
        public static string String(string name) { LoadValues(); return _strings.TryGetValue(name, out var s) ? Resolve(s) : null; }

        /// <summary>A colour resource as ARGB.</summary>
        public static int GetColor(int id) => Color(NameAfter(id, "color"));

        /// <summary>The colour resource of that name as ARGB (Resources.NotFoundException if unknown).</summary>
        public static int Color(string name)
        {
            LoadValues();
            if (!_colors.TryGetValue(name, out var v)) throw new Android.Content.Res.Resources.NotFoundException("Color " + name);
            return ParseColor(v);
        }

        /// <summary>"#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB" or "@color/x" as ARGB.</summary>
        public static int ParseColor(string value)
        {
            if (value.StartsWith("@color/")) return Color(value.Substring(7));
            var h = value.TrimStart('#');
            if (h.Length <= 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6) h = "ff" + h;
            return unchecked((int)uint.Parse(h, NumberStyles.HexNumber));
        }

        /// <summary>A layout attribute value: "@string/x" → its text, "@color/x" → "#aarrggbb", anything else as written.</summary>
        public static string Resolve(string value)
        {
            if (value == null) return null;
            if (value.StartsWith("@string/")) return String(value.Substring(8)) ?? value;
            if (value.StartsWith("@color/")) return "#" + Color(value.Substring(7)).ToString("x8");
            return value;
        }

        /// <summary>Full path of an XML resource file, e.g. Xml("layout", "activity_login").</summary>
        public static string Xml(string type, string name) => Path.Combine(Root, "Resources", type, name + ".xml");
    }
}
