// Stand-in for Android.Widget.TextView, EditText, Button, ImageView, ImageButton and Space: text, hint, text watchers
// and image ids kept in memory; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = "";
        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        TypefaceStyle _style;
        int _drawableLeft;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get => _text; set => Change(0, _text.Length, value ?? ""); }
        public string Hint { get; set; }
        /// <summary>
        /// Starts as opaque black here, while Android takes the starting text color from the theme.
        /// </summary>
        public int CurrentTextColor { get; private set; } = unchecked((int)0xff000000);
        public PaintFlags PaintFlags { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetHint(int resid) => Hint = Context.GetString(resid);
        public void Append(string text) => Change(_text.Length, 0, text ?? "");
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        /// <summary>
        /// Only the left drawable is kept, while Android shows all four.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => _drawableLeft = left;
        /// <summary>
        /// The typeface itself is ignored and only the style is kept, while Android applies both.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => _style = style;
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

        void Change(int start, int before, string inserted)
        {
            var old = _text;
            foreach (var w in _watchers.ToArray()) w.BeforeTextChanged(new Java.Lang.String(old), start, before, inserted.Length);
            _text = old.Substring(0, start) + inserted + old.Substring(start + before);
            foreach (var w in _watchers.ToArray()) w.OnTextChanged(new Java.Lang.String(_text), start, before, inserted.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(_text, start, before, inserted.Length));
            foreach (var w in _watchers.ToArray()) w.AfterTextChanged(new Editable(_text));
        }

        public override string HostText => _text.Length > 0 ? _text : null;

        protected internal override IEnumerable<string> HostState()
        {
            if (_text.Length == 0 && Hint != null) yield return "hint \"" + Hint + "\"";
            if ((_style & TypefaceStyle.Bold) != 0) yield return "bold";
            if (_drawableLeft != 0) yield return "img " + (Android.Host.AppResources.NameOf(_drawableLeft) ?? _drawableLeft.ToString());
            foreach (var s in base.HostState()) yield return s;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Clickable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The drawable/mipmap id last set (0 = none).</summary>
        public int ImageResourceId { get; private set; }
        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageResource(int resId) { ImageResourceId = resId; ImageUri = null; }
        public void SetImageURI(Android.Net.Uri uri) { ImageUri = uri; ImageResourceId = 0; }

        protected internal override IEnumerable<string> HostState()
        {
            if (ImageResourceId != 0) yield return "img " + (Android.Host.AppResources.NameOf(ImageResourceId) ?? ImageResourceId.ToString());
            if (ImageUri != null) yield return "img " + ImageUri;
            foreach (var s in base.HostState()) yield return s;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
