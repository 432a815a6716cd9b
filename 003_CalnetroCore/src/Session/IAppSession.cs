namespace Calnetro.Core.Session
{
    /// <summary>
    /// In-memory values of the running session, by key.
    /// </summary>
    public interface IAppSession
    {
        void Add(string key, object value);

        T Get<T>(string key);

        void Clear();
    }
}
