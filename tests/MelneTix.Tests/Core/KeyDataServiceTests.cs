/*
 * Saves a user through KeyDataService, resets Realm to stand for a restart, and checks that a new
 * service finds the user, deletes it, and reports false for a second delete.
 */
using System;
using System.IO;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using Realms;
using Xunit;

namespace MelneTix.Tests.Core
{
    public class KeyDataServiceTests
    {
        [Fact]
        public void AStoredUserIsFoundAfterARestartUntilItIsDeleted()
        {
            // A new directory per run keeps data from earlier runs from being found.
            RealmConfiguration.DefaultDirectory = Path.Combine(Path.GetTempPath(), "melnetix-tests", Guid.NewGuid().ToString());
            Realm.Reset();
            var id = Guid.NewGuid();
            Assert.True(new KeyDataService().Save("CurrentUser", new UserDto { Id = id, Name = "Asha" }));

            Realm.Reset();
            var service = new KeyDataService();
            var found = service.Find<UserDto>("CurrentUser");
            Assert.Equal(id, found.Id);
            Assert.Equal("Asha", found.Name);

            Assert.True(service.Delete("CurrentUser"));
            Assert.Null(service.Find<UserDto>("CurrentUser"));
            Assert.False(service.Delete("CurrentUser"));
        }
    }
}
