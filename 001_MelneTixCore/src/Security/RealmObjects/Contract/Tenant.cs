/*
 * Tenant is a Realm-persisted record with a string primary key Id, a Name and an integer Status.
 * Each property reads and writes the Realm store through the base-class accessors once the object
 * is managed; before that it uses the private backing fields and raises change notifications. The
 * nested helper lets Realm create empty instances, copy the unmanaged field values into managed
 * storage when the object is added, and read the primary key.
 */
using Realms;
using Realms.Weaving;

namespace MelneTix.Core.Security.RealmObjects.Contract
{
    [Woven(typeof(RealmHelper))]
    [Preserve(true, false)]
    public class Tenant : RealmObject
    {
        /// <summary>
        /// These backing fields hold values only while the object is unmanaged; once it is managed
        /// the getters read from Realm and ignore them.
        /// </summary>
        private string id;
        private string name;
        private int status;

        [PrimaryKey]
        [WovenProperty]
        [Preserve]
        public string Id
        {
            get { return IsManaged ? GetStringValue("Id") : id; }
            set
            {
                // Id is the primary key, so managed writes go through the unique-value setter
                // rather than the plain SetStringValue used by Name.
                if (IsManaged)
                    SetStringValueUnique("Id", value);
                else
                {
                    id = value;
                    // Only unmanaged writes raise the notification here; managed writes rely on
                    // the base-class setter.
                    RaisePropertyChanged("Id");
                }
            }
        }

        [WovenProperty]
        [Preserve]
        public string Name
        {
            get { return IsManaged ? GetStringValue("Name") : name; }
            set
            {
                if (IsManaged)
                    SetStringValue("Name", value);
                else
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [WovenProperty]
        [Preserve]
        public int Status
        {
            // The stored integer is read back as an int. Status uses 0 as its default, so with
            // skipDefaults a status of 0 is never copied.
            get { return IsManaged ? GetRealmIntegerValue<int>("Status") : status; }
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<int>("Status", value);
                else
                {
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        [Preserve]
        public Tenant()
        {
        }

        #region RealmObjectHelper

        /// <summary>
        /// Realm uses this helper to build and populate Tenant instances without reflection.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance() => new Tenant();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // Id is not copied here; Realm obtains it through TryGetPrimaryKeyValue. With
                // skipDefaults true and name null, for example, Name stays unset in the store.
                var typedInstance = (Tenant)instance;
                if (!skipDefaults || typedInstance.name != null) typedInstance.Name = typedInstance.name;
                if (!skipDefaults || typedInstance.status != 0) typedInstance.Status = typedInstance.status;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (Tenant)instance;
                // This reports success even when Id is null, so a null key goes on to Realm as is.
                value = typedInstance.Id;
                return true;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }

        #endregion
    }
}
