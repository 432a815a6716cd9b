/*
 * Covers the notification bell, push handling and profile editing. Pushes go through
 * CloudMessaging.Send and land in Posted, the dictionary of shown notifications keyed by id, where
 * a later one under the same id replaces the earlier. A test taps a notification by sending its
 * ContentIntent, then waits for the screen that opens; that screen's Intent carries the push's
 * data as extras. Push fills the data with a fresh ObjectId, TenantId and click_action, or leaves
 * the data null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Firebase.Messaging;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Login;
using MelneTix.Server;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// Notifications (the bell and the push messages) and the user's own profile.
    /// </summary>
    public class NotificationsProfileTests
    {
        private static Dictionary<int, Notification> Posted => NotificationManager.FromContext(null).Posted;

        /// <summary>
        /// A push as the server sends it: a notification naming its click_action, and data.
        /// </summary>
        private static RemoteMessage Push(string clickAction, bool withData = true) => new RemoteMessage(
            withData ? new Dictionary<string, string> { ["ObjectId"] = Guid.NewGuid().ToString(), ["TenantId"] = "melnetix", ["click_action"] = clickAction } : null,
            new RemoteMessage.Notification { Title = "MelneTix", Body = clickAction, ClickAction = clickAction });

        [Fact]
        public async Task TheBellListsTheUsersNotificationsAPageAtATime()
        {
            using (var app = new AppRun())
            {
                var store = app.Store;
                var adminId = (Guid)app.ServerUser("admin@melnetix.test")["Id"];
                // Twenty-five leave notifications, each stamped i seconds ahead of now, so the
                // 25th is the newest.
                for (var i = 1; i <= 25; i++)
                {
                    store.Notify(adminId, (int)NotificationObjectType.LeaveRequest, Guid.NewGuid(), "Leave request " + i, "Field Employee asks for a leave.")["CreatedDate"] = DateTime.UtcNow.AddSeconds(i);
                }
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                Click(Resource.Id.btnNotifications);
                await Screen<NotificationView>();
                // The 25 seeded notifications plus the two reminders the admin already has.
                await Until(() => Views<TextView>(Resource.Id.txtTitle).Count == 27);
                var titles = Texts(Resource.Id.txtTitle);
                // Newest first: the highest i leads, and the reminders come last.
                Assert.Equal(new[] { "Leave request 25", "Leave request 24" }, titles.Take(2));
                Assert.Equal(new[] { "Check-in reminder", "Check-out reminder" }, titles.Skip(25));
            }
        }

        [Fact]
        public async Task TheTokenIsSentWithTheLoginAndEachPushShowsANotificationThatOpensItsScreen()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                // A token issued before login is kept on the device and sent to the server when
                // the user logs in.
                CloudMessaging.IssueToken("push-token-1");
                Assert.Equal("push-token-1", new KeyDataService().Find<string>("FcmToken"));
                await LogIn("admin@melnetix.test", "Admin@123");
                await Screen<EmployeeMainView>();
                Assert.Equal("push-token-1", (string)app.ServerUser("admin@melnetix.test")["FcmToken"]);

                // A push without data is not shown at all.
                CloudMessaging.Send(Push("LeaveRequest", withData: false));
                Assert.Empty(Posted);
                foreach (var type in Enum.GetNames<NotificationObjectType>())
                {
                    CloudMessaging.Send(Push(type));
                }
                // The ids posted for the pushes sent by type name run from 1 to 16.
                Assert.Equal(Enumerable.Range(1, 16), Posted.Keys.OrderBy(id => id));
                // Each notification's intent names its screen; sending id 4 opens the team leave
                // list.
                Assert.Equal(typeof(LeavesMainView), Posted[5].ContentIntent.Intent.ComponentType);
                Posted[4].ContentIntent.Send();
                await Screen<TeamLeaveRequestsView>();
            }
        }

        [Fact]
        public async Task APushTappedWhileTheAppIsClosedOpensLoginWithNoUserElseItsScreen()
        {
            using (var app = new AppRun())
            {
                // With the app never started, tapping the push opens login, and the login screen
                // receives the push's click_action.
                CloudMessaging.Send(Push("LeaveApproved"));
                Posted[CloudMessaging.TrayId].ContentIntent.Send();
                var login = await Screen<LoginView>();
                Assert.Equal("LeaveApproved", login.Intent.GetStringExtra("click_action"));

                // With a user kept on the device, the same kind of tap opens the home screen
                // instead.
                app.Restart();
                app.StoreOnDevice("CurrentUser", app.SeededUser("admin@melnetix.test"));
                CloudMessaging.Send(Push("CheckInReminder"));
                Posted[CloudMessaging.TrayId].ContentIntent.Send();
                await Screen<EmployeeMainView>();
            }
        }

        [Fact]
        public async Task PushesForOneScreenEachOpenItWithTheirOwnData()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                CloudMessaging.Send(Push("RegularizationApproved"));
                CloudMessaging.Send(Push("RegularizationRejected"));
                // Both regularization pushes open the attendance screen; the notification under id
                // 3 carries the later push's click_action.
                Posted[3].ContentIntent.Send();
                Assert.Equal("RegularizationRejected", (await Screen<AttendanceMainView>()).Intent.GetStringExtra("click_action"));

                var (first, second) = (Push("LeaveRequest"), Push("LeaveRequest"));
                CloudMessaging.Send(first);
                CloudMessaging.Send(second);
                // Two pushes of the same type: the notification under id 4 carries the second
                // push's ObjectId.
                Posted[4].ContentIntent.Send();
                Assert.Equal(second.Data["ObjectId"], (await Screen<TeamLeaveRequestsView>()).Intent.GetStringExtra("ObjectId"));
            }
        }

        [Fact]
        public async Task TheProfileIsSavedFromTheSideMenuAndTheNewPictureShows()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Tap("Your Profile");
                await Screen<MyProfileView>();
                // An empty name and then a malformed email are each refused with an alert at once.
                Type(Resource.Id.txtName, "");
                Click(Resource.Id.btnSave);
                Assert.Equal(Text("msgEnterName"), LastAlert());
                Type(Resource.Id.txtName, "Admin Boss");
                Type(Resource.Id.txtEmail, "admin@melnetix");
                Click(Resource.Id.btnSave);
                Assert.Equal(Text("msgEmailInvalid"), LastAlert());
                // The server refuses another user's email.
                Type(Resource.Id.txtEmail, "employee@melnetix.test");
                Click(Resource.Id.btnSave);
                await Until(() => LastAlert() == "A user with this email already exists.");

                var photo = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 4, 2 };
                // Queued before the change-image tap, which picks the photo and shows it before
                // any save.
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("me.jpg", photo));
                Click(Resource.Id.btnChangeImage);
                await Until(() => View<ImageView>(Resource.Id.ivProfile).ImageBitmap?.Bytes.SequenceEqual(photo) == true);
                // The admin's own email passes, and the save stores the name and the picture.
                Type(Resource.Id.txtEmail, "admin@melnetix.test");
                Click(Resource.Id.btnSave);
                await Until(() => app.ServerUser("admin@melnetix.test")["ProfileImageUrl"] != null);
                Assert.Equal("Admin Boss", (string)app.ServerUser("admin@melnetix.test")["Name"]);
                // Back at home, the header shows the new picture too.
                ActivityHost.Back();
                await Screen<EmployeeMainView>();
                await Until(() => View<ImageView>(Resource.Id.ivProfile).ImageBitmap?.Bytes.SequenceEqual(photo) == true);
            }
        }

        [Fact]
        public async Task TheSideMenusFaqIsComingSoonAndLogoutAsksFirst()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                await Until(() => View<TextView>(Resource.Id.txtHomeUserName)?.Text == "Admin Manager");
                await Tap("FAQ");
                await Until(() => LastAlert() == "This feature will be available soon");
                Ok();
                // The fifth navigation row leads to logout, which asks before signing out.
                View<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.rvNavigationOptions).GetChildAt(4).PerformClick();
                await Until(() => LastAlert() == Text("msgSureLogout"));
                Ok();
                await Screen<LoginView>();
                Assert.Null(new KeyDataService().Find<MelneTix.Core.Security.Contract.Dto.UserDto>("CurrentUser"));
            }
        }
    }
}
