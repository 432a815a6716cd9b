/*
 * Runs the signed-in Android app against a test server whose tables the tests seed and read
 * through app.Store, covering check-in and check-out from the home dashboard, the attendance
 * section's logs, summary, calendar and regularization requests, and a manager's team
 * regularizations and attendance logs. Helpers read views and the home view model and insert
 * regularization rows, and some tests install Unreachable on BaseNetworkScopeFactory with named
 * calls to check that the screens go on working. Times are seeded from the UTC date and compared
 * with screen text after ToLocalTime.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using Calnetro.Core.Network;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Server;
using MvvmCross.Platforms.Android.Binding.Views;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The home dashboard's attendance, the attendance section with its regularizations, and the
    /// manager's team regularizations and attendance logs.
    /// </summary>
    public class HomeAttendanceTests
    {
        /// <summary>
        /// The UTC date, used for seeding server times; text on screen is compared after conversion
        /// with ToLocalTime.
        /// </summary>
        private static readonly DateTime Today = DateTime.UtcNow.Date;

        /// <summary>
        /// False when no view with that id exists yet, so it can be polled in Until while the
        /// screen loads.
        /// </summary>
        private static bool Shows(int id) => View<View>(id)?.Visibility == ViewStates.Visible;

        /// <summary>
        /// Throws unless the current activity is EmployeeMainView holding exactly one HomeView
        /// fragment.
        /// </summary>
        private static HomeViewModel Home() => ((EmployeeMainView)ActivityHost.Current).SupportFragmentManager.Fragments.OfType<HomeView>().Single().ViewModel;

        /// <summary>
        /// Inserts a request by the field employee to the admin for the given day, with in at 08:00
        /// and out at 17:00 of that day, and returns the row so tests can read or set its Status;
        /// the created times set the order the manager's list shows, which the team test relies on.
        /// </summary>
        private static JObject Regularization(AppRun app, int status, DateTime day, DateTime created) => app.Store.Insert("RegularizationRequests", new JObject
        {
            ["UserId"] = app.ServerUser("employee@melnetix.test")["Id"], ["ManagerId"] = app.ServerUser("admin@melnetix.test")["Id"],
            ["CycleId"] = app.ServerUser("employee@melnetix.test")["CurrentCycleId"], ["Date"] = day, ["InTime"] = day.AddHours(8),
            ["OutTime"] = day.AddHours(17), ["Reason"] = "Late bus", ["Status"] = status, ["CreatedDate"] = created
        });

        [Fact]
        public async Task TheHomeChecksInAndOutWhereTheUserIsAndCountsTheWorkedTime()
        {
            using (var app = new AppRun())
            {
                var attendance = app.Store.Table("Attendance");
                // A finished hour today, 3600 seconds, is why worked time reads 01:00 before and
                // just after check-in; it and the device position are set before start so both
                // check-in and check-out use them.
                attendance.Add(new JObject { ["UserId"] = app.ServerUser("admin@melnetix.test")["Id"], ["CheckInTime"] = Today, ["CheckOutTime"] = Today.AddHours(1), ["Duration"] = 3600 });
                (StandIn.Device.Latitude, StandIn.Device.Longitude) = (18.5249, 73.8567);
                await app.Start();
                await LogIn("admin@melnetix.test", "Admin@123");
                await Screen<EmployeeMainView>();
                await Until(() => Shows(Resource.Id.btnCheckIn));
                Assert.Equal("01:00", View<TextView>(Resource.Id.txtWorkedTime).Text);

                Click(Resource.Id.btnCheckIn);
                await Until(() => Shows(Resource.Id.btnCheckOut));
                var entry = attendance.Last();
                // The stored distance from the office for this position lies within 490 to 510,
                // and the address begins with the coordinates.
                Assert.InRange(entry.Num("DistanceFromOffice"), 490, 510);
                Assert.StartsWith("18.5249 N, 73.8567 E", entry.Str("CheckInAddress"));
                // The last check-in text is the stored check-in time in local time, in the dd MMM
                // yyyy hh:mm tt format.
                Assert.Equal(entry.Date("CheckInTime").Value.ToLocalTime().ToString("dd MMM yyyy hh:mm tt"), View<TextView>(Resource.Id.txtLastCheckIn).Text);
                Assert.Equal("01:00", View<TextView>(Resource.Id.txtWorkedTime).Text);
                // The home timer runs while checked in and is stopped again by check-out.
                Assert.True(Home().Timer.Enabled);

                Click(Resource.Id.btnCheckOut);
                await Until(() => Shows(Resource.Id.btnCheckIn));
                // Check-out fills the same row the check-in wrote.
                Assert.NotNull(entry.Date("CheckOutTime"));
                Assert.StartsWith("18.5249 N", entry.Str("CheckOutAddress"));
                Assert.Equal(entry.Date("CheckOutTime").Value.ToLocalTime().ToString("dd MMM yyyy hh:mm tt"), View<TextView>(Resource.Id.txtLastCheckOut).Text);
                Assert.False(Home().Timer.Enabled);
            }
        }

        [Fact]
        public async Task AnOrganizationWithoutPermissionsChecksInWithoutALocation()
        {
            using (var app = new AppRun())
            {
                // With the organization's Permissions cleared, check-in still succeeds but records
                // no address.
                app.Store.Table("Organizations")[0]["Permissions"] = null;
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Until(() => Shows(Resource.Id.btnCheckIn));
                Click(Resource.Id.btnCheckIn);
                await Until(() => Shows(Resource.Id.btnCheckOut));
                Assert.Null(app.Store.Table("Attendance").Last().Str("CheckInAddress"));
            }
        }

        [Fact]
        public async Task MarkingAttendanceNeedsGpsTheLocationPermissionAndAFacePhotoWhereAsked()
        {
            using (var app = new AppRun())
            {
                var store = app.Store;
                // Face-based attendance is turned on, and the row count is kept to show that
                // failed attempts add nothing.
                store.Table("Organizations")[0].Obj("Permissions")["AllowFRBasedAttendance"] = true;
                var entries = store.Table("Attendance").Count;
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Until(() => Shows(Resource.Id.btnCheckIn));

                // With GPS off the app alerts and, after Ok, opens the location source settings.
                StandIn.Device.GpsEnabled = false;
                Click(Resource.Id.btnCheckIn);
                Assert.Equal(Text("msgEnableLocation"), LastAlert());
                Ok();
                Assert.Contains(ActivityHost.ExternalIntents, i => i.Action == Android.Provider.Settings.ActionLocationSourceSettings);

                StandIn.Device.GpsEnabled = true;
                // A denied location permission stops the check-in with its own alert, even with a
                // photo queued.
                StandIn.Device.Permissions[Permission.Location] = PermissionStatus.Denied;
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("face.jpg", new byte[] { 0xFF, 0xD8, 1 }));
                Click(Resource.Id.btnCheckIn);
                await Until(() => LastAlert() == Text("msgLocationPermissionDenied"));
                Ok();

                StandIn.Device.Permissions.Clear();
                // An empty photo is refused as invalid and no attendance row is written.
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("face.jpg", new byte[0]));
                Click(Resource.Id.btnCheckIn);
                await Until(() => LastAlert() == Text("msgInvalidImage"));
                Ok();
                Assert.Equal(entries, store.Table("Attendance").Count);

                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("face.jpg", new byte[] { 0xFF, 0xD8, 1 }));
                Click(Resource.Id.btnCheckIn);
                await Until(() => Shows(Resource.Id.btnCheckOut));
                // With permission and a non-empty photo the check-in succeeds, and the row records
                // AttendanceMode 1.
                Assert.Equal(1, store.Table("Attendance").Last().Num("AttendanceMode"));
            }
        }

        [Fact]
        public async Task TheAttendanceSectionShowsTheLogsSummaryAndCalendarWhileLeavesNeedAManager()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Tap("Leaves");
                // The admin has no manager, so Leaves only alerts and the main view stays.
                await Until(() => LastAlert() == "You cannot request for a leave as don't have a manager assigned to you");
                Ok();
                Assert.IsType<EmployeeMainView>(ActivityHost.Current);

                await Tap("Attendance");
                await Screen<AttendanceMainView>();
                // Eleven log dates load; only eight offer Regularize, and the second log shows
                // these in and out times.
                await Until(() => Views<TextView>(Resource.Id.txtDate).Count == 11);
                Assert.Equal("09:02 AM", Views<TextView>(Resource.Id.txtInTime)[1].Text);
                Assert.Equal("06:05 PM", Views<TextView>(Resource.Id.txtOutTime)[1].Text);
                Assert.Equal(8, Views<TextView>(Resource.Id.txtRegularize).Count);

                // A day older than a week shows no Regularize, and a tap on it opens no form.
                Views<View>(Resource.Id.llLog)[10].PerformClick();
                // The summary tab loading while the activity is unchanged shows that the tap on
                // the old day opened nothing.
                Click(Resource.Id.btnTabSummary);
                await Until(() => View<TextView>(Resource.Id.txtRemainingRegularizations)?.Text == "3");
                Assert.IsType<AttendanceMainView>(ActivityHost.Current);
                // Average working time reads 08:53, and the last check-out is yesterday at 18:05
                // UTC shown in local time.
                Assert.Equal("08:53", View<TextView>(Resource.Id.txtAverageWorkingTime).Text);
                Assert.Equal(Today.AddDays(-1).AddHours(18).AddMinutes(5).ToLocalTime().ToString("dd MMM yyyy hh:mm tt"), View<TextView>(Resource.Id.txtLastCheckOut).Text);

                // The calendar tab shows the seeded events, including an optional holiday.
                Click(Resource.Id.btnTabCalendar);
                await Until(() => Texts(Resource.Id.txtEventName).Contains("Foundation Day"));
                Assert.Contains("Optional Holiday", Texts(Resource.Id.txtEventTime));
            }
        }

        [Fact]
        public async Task ALogIsRegularizedAndTheRequestCancelledFromItsPagedTab()
        {
            using (var app = new AppRun())
            {
                // Ten requests with Status 2 a month back, created a day apart, fill the
                // regularization history; with the new one they make the eleven counted below.
                for (var i = 0; i < 10; i++)
                {
                    Regularization(app, 2, Today.AddDays(-30), DateTime.UtcNow.AddDays(-30 - i));
                }
                await app.StartEmployee();
                await Tap("Attendance");
                await Screen<AttendanceMainView>();
                // The employee's log list holds five days.
                await Until(() => Views<View>(Resource.Id.llLog).Count == 5);

                // On the first log a reason without a check-in time is refused, and Back leaves
                // without a request.
                Views<TextView>(Resource.Id.txtRegularize)[0].PerformClick();
                await Screen<CreateRegularizationRequestView>();
                Type(Resource.Id.txtReason, "Forgot");
                Click(Resource.Id.btnSubmit);
                Assert.Equal("Please enter check in time", LastAlert());
                Ok();
                ActivityHost.Back();

                await Screen<AttendanceMainView>();
                // On the second log a check-in time without a reason is refused; adding a reason
                // submits.
                Views<TextView>(Resource.Id.txtRegularize)[1].PerformClick();
                await Screen<CreateRegularizationRequestView>();
                Type(Resource.Id.txtCheckInTime, "09:00");
                Click(Resource.Id.btnSubmit);
                Assert.Equal("Please enter reason", LastAlert());
                Ok();
                Type(Resource.Id.txtReason, "Forgot to check in");
                Click(Resource.Id.btnSubmit);
                await Screen<AttendanceMainView>();
                var request = app.Store.Table("RegularizationRequests").Single(r => r.Num("Status") == 0);
                // new DateTime(Ticks) drops the UTC kind, so ToUniversalTime reads yesterday 09:00
                // as local time; the request stores that instant, while RecordedInTime keeps the
                // log's own 09:30.
                Assert.Equal(new DateTime(Today.AddDays(-1).Ticks).AddHours(9).ToUniversalTime(), request.Date("InTime"));
                Assert.Equal(Today.AddDays(-1).AddHours(9.5), request.Date("RecordedInTime"));
                Assert.Equal(app.ServerUser("admin@melnetix.test").Guid("Id"), request.Guid("ManagerId"));
                // The admin, as manager, is notified of the new request.
                Assert.NotNull(app.Notification("admin@melnetix.test", 0));
                // The requested day offers Regularize no more.
                await Until(() => ((ViewGroup)Views<View>(Resource.Id.llLog)[1]).FindViewById(Resource.Id.txtRegularize).Visibility == ViewStates.Gone);
                // One fewer Regularize link is left, four in all.
                Assert.Equal(4, Views<TextView>(Resource.Id.txtRegularize).Count);

                Click(Resource.Id.btnTabRegularizations);
                await Until(() => Views<TextView>(Resource.Id.txtStatus).Count == 11);
                // Only the new pending request offers Cancel; confirming sets Status 3, notifies
                // the admin and removes the Cancel link.
                Views<TextView>(Resource.Id.txtCancel).Single().PerformClick();
                Ok();
                await Until(() => request.Num("Status") == 3);
                Assert.NotNull(app.Notification("admin@melnetix.test", 6));
                await Until(() => Views<TextView>(Resource.Id.txtCancel).Count == 0);
            }
        }

        [Fact]
        public async Task ALogIsRegularizedWhileTheSummaryCannotLoad()
        {
            using (var app = new AppRun())
            {
                await app.StartEmployee();
                // Unreachable is installed for GetUserAttendanceSummary after start, so only
                // screens loaded later meet it.
                BaseNetworkScopeFactory.Factory = new Unreachable("GetUserAttendanceSummary");
                await Tap("Attendance");
                await Screen<AttendanceMainView>();
                Click(Resource.Id.btnTabSummary);
                // The summary tab still shows its view, and the logs tab still lets a day be
                // regularized and submitted.
                await Until(() => View<TextView>(Resource.Id.txtRemainingRegularizations) != null);
                Click(Resource.Id.btnTabLogs);
                await Until(() => Views<TextView>(Resource.Id.txtRegularize).Count > 1);
                Views<TextView>(Resource.Id.txtRegularize)[1].PerformClick();
                await Screen<CreateRegularizationRequestView>();
                Type(Resource.Id.txtCheckInTime, "09:00");
                Type(Resource.Id.txtReason, "Forgot to check in");
                Click(Resource.Id.btnSubmit);
                await Screen<AttendanceMainView>();
            }
        }

        [Fact]
        public async Task ARequestIsCancelledWhileTheLogsAndSummaryCannotLoad()
        {
            using (var app = new AppRun())
            {
                // A pending request for today is seeded so the Regularizations tab has one Cancel
                // link.
                var request = Regularization(app, 0, DateTime.Now.Date, DateTime.UtcNow);
                await app.StartEmployee();
                // Here both GetAttendanceLogs and GetUserAttendanceSummary are given to
                // Unreachable; cancelling still sets Status 3 and the HUD shows its success text.
                BaseNetworkScopeFactory.Factory = new Unreachable("GetAttendanceLogs", "GetUserAttendanceSummary");
                await Tap("Attendance");
                await Screen<AttendanceMainView>();
                Click(Resource.Id.btnTabSummary);
                await Until(() => View<TextView>(Resource.Id.txtRemainingRegularizations) != null);
                Click(Resource.Id.btnTabRegularizations);
                await Until(() => Views<TextView>(Resource.Id.txtCancel).Count == 1);
                Views<TextView>(Resource.Id.txtCancel).Single().PerformClick();
                Ok();
                await Until(() => request.Num("Status") == 3 && AndroidHUD.AndHUD.Shared.History.Contains("Request cancelled successfully."));
            }
        }

        [Fact]
        public async Task TheManagerApprovesRejectsAndApprovesAllTeamRegularizations()
        {
            using (var app = new AppRun())
            {
                // Four pending requests on the last four days, each created a minute before the
                // one before it, so the list shows them newest first, with first at index 0.
                var (first, second, third, fourth) = (Regularization(app, 0, Today.AddDays(-1), DateTime.UtcNow), Regularization(app, 0, Today.AddDays(-2), DateTime.UtcNow.AddMinutes(-1)),
                    Regularization(app, 0, Today.AddDays(-3), DateTime.UtcNow.AddMinutes(-2)), Regularization(app, 0, Today.AddDays(-4), DateTime.UtcNow.AddMinutes(-3)));
                await app.OpenTeamScreen<TeamRegularizationRequestsView>(Resource.Id.btnTeamRegularizations);
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 4);

                // Cancel on the confirmation leaves the request pending at Status 0.
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                Cancel();
                Assert.Equal(0, first.Num("Status"));
                // Approving sets Status 1, writes an attendance row for that day whose check-in is
                // the request's 08:00, and notifies the employee.
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                Ok();
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 3);
                Assert.Equal(1, first.Num("Status"));
                var employeeId = app.ServerUser("employee@melnetix.test").Guid("Id");
                Assert.Equal(Today.AddDays(-1).AddHours(8), app.Store.Table("Attendance").Single(e => e.Guid("UserId") == employeeId && e.Date("CheckInTime")?.Date == Today.AddDays(-1)).Date("CheckInTime"));
                Assert.NotNull(app.Notification("employee@melnetix.test", 1));

                // Reject acts on the top request, now second, setting Status 2.
                Views<Button>(Resource.Id.btnReject)[0].PerformClick();
                Ok();
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 2);
                Assert.Equal(2, second.Num("Status"));

                // fourth is changed on the server behind the list, so approving it at index 1
                // brings the server's refusal; after Ok the list drops it.
                fourth["Status"] = 3;
                Views<Button>(Resource.Id.btnApprove)[1].PerformClick();
                Ok();
                await Until(() => LastAlert() == "Only a pending request can be changed.");
                Ok();
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 1);

                // Approve all approves third, the last pending one; with none left, the next press
                // only alerts.
                Click(Resource.Id.btnApproveAll);
                Ok();
                await Until(() => Views<Button>(Resource.Id.btnApprove).Count == 0);
                Assert.Equal(1, third.Num("Status"));
                Click(Resource.Id.btnApproveAll);
                Assert.Equal("You have no pending requests", LastAlert());
            }
        }

        [Fact]
        public async Task TheManagerMarksATeamMemberAbsentFromTheTeamAttendanceLogs()
        {
            using (var app = new AppRun())
            {
                var employee = app.ServerUser("employee@melnetix.test");
                // A total LoP of 0 gives the employee no LoP to take.
                employee["TotalLOP"] = 0;
                var day = Today.AddDays(-1);
                await app.OpenTeamScreen<TeamAttendanceLogsView>(Resource.Id.btnTeamAttendanceLogs);
                await Until(() => Texts(Resource.Id.txtName).SequenceEqual(new[] { "Field Employee" }));
                // The date is typed as yyyy-MM-dd, and the row then shows yesterday's 09:30 in
                // local h:mm tt.
                Type(Resource.Id.txtDate, day.ToString("yyyy-MM-dd"));
                await Until(() => Views<TextView>(Resource.Id.txtInTime).SingleOrDefault()?.Text == day.AddHours(9.5).ToLocalTime().ToString("h:mm tt"));

                Click(Resource.Id.btnMarkAbsent);
                var screen = await Screen<MarkAbsentView>();
                // Without a reason, submit is refused first.
                Click(Resource.Id.btnSubmit);
                Assert.Equal("Please enter reason", LastAlert());
                Ok();
                Type(Resource.Id.txtReason, "Did not come");
                // The test waits for the leaves summary so that the remaining count shown for the
                // second type is 0.
                await Until(() => screen.ViewModel.LeavesSummary != null);
                View<MvxSpinner>(Resource.Id.spnLeaveType).SetSelection(1);
                Assert.Equal("Remaining : 0", View<TextView>(Resource.Id.txtRemainingLeaves).Text);
                Click(Resource.Id.btnSubmit);
                // The second type is refused with no balance left; the first type then submits.
                Assert.Equal("No remaining LoP's", LastAlert());
                Ok();
                View<MvxSpinner>(Resource.Id.spnLeaveType).SetSelection(0);
                Click(Resource.Id.btnSubmit);

                await Screen<TeamAttendanceLogsView>();
                var leave = app.Store.Table("LeaveRequests").Single(l => l.Str("Reason") == "Did not come");
                // The leave saved is for the employee and that day, with Status, LeaveType and
                // NoOfDays each 1, acted on by the admin, and the employee is notified.
                Assert.Equal((employee.Guid("Id"), 1.0, 1.0, 1.0, day), (leave.Guid("UserId"), leave.Num("Status"), leave.Num("LeaveType"), leave.Num("NoOfDays"), leave.Date("EndDate").Value.Date));
                Assert.Equal(app.ServerUser("admin@melnetix.test").Guid("Id"), leave.Guid("ActionBy"));
                Assert.NotNull(app.Notification("employee@melnetix.test", 4));
                // Back on the logs, the absent day shows one leave marker.
                await Until(() => Views<TextView>(Resource.Id.txtLeave).Count == 1);
            }
        }

        [Fact]
        public async Task AnAbsenceTypeIsPickedWhileTheBalanceCannotLoad()
        {
            using (var app = new AppRun())
            {
                await app.OpenTeamScreen<TeamAttendanceLogsView>(Resource.Id.btnTeamAttendanceLogs);
                // With GetUserLeavesSummary given to Unreachable, the remaining text stays empty
                // and submit gives the connection error alert.
                BaseNetworkScopeFactory.Factory = new Unreachable("GetUserLeavesSummary");
                await Until(() => Texts(Resource.Id.txtName).SequenceEqual(new[] { "Field Employee" }));
                Click(Resource.Id.btnMarkAbsent);
                await Screen<MarkAbsentView>();
                View<MvxSpinner>(Resource.Id.spnLeaveType).SetSelection(1);
                Assert.Equal("Remaining : ", View<TextView>(Resource.Id.txtRemainingLeaves).Text);
                Type(Resource.Id.txtReason, "Did not come");
                Click(Resource.Id.btnSubmit);
                Assert.Equal(Text("msgConnectionError"), LastAlert());
            }
        }
    }
}
