/*
 * Generic key-value store: finds, saves and deletes typed values by string key.
 */
namespace MelneTix.Core.CommonBusiness
{
    public interface IKeyDataService
    {
        T Find<T>(string key);
        bool Save<T>(string key, T value);
        bool Delete(string key);
    }
}
