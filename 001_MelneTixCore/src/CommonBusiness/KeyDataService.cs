/*
 * Stores any value in a local Realm database as a JSON string in a KeyData record under a string
 * key. Each call opens its own Realm instance from one shared configuration and disposes it before
 * returning, so no Realm object outlives the call. Errors are caught and reported through the
 * return value: Find gives the type's default, while Delete and Save give false.
 */
using System;
using Newtonsoft.Json;
using MelneTix.Core.CommonBusiness.DataObject;
using MelneTix.Core.ViewModels.Common;
using Realms;

namespace MelneTix.Core.CommonBusiness
{
    public class KeyDataService : IKeyDataService
    {
        private readonly RealmConfiguration _realmConfiguration;

        public KeyDataService()
        {
            // The schema version comes from BaseViewModel.RealmSchemaVersion, and this one
            // configuration is reused for every instance opened below.
            _realmConfiguration = new RealmConfiguration()
            {
                SchemaVersion = BaseViewModel.RealmSchemaVersion
            };
        }

        public T Find<T>(string key)
        {
            try
            {
                using var realm = Realm.GetInstance(_realmConfiguration);
                var dataObj = realm.Find<KeyData>(key);
                // A missing key and a failed deserialize both yield default(T), e.g. null for a
                // class or 0 for int, so callers cannot tell them apart from a stored default.
                if (dataObj == null) return default(T);
                return JsonConvert.DeserializeObject<T>(dataObj.Value);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public bool Delete(string key)
        {
            try
            {
                using var realm = Realm.GetInstance(_realmConfiguration);
                var dataObj = realm.Find<KeyData>(key);
                if (dataObj == null)
                {
                    return false;
                }
                // Removal has to run inside a write transaction; a missing key has already
                // returned false without opening one.
                realm.Write(() =>
                {
                    realm.Remove(dataObj);
                });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool Save<T>(string key, T value)
        {
            try
            {
                using var realm = Realm.GetInstance(_realmConfiguration);

                // Serialization runs before the transaction starts, so a value that cannot be
                // serialized fails without beginning a write.
                var json = JsonConvert.SerializeObject(value);

                var dataObj = realm.Find<KeyData>(key);

                realm.Write(() =>
                {
                    if (dataObj == null)
                    {
                        dataObj = new KeyData();
                        dataObj.Key = key;
                    }
                    dataObj.Value = json;
                    // Add with update set to true upserts by the Key primary key, so saving an
                    // existing key overwrites its Value rather than adding a second record.
                    realm.Add<KeyData>(dataObj, true);
                });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
