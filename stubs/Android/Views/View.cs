// Stand-in for Android.Views.View of Mono.Android: a plain in-memory view (id, parent, visibility, enabled, tag,
// focus, click events) that draws nothing; plus the host side the device runner uses to read and tap it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        static int _nextGeneratedId;

        EventHandler _click;
        EventHandler<LongClickEventArgs> _longClick;
        IOnClickListener _clickListener;
        View _focused; // on a root view: its focused descendant

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public IViewParent Parent { get; internal set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public int BackgroundResourceId { get; private set; }
        public int BackgroundColor { get; private set; }

        public static int GenerateViewId() => ++_nextGeneratedId;

        public event EventHandler Click { add { _click += value; Clickable = true; } remove { _click -= value; } }
        public event EventHandler<LongClickEventArgs> LongClick { add { _longClick += value; LongClickable = true; } remove { _longClick -= value; } }
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l) { _clickListener = l; Clickable = true; }

        public virtual bool PerformClick()
        {
            if (_click == null && _clickListener == null) return false;
            _clickListener?.OnClick(this);
            _click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            if (_longClick == null) return false;
            var e = new LongClickEventArgs(true);
            _longClick(this, e);
            return e.Handled;
        }

        public void SetBackgroundResource(int resid) => BackgroundResourceId = resid;
        public virtual void SetBackgroundColor(Color color) => BackgroundColor = color.ToArgb();

        /// <summary>Visible itself and through every ancestor (a closed drawer or another pager page hides it).</summary>
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible || (v.Parent is ViewGroup g && !g.ShowsChild(v))) return false;
                return true;
            }
        }

        View Root { get { var v = this; while (v.Parent is View p) v = p; return v; } }

        public bool IsFocused => Root._focused == this;

        public bool RequestFocus()
        {
            var root = Root;
            var old = root._focused;
            if (old == this) return true;
            root._focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public interface IOnClickListener { void OnClick(View v); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        // ---- Host side (not Android API): what the device runner reads and does. ----

        /// <summary>The id's resource name ("username", "android:text_1"), or null.</summary>
        public string IdName => Id == NoId ? null : ResourceName(Id, "id/");

        static string ResourceName(int id, string type)
        {
            var n = Android.Host.AppResources.NameOf(id);
            return n == null ? null : n.StartsWith(type) ? n.Substring(type.Length) : n.Replace(type, "");
        }

        /// <summary>The text the view shows, if any (TextView text, WebView url, Toolbar title …).</summary>
        public virtual string HostText => null;

        /// <summary>The children a user can see now (a pager's current page, open drawers), Gone ones included.</summary>
        public virtual IReadOnlyList<View> HostChildren => Array.Empty<View>();

        /// <summary>Extra state words shown after the text ("checked", "rows=3", "img=drawable/x" …).</summary>
        protected internal virtual IEnumerable<string> HostState()
        {
            if (Visibility == ViewStates.Invisible) yield return "invisible";
            if (Visibility == ViewStates.Gone) yield return "gone";
            if (!Enabled) yield return "disabled";
            if (IsFocused) yield return "focused";
            if (Selected) yield return "selected";
            if (BackgroundResourceId != 0) yield return "bg " + (Android.Host.AppResources.NameOf(BackgroundResourceId) ?? BackgroundResourceId.ToString());
        }

        /// <summary>One line: type, #id, "text", [state].</summary>
        public string Describe()
        {
            var sb = new StringBuilder(GetType().Name);
            if (IdName != null) sb.Append(" #").Append(IdName);
            if (HostText != null) sb.Append(" \"").Append(HostText.Replace("\n", "\\n")).Append('"');
            var state = HostState().ToList();
            if (state.Count > 0) sb.Append(" [").Append(string.Join(", ", state)).Append(']');
            return sb.ToString();
        }

        /// <summary>The visible tree under this view, one Describe() line per view, indented; list rows are
        /// prefixed "row N:"; Gone views and the children of invisible ones are left out.</summary>
        public string DescribeTree()
        {
            var sb = new StringBuilder();
            void Walk(View v, int depth, string prefix)
            {
                if (v.Visibility == ViewStates.Gone) return;
                sb.Append(' ', depth * 2).Append(prefix).Append(v.Describe()).Append('\n');
                if (v.Visibility != ViewStates.Visible) return;
                var children = v.HostChildren;
                for (int i = 0; i < children.Count; i++)
                    Walk(children[i], depth + 1, v is Android.Widget.AdapterView ? "row " + i + ": " : "");
            }
            Walk(this, 0, "");
            return sb.ToString();
        }

        /// <summary>The first shown view with that id name in the visible tree (depth first), or null.</summary>
        public View FindShown(string idName)
        {
            if (Visibility != ViewStates.Visible) return null;
            if (IdName == idName) return this;
            foreach (var c in HostChildren)
                if (c.FindShown(idName) is View v) return v;
            return null;
        }

        /// <summary>A finger tap: the view, or its nearest clickable ancestor, is clicked; a row of a list is
        /// tapped as that row (ItemClick). False if the view is not shown, or the view taking the tap is disabled,
        /// or nothing takes it.</summary>
        public bool Tap()
        {
            if (!IsShown) return false;
            if (this is Android.Widget.EditText && Enabled) RequestFocus();
            for (View v = this; v != null; v = v.Parent as View)
            {
                if (v.Clickable) { if (!v.Enabled) return false; v.PerformClick(); return true; }
                if (v.Parent is Android.Widget.AdapterView list) return list.TapRow(list.IndexOfChild(v));
            }
            return false;
        }

        /// <summary>A long press: the view or its nearest long-clickable ancestor gets LongClick.</summary>
        public bool LongTap()
        {
            if (!IsShown) return false;
            for (View v = this; v != null; v = v.Parent as View)
                if (v.LongClickable) return v.Enabled && v.PerformLongClick();
            return false;
        }

        /// <summary>Keyboard typing: focuses the field and appends the characters one by one (TextChanged per key).</summary>
        public bool Type(string text)
        {
            if (this is not Android.Widget.TextView tv || !IsShown || !Enabled) return false;
            RequestFocus();
            foreach (var c in text) tv.Append(c.ToString());
            return true;
        }
    }
}
