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
        internal Android.Views.View ContentView;
        internal bool Hidden;
        bool _cancelable = true;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId) { Owner = context as Activity; }

        public Context Context => (Context)Owner ?? Application.Context;
        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetTitle(string title) => TitleText = title;
        public void SetTitle(int titleId) => TitleText = Context.GetString(titleId);
        public void SetCancelable(bool flag) => _cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(Android.Views.View view) => ContentView = view;

        public virtual void Show()
        {
            Hidden = false;
            if (IsShowing) return;
            IsShowing = true;
            Android.Host.Device.DialogShown(this);
        }

        public virtual void Hide() => Hidden = true;

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Android.Host.Device.DialogDismissed(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (IsShowing) CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public virtual void OnBackPressed()
        {
            if (_cancelable) Cancel();
        }

        internal bool Cancelable => _cancelable;

        internal void Press(int which)
        {
            foreach (var b in Buttons)
                if (b.which == which) b.handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.RemoveAll(b => b.which == which);
            Buttons.Add((which, text, handler));
        }
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context) { }
        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public void SetMessage(string message) => MessageText = message;
        public void SetView(Android.Views.View view) => ContentView = view;

        public class Builder : Java.Lang.Object
        {
            internal readonly AlertDialog.BuilderState State;
            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { State = new AlertDialog.BuilderState(context); }
            public Builder SetTitle(string title) { State.Title = title; return this; }
            public Builder SetTitle(int titleId) { State.Title = State.Context.GetString(titleId); return this; }
            public Builder SetMessage(string message) { State.Message = message; return this; }
            public Builder SetMessage(int messageId) { State.Message = State.Context.GetString(messageId); return this; }
            public Builder SetCancelable(bool cancelable) { State.Cancelable = cancelable; return this; }
            public Builder SetView(Android.Views.View view) { State.View = view; return this; }
            public Builder SetIcon(int iconId) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { State.Add(DialogInterface.ButtonPositive, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(State.Context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { State.Add(DialogInterface.ButtonNegative, text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(State.Context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { State.Add(DialogInterface.ButtonNeutral, text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(State.Context.GetString(textId), handler);
            public AlertDialog Create() => State.Apply(new AlertDialog(State.Context));
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }

        /// <summary>What a builder collected; shared by Android.App and Android.Support.V7.App builders.</summary>
        internal sealed class BuilderState
        {
            public BuilderState(Context context) { Context = context; }
            public readonly Context Context;
            public string Title, Message;
            public bool Cancelable = true;
            public Android.Views.View View;
            public readonly List<(int, string, EventHandler<DialogClickEventArgs>)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            public void Add(int which, string text, EventHandler<DialogClickEventArgs> handler) { Buttons.RemoveAll(b => b.Item1 == which); Buttons.Add((which, text, handler)); }
            public T Apply<T>(T d) where T : Dialog
            {
                d.TitleText = Title; d.MessageText = Message; d.ContentView = View; d.SetCancelable(Cancelable);
                foreach (var b in Buttons) d.SetButton(b.Item1, b.Item2, b.Item3);
                return d;
            }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public int Progress { get; set; }
        public int Max { get; set; }
        public bool Indeterminate { get; set; }
    }

}

namespace Android.Widget
{
    /// <summary>Stand-in for Android.Widget.Toast: shown toasts are listed by Android.Host.Device.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Android.Content.Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public void Show() => Android.Host.Device.ToastShown(_text);
    }

    public enum ToastLength { Short = 0, Long = 1 }
}
