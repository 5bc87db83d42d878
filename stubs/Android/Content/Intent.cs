// Stand-in for Android.Content.Intent: action, data, type, target activity class and extras kept in memory.
using System;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000, SingleTop = 0x20000000, ClearTask = 0x00008000, NoHistory = 0x40000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        Bundle _extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Component = o.Component; Flags = o.Flags;
            if (o._extras != null) _extras = new Bundle(o._extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The activity class the intent names (explicit intent), or null.</summary>
        public Type Component { get; set; }
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        Intent Put(string name, object value) { (_extras ??= new Bundle()).Values[name] = value; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        public Intent PutExtras(Bundle extras) { (_extras ??= new Bundle()).PutAll(extras); return this; }
        public void RemoveExtra(string name) => _extras?.Remove(name);
        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);

        T Get<T>(string name, T defaultValue) => _extras != null && _extras.Values.TryGetValue(name, out var v) && v is T t ? t : defaultValue;
        public string GetStringExtra(string name) => Get<object>(name, null)?.ToString();
        public string[] GetStringArrayExtra(string name) => Get<string[]>(name, null);
        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Get(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Get(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Get<Java.Lang.Object>(name, null);
        public Bundle GetBundleExtra(string name) => Get<Bundle>(name, null);

        /// <summary>Copies the extras (and unset action/data) of <paramref name="other"/> into this intent, as Intent.fillIn does.</summary>
        public int FillIn(Intent other, FillInFlags flags)
        {
            if (other == null) return 0;
            Action ??= other.Action; Data ??= other.Data;
            if (other._extras != null) PutExtras(other._extras);
            return 0;
        }

        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} cmp={Component?.Name} }}";
    }

    [Flags]
    public enum FillInFlags { Action = 1, Data = 2, Categories = 4, Component = 8, Package = 16 }
}
