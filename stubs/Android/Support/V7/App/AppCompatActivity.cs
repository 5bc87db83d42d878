// Stand-in for Android.Support.V7.App.AppCompatActivity and its ActionBar: the toolbar set as action bar keeps
// the Up (home-as-up) switch and title the runner shows.
using System;
using Android.Runtime;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        public AppCompatActivity() { }
        public AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The action bar: the toolbar given to SetSupportActionBar, else the theme's window action bar.</summary>
        public ActionBar SupportActionBar => _actionBar ??= new ActionBar(null) { Title = Title };

        internal ActionBar ActionBarOrNull => _actionBar;

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => _actionBar = new ActionBar(toolbar) { Title = Title };
    }

    public class ActionBar : Java.Lang.Object
    {
        string _title;
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { Toolbar = toolbar; }

        internal Android.Support.V7.Widget.Toolbar Toolbar { get; }
        /// <summary>Host side: the Up arrow is shown.</summary>
        public bool IsHomeAsUp { get; private set; }
        /// <summary>Host side: the title is shown.</summary>
        public bool IsTitleShown { get; private set; } = true;
        public bool IsShowing { get; private set; } = true;

        public string Title
        {
            get => _title;
            set { _title = value; ShowTitle(); }
        }

        void ShowTitle() { if (Toolbar != null) Toolbar.Title = IsTitleShown ? _title : null; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => IsHomeAsUp = showHomeAsUp;
        public void SetDisplayShowTitleEnabled(bool showTitle) { IsTitleShown = showTitle; ShowTitle(); }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
    }

    /// <summary>Stand-in for the AppCompat AlertDialog: the same object model as Android.App.AlertDialog.</summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        internal AlertDialog(Android.Content.Context context) : base(context) { }

        public new class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertDialog.BuilderState _state;
            public Builder(Android.Content.Context context) : this(context, 0) { }
            public Builder(Android.Content.Context context, int themeResId) { _state = new Android.App.AlertDialog.BuilderState(context); }
            public Builder SetTitle(string title) { _state.Title = title; return this; }
            public Builder SetTitle(int titleId) { _state.Title = _state.Context.GetString(titleId); return this; }
            public Builder SetMessage(string message) { _state.Message = message; return this; }
            public Builder SetMessage(int messageId) { _state.Message = _state.Context.GetString(messageId); return this; }
            public Builder SetCancelable(bool cancelable) { _state.Cancelable = cancelable; return this; }
            public Builder SetView(Android.Views.View view) { _state.View = view; return this; }
            public Builder SetIcon(int iconId) => this;
            public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _state.Add(Android.Content.DialogInterface.ButtonPositive, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<Android.Content.DialogClickEventArgs> handler) => SetPositiveButton(_state.Context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _state.Add(Android.Content.DialogInterface.ButtonNegative, text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<Android.Content.DialogClickEventArgs> handler) => SetNegativeButton(_state.Context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _state.Add(Android.Content.DialogInterface.ButtonNeutral, text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<Android.Content.DialogClickEventArgs> handler) => SetNeutralButton(_state.Context.GetString(textId), handler);
            public AlertDialog Create() => _state.Apply(new AlertDialog(_state.Context));
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}
