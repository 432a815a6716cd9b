using System.Collections.Concurrent;

namespace Calnetro.Core.Session
{
    /// <summary>
    /// The default session. Adding a key that is there replaces its value; a missing key reads
    /// as the type's default.
    /// </summary>
    public class BaseAppSession : IAppSession
    {
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public static IAppSession Current { get; } = new BaseAppSession();

        public void Add(string key, object value)
        {
            _values[key] = value;
        }

        public T Get<T>(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public void Clear()
        {
            _values.Clear();
        }
    }
}
