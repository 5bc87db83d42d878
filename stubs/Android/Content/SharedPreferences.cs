// Stand-in for Android SharedPreferences: one JSON file per preferences name (<name>.prefs.json) in the app's data folder
// (Environment.SpecialFolder.Personal, where SettingsManager keeps its database).
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly object Gate = new object();
        readonly string _path;

        public SharedPreferences(string name)
        {
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), name + ".prefs.json");
        }

        JsonObject Read()
        {
            lock (Gate)
                return File.Exists(_path) ? JsonNode.Parse(File.ReadAllText(_path)).AsObject() : new JsonObject();
        }

        public bool GetBoolean(string key, bool defValue) => Read()[key] is JsonNode n ? n.GetValue<bool>() : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly JsonObject _changes = new JsonObject();

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value; return this; }

            /// <summary>
            /// A failed write throws here, whereas on Android Commit returns false.
            /// </summary>
            public bool Commit()
            {
                lock (Gate)
                {
                    var all = _prefs.Read();
                    foreach (var change in _changes) all[change.Key] = change.Value.DeepClone();
                    File.WriteAllText(_prefs._path, all.ToJsonString());
                }
                return true;
            }
        }
    }
}
