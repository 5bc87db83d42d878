// Stand-in for Android.Text's text-change callbacks (ITextWatcher, TextChangedEventArgs, IEditable) that TextView raises.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence { }

    /// <summary>
    /// A fixed copy of the text, unlike Android, where the Editable is the view's live, changeable
    /// buffer.
    /// </summary>
    sealed class Editable : Java.Lang.Object, IEditable
    {
        readonly string _text;
        public Editable(string text) { _text = text; }
        public override string ToString() => _text;
    }

    public interface ITextWatcher
    {
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}
