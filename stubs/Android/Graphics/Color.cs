// Stand-in for Android.Graphics.Color (an ARGB value) and the text paint enums and Typeface the app passes to text views.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;
        public static Color FromArgb(int argb) => new Color(argb);
        public static Color FromArgb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color ParseColor(string colorString) => new Color(Android.Host.AppResources.ParseColor(colorString));
        public static implicit operator int(Color color) => color._argb;
        public override string ToString() => "#" + _argb.ToString("x8");
    }

    [Flags]
    public enum PaintFlags { UnderlineText = 8, StrikeThruText = 16 }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    /// <summary>
    /// Typeface has no members in this stub, unlike Android's, which offers Create and built-in
    /// faces such as Default.
    /// </summary>
    public class Typeface : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }
}
