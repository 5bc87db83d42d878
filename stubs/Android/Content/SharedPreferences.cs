// Stand-in for Android SharedPreferences: one JSON file per preferences name (<name>.prefs.json) in the app's data folder.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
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
                return File.Exists(_path) ? (JsonNode.Parse(File.ReadAllText(_path)) as JsonObject ?? new JsonObject()) : new JsonObject();
        }

        T Get<T>(string key, T defValue) => Read()[key] is JsonNode n ? n.GetValue<T>() : defValue;

        public bool Contains(string key) => Read().ContainsKey(key);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly JsonObject _changes = new JsonObject();
            bool _clear;

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            ISharedPreferencesEditor Put(string key, JsonNode value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value == null ? null : JsonValue.Create(value));
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { _clear = true; return this; }

            public bool Commit()
            {
                lock (Gate)
                {
                    var all = _clear ? new JsonObject() : _prefs.Read();
                    foreach (var change in _changes)
                    {
                        if (change.Value == null) all.Remove(change.Key);
                        else all[change.Key] = change.Value.DeepClone();
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(_prefs._path));
                    File.WriteAllText(_prefs._path, all.ToJsonString());
                }
                return true;
            }

            public void Apply() => Commit();
        }
    }
}
