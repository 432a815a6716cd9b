/*
 * Seeds one leave request (status 0, naming the admin as manager) into the server store and signs
 * in as the admin. It then checks the home screen's count, opens the team hub, checks its leave
 * and expense counts, opens team leaves and returns home from the toolbar.
 */
using System;
using System.Threading.Tasks;
using Android.Widget;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Server;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The manager's team button and team hub, from the home screen.
    /// </summary>
    public class TeamHubTests
    {
        [Fact]
        public async Task TheTeamButtonCountsPendingRequestsAndOpensTheHubWhoseScreensLeadHome()
        {
            using (var app = new AppRun())
            {
                // The request is added before sign-in so the server already holds it when the app
                // first loads its counts.
                app.Store.Table("LeaveRequests").Add(new JObject
                {
                    ["Id"] = Guid.NewGuid(), ["UserId"] = app.ServerUser("employee@melnetix.test")["Id"],
                    ["ManagerId"] = app.ServerUser("admin@melnetix.test")["Id"], ["Status"] = 0, ["NoOfDays"] = 1
                });
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Until(() => Texts(Resource.Id.tvCount).Contains("1"));
                // The home screen itself shows no home button.
                Assert.Empty(Views<Button>(Resource.Id.btnHome));

                await Tap("Team");
                await Screen<TeamRequestsView>();
                await Until(() => View<TextView>(Resource.Id.txtLeavesCount).Text == "1");
                // No expense request was seeded, so this count stays at zero.
                Assert.Equal("0", View<TextView>(Resource.Id.txtExpenseCount).Text);
                Click(Resource.Id.btnTeamLeaves);
                await Screen<TeamLeaveRequestsView>();

                // The screens below the home lead back to it from their toolbar.
                Click(Resource.Id.btnHome);
                await Screen<EmployeeMainView>();
            }
        }
    }
}
