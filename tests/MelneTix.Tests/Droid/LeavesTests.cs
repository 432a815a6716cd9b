/*
 * Drives the leaves screens end to end against app.Store. Each test seeds LeaveRequests rows
 * through Leave, starts the app as the employee or opens the team hub as the manager, and taps
 * through the views. It then checks the screen, the stored rows and the notifications. The asserts
 * show what each Status value means: 0 is pending, 1 approved, 2 rejected and 3 cancelled. The
 * rows Leave returns are the ones the server reads, so a test can set Status on one mid-run and
 * the app meets a request that is no longer pending. Every balance figure shown fits a total of 12
 * PL less the pending and approved days.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Calnetro.Core.Network;
using Calnetro.Core.Session;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Server;
using MvvmCross.Platforms.Android.Binding.Views;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The leaves jobs: the employee's balance, requests and cancels from Leaves on the home screen,
    /// and the manager's approvals, member history and team calendar from the team hub.
    /// </summary>
    public class LeavesTests
    {
        /// <summary>
        /// The seeded employee whose leaves every test works on; Leave files rows for this user and
        /// takes the manager and the cycle from the same server record.
        /// </summary>
        const string Employee = "employee@melnetix.test";

        /// <summary>A leave row of the employee on the server, for the manager.</summary>
        private static JObject Leave(AppRun app, int status, DateTime start, double days = 1)
        {
            var store = app.Store;
            var user = app.ServerUser(Employee);
            // EndDate spans ceil(days) calendar days from the start, so 2 days ends the day after
            // and 1 or 0.5 ends the same day. CreatedDate goes back by start.Day minutes: a row
            // starting on the 1st is one minute old and one on the 3rd is three minutes old. The
            // row orders asserted below follow that.
            return store.Insert("LeaveRequests", new JObject
            {
                ["UserId"] = user["Id"], ["ManagerId"] = user["ManagerId"], ["CycleId"] = user["CurrentCycleId"], ["LeaveType"] = 1, ["Status"] = status,
                ["StartDate"] = start, ["EndDate"] = start.AddDays(Math.Ceiling(days) - 1), ["NoOfDays"] = days, ["Reason"] = "Wedding",
                ["CreatedDate"] = DateTime.UtcNow.AddMinutes(-start.Day)
            });
        }

        /// <summary>
        /// Starts the app signed in as the employee, opens Leaves from the menu and returns once
        /// LeavesMainView is current.
        /// </summary>
        private static async Task OpenLeaves(AppRun app)
        {
            await app.StartEmployee();
            await Tap("Leaves");
            await Screen<LeavesMainView>();
        }

        /// <summary>Waits for the balance to show, and to be kept for the leave form, which reads it on opening.</summary>
        private static Task Balance(int id, string text) => Until(() => View<TextView>(id)?.Text == text && BaseAppSession.Current.Get<LeavesSummaryDto>("LeavesSummary") != null);

        /// <summary>
        /// Takes the last row of the Notifications table; on an empty table Last() throws.
        /// </summary>
        private static JObject LastNotification(AppRun app) => app.Store.Table("Notifications").Last();

        [Fact]
        public async Task TheLeavesScreenOpensOnTheBalanceTab()
        {
            using (var app = new AppRun())
            {
                // An approved 2-day leave, so 12 less 2 leaves the remaining PL at 10.
                Leave(app, 1, new DateTime(2026, 12, 1), 2);
                await OpenLeaves(app);
                await Until(() => View<TextView>(Resource.Id.txtRemainingPL)?.Text == "10");
            }
        }

        [Fact]
        public async Task AnOptionalLeaveGoesToTheManagerAndComesOffTheBalance()
        {
            using (var app = new AppRun())
            {
                await OpenLeaves(app);
                // Waiting for the balance also waits for the summary kept in session, which the
                // form reads before it can check optional leaves.
                await Balance(Resource.Id.txtRemainingOptional, "2");
                Click(Resource.Id.btnApplyForLeave);
                await Screen<CreateLeaveRequestView>();
                // Index 2 of the leave type spinner is the optional holiday type, as the message
                // asked for next shows.
                View<MvxSpinner>(Resource.Id.spnLeaveType).SetSelection(2);
                Click(Resource.Id.btnSubmit);
                // Submitting with no holiday chosen is refused before anything is stored.
                Assert.Equal("Please select optional leave", LastAlert());
                Ok();
                // The holiday list fills asynchronously; it offers one entry, and that entry is
                // picked.
                await Until(() => View<MvxSpinner>(Resource.Id.spnOptionalLeave).ChildCount == 1);
                View<MvxSpinner>(Resource.Id.spnOptionalLeave).SetSelection(0);
                Click(Resource.Id.btnSubmit);
                await Screen<LeavesMainView>();
                await Until(() => View<TextView>(Resource.Id.txtRemainingOptional).Text == "1");
                var stored = app.Store.Table("LeaveRequests").Single();
                // The stored row names the picked holiday, is pending and goes to the admin user
                // as manager, taken from the employee's record.
                Assert.Equal(("Harvest Festival", 0, app.ServerUser("admin@melnetix.test").Guid("Id")), (stored.Str("HolidayName"), (int)stored.Num("Status"), stored.Guid("ManagerId")));
                // The newest notification points at the new request through its ObjectId.
                Assert.Equal((3, stored.Guid("Id")), ((int)LastNotification(app)["ObjectType"], LastNotification(app).Guid("ObjectId")));
            }
        }

        [Fact]
        public async Task TheLeaveFormAsksToTryAgainWhenTheBalanceCouldNotLoad()
        {
            using (var app = new AppRun())
            {
                await app.StartEmployee();
                // Set after the start, so only calls made from then on meet it; the leaves summary
                // never arrives and nothing is kept for the form.
                BaseNetworkScopeFactory.Factory = new Unreachable("GetUserLeavesSummary");
                await Tap("Leaves");
                await Screen<LeavesMainView>();
                Click(Resource.Id.btnApplyForLeave);
                await Screen<CreateLeaveRequestView>();
                // With no summary kept, submit gives the connection message and nothing reaches
                // LeaveRequests.
                Click(Resource.Id.btnSubmit);
                Assert.Equal(Text("msgConnectionError"), LastAlert());
                Assert.Empty(app.Store.Table("LeaveRequests"));
            }
        }

        [Fact]
        public async Task TheLeaveFormAnswersEachCheckWithItsOwnMessage()
        {
            using (var app = new AppRun())
            {
                // The server record is edited before the start, so the employee has no optional
                // leaves to take.
                app.ServerUser(Employee)["TotalOptionalLeaves"] = 0;
                // A pending one-day leave lowers PL to 11 and later collides with a request for
                // the same day.
                Leave(app, 0, new DateTime(2026, 12, 28));
                await OpenLeaves(app);
                await Balance(Resource.Id.txtRemainingPL, "11");
                Click(Resource.Id.btnApplyForLeave);
                await Screen<CreateLeaveRequestView>();
                // Submits, waits for the given alert and dismisses it, so the next check starts
                // with no dialog open.
                async Task Answers(string message)
                {
                    Click(Resource.Id.btnSubmit);
                    await Until(() => LastAlert() == message);
                    Ok();
                }
                // Each step below fills in only what the previous message asked for, so every
                // check is reached in turn: type, from date, to date, reason.
                var (type, duration) = (View<MvxSpinner>(Resource.Id.spnLeaveType), View<MvxSpinner>(Resource.Id.spnDurationType));
                type.SetSelection(2);
                await Answers("You don't have any optional leaves");
                type.SetSelection(1);
                await Answers("Please enter from date");
                Type(Resource.Id.txtFromDate, "2026-12-27");
                await Answers("Please enter to date");
                Type(Resource.Id.txtToDate, "2026-12-28");
                await Answers("Please enter reason");
                // The to-date message comes back after the duration changes, and the to-date is
                // typed again below before the balance check.
                duration.SetSelection(1);
                await Answers("Please enter to date");
                duration.SetSelection(0);
                type.SetSelection(0);
                Type(Resource.Id.txtToDate, "2027-01-08");
                // A detour through an optional holiday leaves PL counting the days of the range.
                type.SetSelection(2);
                await Until(() => View<MvxSpinner>(Resource.Id.spnOptionalLeave).ChildCount == 1);
                View<MvxSpinner>(Resource.Id.spnOptionalLeave).SetSelection(0);
                type.SetSelection(0);
                // The typed range covers 13 days, five to the month's end and eight after it,
                // which is more than the 11 PL left.
                await Answers("You don't have 13 PL leaves");
                Type(Resource.Id.txtToDate, "2026-12-28");
                Type(Resource.Id.txtReason, "Wedding");
                // The to-date now matches the pending leave's day, so the overlap is refused and
                // the table still holds only the seeded row.
                await Answers("You already have a leave request for these dates.");
                Assert.Single(app.Store.Table("LeaveRequests"));
            }
        }

        [Fact]
        public async Task MyRequestsLoadTheNextPageAtTheLastRow()
        {
            using (var app = new AppRun())
            {
                // Twelve rejected one-day leaves, each a separate row that the Requests tab has to
                // show.
                for (var day = 1; day <= 12; day++)
                {
                    Leave(app, 2, new DateTime(2026, 11, day));
                }
                await OpenLeaves(app);
                Click(Resource.Id.btnTabRequests);
                await Until(() => Views<TextView>(Resource.Id.txtStatus).Count == 12);
            }
        }

        [Fact]
        public async Task APendingLeaveIsCancelledOnceConfirmed()
        {
            using (var app = new AppRun())
            {
                // Two pending leaves, of 2 days and 1 day, so 12 less 3 shows 9 PL remaining.
                var pending = Leave(app, 0, new DateTime(2026, 12, 1), 2);
                var approvedMeanwhile = Leave(app, 0, new DateTime(2026, 12, 5));
                await OpenLeaves(app);
                await Until(() => View<TextView>(Resource.Id.txtRemainingPL)?.Text == "9");
                Click(Resource.Id.btnTabRequests);
                await Until(() => Views<TextView>(Resource.Id.txtCancel).Count == 2);
                // Row 0 is the pending 2-day leave, created later than the other; declining the
                // confirmation leaves it untouched, as checked below.
                Views<TextView>(Resource.Id.txtCancel)[0].PerformClick();
                await Confirm("Are you sure you want to cancel this leave request?", false);
                // The server row is approved behind the app's back while its cancel link still
                // shows.
                approvedMeanwhile["Status"] = 1;
                Views<TextView>(Resource.Id.txtCancel)[1].PerformClick();
                await Confirm("Are you sure you want to cancel this leave request?");
                // The server refuses the cancel of the now-approved row with this message.
                await Until(() => LastAlert() == "Only a pending leave request can be changed.");
                Ok();
                Assert.Equal(0, pending.Num("Status"));
                // The list is loaded again, where the approved leave offers no cancel.
                await Until(() => Views<TextView>(Resource.Id.txtCancel).Count == 1);

                Views<TextView>(Resource.Id.txtCancel)[0].PerformClick();
                await Confirm("Are you sure you want to cancel this leave request?");
                // Cancelling sets Status 3, and with no pending row left, no cancel link remains.
                await Until(() => pending.Num("Status") == 3 && Views<TextView>(Resource.Id.txtCancel).Count == 0);
                // The cancel notifies the manager, who is the admin user.
                Assert.Equal((7, app.ServerUser("admin@melnetix.test").Guid("Id")), ((int)LastNotification(app)["ObjectType"], LastNotification(app).Guid("UserId")));
                Click(Resource.Id.btnTabSummary);
                // Only the approved one-day leave still counts, so 12 less 1 is 11.
                await Until(() => View<TextView>(Resource.Id.txtRemainingPL)?.Text == "11");
            }
        }

        [Fact]
        public async Task TheManagerApprovesAndRejectsTeamLeaves()
        {
            using (var app = new AppRun())
            {
                // Three pending leaves on consecutive days, listed with the earliest day first
                // because its CreatedDate is the newest.
                var (first, second, cancelledMeanwhile) = (Leave(app, 0, new DateTime(2026, 12, 1)), Leave(app, 0, new DateTime(2026, 12, 2)), Leave(app, 0, new DateTime(2026, 12, 3)));
                await app.OpenTeamScreen<TeamLeaveRequestsView>(Resource.Id.btnTeamLeaves);
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 3);
                // This row is cancelled on the server after the list has loaded, so its approve
                // button still shows.
                cancelledMeanwhile["Status"] = 3;
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                await Confirm("Are you sure you want to approve this leave request?");
                await Until(() => first.Num("Status") == 1 && Views<Button>(Resource.Id.btnApprove).Count == 2);
                // Approval notifies the employee who owns the leave.
                Assert.Equal((4, first.Guid("UserId")), ((int)LastNotification(app)["ObjectType"], LastNotification(app).Guid("UserId")));
                // After the reload, the first row left is the second leave.
                Views<Button>(Resource.Id.btnReject)[0].PerformClick();
                await Confirm("Are you sure you want to reject this leave request?");
                await Until(() => second.Num("Status") == 2 && Views<Button>(Resource.Id.btnApprove).Count == 1);
                Assert.Equal((5, second.Guid("UserId")), ((int)LastNotification(app)["ObjectType"], LastNotification(app).Guid("UserId")));

                // Only the cancelled row remains; approving it is refused, and the list then
                // reloads empty.
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                await Confirm("Are you sure you want to approve this leave request?");
                await Until(() => LastAlert() == "Only a pending leave request can be changed.");
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 0);
            }
        }

        [Fact]
        public async Task ATapOnATeamLeaveRowAsItGoesDoesNothing()
        {
            using (var app = new AppRun())
            {
                Leave(app, 0, new DateTime(2026, 12, 1));
                Leave(app, 0, new DateTime(2026, 12, 2));
                await app.OpenTeamScreen<TeamLeaveRequestsView>(Resource.Id.btnTeamLeaves);
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 2);
                // Holds the second row's button before the first approval reloads the list.
                var going = Views<Button>(Resource.Id.btnApprove)[1];
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                await Confirm("Are you sure you want to approve this leave request?");
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 1);
                // The kept button belongs to a row that is no longer shown; tapping it must open
                // no confirmation.
                going.PerformClick();
                Assert.Null(ActivityHost.TopDialog);
            }
        }

        [Fact]
        public async Task ApproveAllApprovesEveryPendingTeamLeave()
        {
            using (var app = new AppRun())
            {
                await app.OpenTeamScreen<TeamLeaveRequestsView>(Resource.Id.btnTeamLeaves);
                // With no rows loaded, Approve all answers with the no-pending alert rather than a
                // confirmation.
                Click(Resource.Id.btnApproveAll);
                await Until(() => LastAlert() == "You have no pending requests");
                Ok();

                var leaves = new[] { Leave(app, 0, new DateTime(2026, 12, 1)), Leave(app, 0, new DateTime(2026, 12, 2)) };
                // A rejected row, which Approve all leaves as it is.
                Leave(app, 2, new DateTime(2026, 12, 3));
                // Rows seeded after the screen loaded show only once it is opened again from the
                // team hub.
                ActivityHost.Back();
                await Screen<TeamRequestsView>();
                Click(Resource.Id.btnTeamLeaves);
                await Screen<TeamLeaveRequestsView>();
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 2);
                Click(Resource.Id.btnApproveAll);
                await Confirm("Are you sure you want to approve all the requests?");
                // Both pending rows become approved, and no approve buttons remain.
                await Until(() => leaves.All(l => l.Num("Status") == 1) && Views<Button>(Resource.Id.btnApprove).Count == 0);
                // The rejected row is still listed, last because of its older CreatedDate.
                await Until(() => Texts(Resource.Id.txtStatus).SequenceEqual(new[] { "Approved", "Approved", "Rejected" }));
                // One approval notification for each approved leave.
                Assert.Equal(2, app.Store.Table("Notifications").Count(n => n.Num("ObjectType") == 4));
            }
        }

        [Fact]
        public async Task AMembersLeaveHistoryOpensFromTheirRequest()
        {
            using (var app = new AppRun())
            {
                Leave(app, 0, new DateTime(2026, 12, 2));
                Leave(app, 2, new DateTime(2026, 11, 3));
                await app.OpenTeamScreen<TeamLeaveRequestsView>(Resource.Id.btnTeamLeaves);
                // The pending and the rejected row each show a header, and the pending one,
                // created later, comes first.
                await Until(() => Views<LinearLayout>(Resource.Id.llHeader).Count == 2);
                // A row's header opens the leave history of that row's member.
                Views<LinearLayout>(Resource.Id.llHeader)[0].PerformClick();
                await Screen<UserLeavesHistoryView>();
                await Until(() => Texts(Resource.Id.txtStatus).SequenceEqual(new[] { "Pending", "Rejected" }));
                // This is the seeded employee's name as the history shows it.
                Assert.Equal("Field Employee", View<TextView>(Resource.Id.txtName).Text);
            }
        }

        [Fact]
        public async Task TheTeamCalendarShowsEventsAndWhoIsOnLeaveOnADate()
        {
            using (var app = new AppRun())
            {
                // An approved 3-day leave that covers the day asked about, and a cancelled one-day
                // leave on that same day; both belong to the one employee.
                Leave(app, 1, new DateTime(2026, 12, 20), 3);
                Leave(app, 3, new DateTime(2026, 12, 21));
                await app.OpenTeamScreen<TeamLeaveRequestsView>(Resource.Id.btnTeamLeaves);
                Click(Resource.Id.btnTeamCalendar);
                var calendar = await Screen<TeamCalendarView>();
                // The first load asks for the leaves of no date after the events; its answer is let land first.
                await Until(() => calendar.ViewModel.TeamLeaveRequests != null && Texts(Resource.Id.txtEventName).SequenceEqual(new[] { "Foundation Day", "Harvest Festival" }));
                Type(Resource.Id.txtSelectedDate, "2026-12-21");
                Click(Resource.Id.btnWhoIsOnLeave);
                // The employee's name shows once for that day.
                await Until(() => Texts(Resource.Id.txtUserName).SequenceEqual(new[] { "Field Employee" }));
            }
        }
    }
}
