// Stand-in for Realm .NET (not served here): a small JSON-file store with only the members MelneTix calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms.Weaving;

namespace Realms
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
        }
    }

    public class RealmConfiguration
    {
        private string _databasePath;

        public static string DefaultDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "melnetix-realm");

        /// <summary>
        /// Nothing here reads this value, so no schema check or migration runs, unlike Realm.
        /// </summary>
        public ulong SchemaVersion { get; set; }

        public string DatabasePath
        {
            get { return _databasePath ?? Path.Combine(DefaultDirectory, "default.realm"); }
            set { _databasePath = value; }
        }
    }

    public class RealmObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonIgnore]
        public bool IsManaged { get; internal set; }

        internal void Store(string propertyName, object value) => _values[propertyName] = value;

        private object Load(string propertyName) => _values.TryGetValue(propertyName, out var value) ? value : null;

        protected string GetStringValue(string propertyName) => (string)Load(propertyName);

        /// <summary>
        /// Setting a value never checks for a write transaction, whereas Realm throws when a
        /// managed object is changed outside Write.
        /// </summary>
        protected void SetStringValue(string propertyName, string value)
        {
            Store(propertyName, value);
            RaisePropertyChanged(propertyName);
        }

        protected void SetStringValueUnique(string propertyName, string value)
        {
            if (Load(propertyName) is string old && old != value)
            {
                throw new InvalidOperationException("The primary key of a managed object cannot be changed.");
            }
            SetStringValue(propertyName, value);
        }

        protected T GetRealmIntegerValue<T>(string propertyName) where T : struct => Load(propertyName) is T value ? value : default;

        protected void SetRealmIntegerValue<T>(string propertyName, T value) where T : struct
        {
            Store(propertyName, value);
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Realm : IDisposable
    {
        private static readonly Dictionary<string, Realm> Instances = new Dictionary<string, Realm>();
        private readonly string _path;
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private bool _inWrite;

        private Realm(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (var entry in JsonConvert.DeserializeObject<Dictionary<string, JObject>>(File.ReadAllText(path)))
                {
                    _objects[entry.Key] = entry.Value;
                }
            }
        }

        public static Realm GetInstance(RealmConfiguration config)
        {
            var path = Path.GetFullPath(config.DatabasePath);
            lock (Instances)
            {
                // One instance per path is shared by all threads, whereas Realm gives each thread
                // its own instance and throws when one is used on another thread.
                if (!Instances.TryGetValue(path, out var realm))
                {
                    Instances[path] = realm = new Realm(path);
                }
                return realm;
            }
        }

        // Every GetInstance of a path shares one open store, which stays for the next one.
        public void Dispose()
        {
        }

        // Forgets the open stores, as a process restart does; the files stay.
        public static void Reset()
        {
            lock (Instances)
            {
                Instances.Clear();
            }
        }

        public T Find<T>(string primaryKey) where T : RealmObject
        {
            var key = typeof(T).FullName + "|" + primaryKey;
            lock (_objects)
            {
                if (!_objects.TryGetValue(key, out var found))
                {
                    return null;
                }
                if (found is JObject json)
                {
                    var obj = json.ToObject<T>();
                    Manage(obj);
                    _objects[key] = found = obj;
                }
                return (T)found;
            }
        }

        public void Write(Action action)
        {
            lock (_objects)
            {
                _inWrite = true;
                try
                {
                    action();
                }
                finally
                {
                    _inWrite = false;
                }
                // This is reached only when the action returns. If the action throws, the file is
                // not rewritten, but the changes already made in memory stay, whereas Realm rolls
                // the transaction back.
                var data = _objects.ToDictionary(e => e.Key, e => e.Value as JObject ?? JObject.FromObject(e.Value));
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonConvert.SerializeObject(data, Formatting.Indented));
            }
        }

        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (_objects)
            {
                RequireWrite();
                var key = KeyOf(obj);
                if (!update && _objects.TryGetValue(key, out var existing) && !ReferenceEquals(existing, obj))
                {
                    throw new InvalidOperationException("An object with primary key " + key + " already exists.");
                }
                if (!obj.IsManaged)
                {
                    Manage(obj);
                }
                _objects[key] = obj;
                return obj;
            }
        }

        public void Remove(RealmObject obj)
        {
            lock (_objects)
            {
                RequireWrite();
                var key = KeyOf(obj);
                if (_objects.TryGetValue(key, out var stored) && ReferenceEquals(stored, obj))
                {
                    _objects.Remove(key);
                }
            }
        }

        public void RemoveAll()
        {
            lock (_objects)
            {
                RequireWrite();
                _objects.Clear();
            }
        }

        private void RequireWrite()
        {
            if (!_inWrite)
            {
                throw new InvalidOperationException("Cannot modify a realm outside of a write transaction.");
            }
        }

        private static PropertyInfo PrimaryKeyOf(Type type)
        {
            return type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)))
                ?? throw new InvalidOperationException(type.Name + " has no [PrimaryKey] property.");
        }

        private static string KeyOf(RealmObject obj)
        {
            var value = PrimaryKeyOf(obj.GetType()).GetValue(obj);
            return obj.GetType().FullName + "|" + Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Woven objects move their field values into the per-object store through their helper.
        private static void Manage(RealmObject obj)
        {
            var woven = obj.GetType().GetCustomAttribute<WovenAttribute>();
            var primaryKey = PrimaryKeyOf(obj.GetType());
            var keyValue = primaryKey.GetValue(obj);
            obj.IsManaged = true;
            if (woven != null)
            {
                obj.Store(primaryKey.Name, keyValue);
                ((IRealmObjectHelper)Activator.CreateInstance(woven.HelperType, true)).CopyToRealm(obj, true, false);
            }
        }
    }
}

namespace Realms.Weaving
{
    public interface IRealmObjectHelper
    {
        RealmObject CreateInstance();
        void CopyToRealm(RealmObject instance, bool update, bool skipDefaults);
        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType)
        {
            HelperType = helperType;
        }

        public Type HelperType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WovenPropertyAttribute : Attribute
    {
    }
}
