// Stand-in for Android.Content.Intent: action, data, type, target activity class and extras kept in memory
// (parcelable extras by reference).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Component = o.Component;
            FillIn(o);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        /// <summary>The activity class the intent names (explicit intent), or null.</summary>
        public Type Component { get; set; }

        public Intent SetType(string type) { Type = type; return this; }

        Intent Put(string name, object value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public void RemoveExtra(string name) => _extras.Remove(name);

        T Get<T>(string name, T defaultValue) => _extras.TryGetValue(name, out var v) && v is T t ? t : defaultValue;
        public string GetStringExtra(string name) => Get<string>(name, null);
        public string[] GetStringArrayExtra(string name) => Get<string[]>(name, null);
        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Get<Java.Lang.Object>(name, null);

        /// <summary>Copies the extras of <paramref name="other"/> into this intent (Intent.fillIn, as PendingIntent.send uses it).</summary>
        internal void FillIn(Intent other)
        {
            // Only extras are copied, with the other intent's values winning. Android's fillIn
            // also sets action, data and type where this intent lacks them.
            if (other != null) foreach (var kv in other._extras) _extras[kv.Key] = kv.Value;
        }

        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} cmp={Component?.Name} }}";
    }
}
