// Stand-in for Android's SharedPreferences: one XML file per name under <data folder>/shared_prefs, as on a phone.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        static string dir;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        readonly string file;

        public static void Reset() { lock (open) { open.Clear(); dir = null; } }

        public static SharedPreferences Get(string name)
        {
            lock (open)
            {
                var d = Path.Combine(Host.Host.DataDir, "shared_prefs");
                if (d != dir) { open.Clear(); dir = d; }
                if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences(Path.Combine(d, name + ".xml"));
                return p;
            }
        }

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                var k = (string)e.Attribute("name"); var v = (string)e.Attribute("value");
                map[k] = e.Name.LocalName switch { "string" => e.Value, "int" => int.Parse(v), "long" => long.Parse(v), "boolean" => bool.Parse(v),
                    "float" => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture), _ => (object)e.Value };
            }
        }

        /// <summary>
        /// A stored value of another type yields the default here and in GetString yields null.
        /// Android throws ClassCastException.
        /// </summary>
        T Read<T>(string key, T def) { lock (map) return map.TryGetValue(key, out var v) && v is T t ? t : def; }
        public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
        public string GetString(string key, string defValue) { lock (map) return map.TryGetValue(key, out var v) ? v as string : defValue; }
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences p; readonly Dictionary<string, object> changes = new Dictionary<string, object>(); bool clear;
            static readonly object Removed = new object();
            public Editor(SharedPreferences p) { this.p = p; }
            ISharedPreferencesEditor Put(string k, object v) { changes[k] = v; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value ?? Removed);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, Removed);
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            /// <summary>
            /// The file is written synchronously here. Android's Apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (p.map)
                {
                    if (clear) p.map.Clear();
                    foreach (var kv in changes) if (kv.Value == Removed) p.map.Remove(kv.Key); else p.map[kv.Key] = kv.Value;
                    changes.Clear(); clear = false;
                    Directory.CreateDirectory(Path.GetDirectoryName(p.file));
                    new XDocument(new XElement("map", p.map.Select(kv => kv.Value is string s
                        ? new XElement("string", new XAttribute("name", kv.Key), s)
                        : new XElement(kv.Value switch { int _ => "int", long _ => "long", bool _ => "boolean", _ => "float" }, new XAttribute("name", kv.Key),
                            new XAttribute("value", System.Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant()))))).Save(p.file);
                }
                // This always returns true, and a failed write throws. Android's Commit returns
                // false when the write fails.
                return true;
            }
        }
    }
}
