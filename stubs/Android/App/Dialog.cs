// Stand-in for Android.App.Dialog, AlertDialog (+ Builder), ProgressDialog and Toast: objects the device lists
// (Android.Host.Device.Dialog, Toasts) and the runner reads and presses; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Activity Owner;
        internal string TitleText, MessageText;
        internal readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
        internal bool Hidden, Showing;

        public Dialog(Context context, int themeResId) { Owner = context as Activity; }

        public virtual void Show()
        {
            Hidden = false;
            if (Showing) return;
            Showing = true;
            Android.Host.Device.DialogShown(this);
        }

        public virtual void Hide() => Hidden = true;

        public virtual void Dismiss()
        {
            if (!Showing) return;
            Showing = false;
            Android.Host.Device.DialogDismissed(this);
        }

        public virtual void Cancel() => Dismiss();

        /// <summary>The Back key while the dialog shows: cancels it (dialogs here are cancelable).</summary>
        public virtual void OnBackPressed() => Cancel();

        internal void Press(int which)
        {
            foreach (var b in Buttons)
                if (b.which == which) b.handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public void SetMessage(string message) => MessageText = message;

        public class Builder : Java.Lang.Object
        {
            readonly BuilderState _state;
            public Builder(Context context) { _state = new BuilderState(context); }
            public Builder SetTitle(string title) { _state.Title = title; return this; }
            public Builder SetMessage(string message) { _state.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _state.Add(DialogInterface.ButtonPositive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _state.Add(DialogInterface.ButtonNegative, text, handler); return this; }
            public AlertDialog Show() => _state.Show(new AlertDialog(_state.Context, 0));
        }

        /// <summary>What a builder collected; shared by the Android.App and Android.Support.V7.App builders.</summary>
        internal sealed class BuilderState
        {
            public BuilderState(Context context) { Context = context; }
            public readonly Context Context;
            public string Title, Message;
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            public void Add(int which, string text, EventHandler<DialogClickEventArgs> handler) { _buttons.RemoveAll(b => b.Item1 == which); _buttons.Add((which, text, handler)); }
            public T Show<T>(T d) where T : Dialog
            {
                d.TitleText = Title; d.MessageText = Message;
                d.Buttons.AddRange(_buttons);
                d.Show();
                return d;
            }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
        /// <summary>
        /// The style is ignored here. On Android it chooses between a spinning indicator and a
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public int Progress { get; set; }
        public int Max { get; set; }
    }
}

namespace Android.Widget
{
    /// <summary>Stand-in for Android.Widget.Toast: shown toasts are listed by Android.Host.Device.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        /// <summary>
        /// The context and duration are ignored and the toast is only recorded. On Android the
        /// duration sets how long the toast stays on screen.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Android.Host.Device.ToastShown(_text);
    }

    public enum ToastLength { Short = 0, Long = 1 }
}
