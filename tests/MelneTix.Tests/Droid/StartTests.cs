/*
 * Checks which screen Start returns: the login screen with no stored user, otherwise one that
 * depends on the stored CurrentUser's role and flags.
 */
using System.Threading.Tasks;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Droid.Views.Contractor;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Login;
using Xunit;

namespace MelneTix.Tests.Droid
{
    public class StartTests
    {
        [Fact]
        public async Task WithNoStoredUserTheLoginScreenComesUp()
        {
            using (var app = new AppRun())
            {
                Assert.IsType<LoginView>(await app.Start());
            }
        }

        /// <summary>
        /// An employee with both flags reaches home, an employee with only a face added goes back
        /// to login, and a contractor with neither flag goes to the worker list.
        /// </summary>
        [Theory]
        [InlineData("employee@melnetix.test", true, true, typeof(EmployeeMainView))]
        [InlineData("employee@melnetix.test", false, true, typeof(LoginView))]
        [InlineData("contractor@melnetix.test", false, false, typeof(ContractWorkersListView))]
        public async Task AStoredUserStartsOnTheScreenOfTheirRoleAndState(string email, bool changedPassword, bool addedFace, System.Type screen)
        {
            using (var app = new AppRun())
            {
                // Starts from the seeded user with that email and sets its flags, with Status
                // Active in every case, before storing it on the device.
                var user = app.SeededUser(email);
                user.HasChangedPassword = changedPassword;
                user.HasAddedFace = addedFace;
                user.Status = UserStatus.Active;
                app.StoreOnDevice("CurrentUser", user);
                Assert.IsType(screen, await app.Start());
            }
        }
    }
}
