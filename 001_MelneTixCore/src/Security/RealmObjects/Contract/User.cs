using System;
using System.Collections.Generic;
using Realms;

namespace MelneTix.Core.Security.RealmObjects.Contract
{
    /// <summary>
    /// Realm persists this class as its local user record, so adding, removing or renaming a
    /// property changes the stored schema and needs a schema migration.
    /// </summary>
    public class User : RealmObject
    {
        /// <summary>
        /// Id is the Realm primary key, so it must be unique and set before the object is added; it
        /// is held as a string here, while UserDto uses a Guid.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }

        [Preserve]
        public string FirstName { get; set; }

        [Preserve]
        public string LastName { get; set; }

        [Preserve]
        public string Email { get; set; }

        /// <summary>
        /// This value is written to the local Realm file along with the rest of the record.
        /// </summary>
        [Preserve]
        public string Password { get; set; }

        /// <summary>
        /// Date of birth of the user
        /// </summary>
        [Preserve]
        public DateTimeOffset? Dob { get; set; }

        /// <summary>
        /// Phone number of the user
        /// </summary>
        [Preserve]
        public string PhoneNo { get; set; }

        /// <summary>
        /// Gender of the user
        /// </summary>
        [Preserve]
        public int? Gender { get; set; }

        /// <summary>
        /// This indicates the status of the user for login purpose.
        /// If status is Inactive then user can not perform login
        /// </summary>
        [Preserve]
        public int Status { get; set; }

        /// <summary>
        /// This indicates the ProfilePicture of the User
        /// </summary>
        [Preserve]
        public string Picture { get; set; }

        /// <summary>
        /// This indicates the Extension of the ProfilePicture
        /// </summary>
        [Preserve]
        public string Extension { get; set; }

        /// <summary>
        /// This indicates the Tenants of LoggedIn User
        /// </summary>
        [Preserve]
        public IList<Tenant> Tenants { get; }
    }
}
