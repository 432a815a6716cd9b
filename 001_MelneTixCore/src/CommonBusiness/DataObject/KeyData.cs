/*
 * Realm-stored record that maps a unique string key to a JSON-serialized value.
 */
using Realms;
namespace MelneTix.Core.CommonBusiness.DataObject
{

    public class KeyData : RealmObject
    {
        [PrimaryKey]
        public string Key { get; set; }

        //json string
        public string Value { get; set; }
    }
}
