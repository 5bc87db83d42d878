// Stand-in for Android.Support.V7.App.AppCompatActivity, its ActionBar (keeps the Up switch the runner shows) and AlertDialog.
using System;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        /// <summary>The action bar: the toolbar given to SetSupportActionBar, else the theme's window action bar.</summary>
        public ActionBar SupportActionBar => _actionBar ??= new ActionBar();

        internal ActionBar ActionBarOrNull => _actionBar;

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => _actionBar = new ActionBar();
    }

    public class ActionBar : Java.Lang.Object
    {
        /// <summary>Host side: the toolbar shows the Up (home) button.</summary>
        public bool IsHomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => IsHomeAsUp = showHomeAsUp;
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetHomeAsUpIndicator(int resId) { }
    }

    /// <summary>Stand-in for the AppCompat AlertDialog: the same object model as Android.App.AlertDialog.</summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        internal AlertDialog(Android.Content.Context context, int themeResId) : base(context, themeResId) { }

        public new class Builder : Java.Lang.Object
        {
            readonly BuilderState _state;
            public Builder(Android.Content.Context context) : this(context, 0) { }
            public Builder(Android.Content.Context context, int themeResId) { _state = new BuilderState(context); }
            public Builder SetTitle(string title) { _state.Title = title; return this; }
            public Builder SetMessage(string message) { _state.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _state.Add(Android.Content.DialogInterface.ButtonPositive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _state.Add(Android.Content.DialogInterface.ButtonNegative, text, handler); return this; }
            public AlertDialog Show() => _state.Show(new AlertDialog(_state.Context, 0));
        }
    }
}
