/*
 * Runs the login and account flows from the login screen or the signed-in home. Each outcome is
 * checked in up to three places: the view that becomes current, the user kept on the device
 * through KeyDataService under CurrentUser, and the user row on the server. Stored PasswordHash
 * values match what Sha256CryptoProvider computes, and Hash reuses that provider so tests can
 * compare them. The seeded employee goes to the change-password screen after logging in unless a
 * test sets HasChangedPassword first.
 */
using System.Threading.Tasks;
using Android.App;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Droid;
using MelneTix.Droid.Views.Contractor;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Login;
using MelneTix.Server;
using MvvmCross.DroidX.RecyclerView;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The login and security jobs, from the screens a user starts them on.
    /// </summary>
    public class LoginSecurityTests
    {
        private static string Hash(string password) => new global::Calnetro.Core.Security.Sha256CryptoProvider().ComputeHash(password);

        [Fact]
        public async Task TheChosenLanguageIsUsedAndKeptForTheNextStart()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                Assert.Equal(Text("msgLogin"), View<Android.Widget.Button>(Resource.Id.btnLogin).Text);
                // The second row of the language list is Hindi, as the labels checked next show.
                View<MvxRecyclerView>(Resource.Id.rvLanguages).GetChildAt(1).PerformClick();
                AssertHindiLabels();
                // Login with both fields empty is refused with the message in the chosen language.
                Click(Resource.Id.btnLogin);
                Assert.Equal(Text("msgUserPassEmpty", "hi-IN"), LastAlert());

                // After the restart the Hindi labels must still show, so the choice outlives the
                // run.
                app.Restart();
                await app.Start();
                AssertHindiLabels();
                // A username alone still gets the empty-fields message, because the password is
                // blank.
                Type(Resource.Id.txtUsername, "admin@melnetix.test");
                Click(Resource.Id.btnLogin);
                Assert.Equal(Text("msgUserPassEmpty", "hi-IN"), LastAlert());
            }
        }

        private static void AssertHindiLabels()
        {
            Assert.Equal(Text("msgLogin", "hi-IN"), View<Android.Widget.Button>(Resource.Id.btnLogin).Text);
            Assert.Equal(Text("msgForgotPassword", "hi-IN"), View<Android.Widget.Button>(Resource.Id.btnForgotPassword).Text);
            Assert.Equal(Text("msgUsername", "hi-IN"), View<Android.Widget.EditText>(Resource.Id.txtUsername).Hint);
        }

        /// <summary>
        /// Each case is a role or a state: the admin goes to the employee home, the contractor logs
        /// in with a phone number and lands on the workers list, and the seeded employee is sent to
        /// change the password.
        /// </summary>
        [Theory]
        [InlineData("admin@melnetix.test", "Admin@123", typeof(EmployeeMainView))]
        [InlineData("9000000003", "Contractor@123", typeof(ContractWorkersListView))]
        [InlineData("employee@melnetix.test", "Employee@123", typeof(ChangePasswordView))]
        public async Task LoggingInOpensTheScreenOfTheUsersRoleAndState(string user, string password, System.Type screen)
        {
            using (var app = new AppRun())
            {
                await app.Start();
                await LogIn(user, password);
                // Checks the current activity against the expected type, because the type comes in
                // as test data.
                await Until(() => screen.IsInstanceOfType(ActivityHost.Current));
                // A successful login keeps the user on the device.
                Assert.NotNull(new KeyDataService().Find<UserDto>("CurrentUser"));
            }
        }

        [Fact]
        public async Task AWrongPasswordIsRefusedWithTheMessage()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                // The first letter is lowercase, so the password does not match.
                await LogIn("admin@melnetix.test", "admin@123");
                // The refusal shows as a HUD message rather than an alert, and the app stays on
                // login with no user kept.
                await Until(() => AndroidHUD.AndHUD.Shared.History.Contains(Text("msgWrongLoginInformation")));
                Assert.IsType<LoginView>(ActivityHost.Current);
                Assert.Null(new KeyDataService().Find<UserDto>("CurrentUser"));
            }
        }

        [Fact]
        public async Task ForgotPasswordSendsTheResetLinkAndCloses()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                Click(Resource.Id.btnForgotPassword);
                await Screen<ForgotPasswordView>();
                Type(Resource.Id.txtEmail, "employee@melnetix.test");
                // A known email gets one reset code stored on the server, and dismissing the alert
                // returns to login.
                Click(Resource.Id.btnSendEmail);
                await Until(() => LastAlert() == Text("msgResetLinkSent"));
                Ok();
                await Screen<LoginView>();
                Assert.Single(app.Store.Table("PasswordResetCodes"));
            }
        }

        [Fact]
        public async Task ForgotPasswordChecksShowTheirMessageAndLeaveNoOverlay()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                Click(Resource.Id.btnForgotPassword);
                await Screen<ForgotPasswordView>();
                Click(Resource.Id.btnSendEmail);
                // An empty email is answered with a toast; the pattern match also waits until the
                // dialogs instance is the recording one.
                await Until(() => Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.RecordingUserDialogs d && d.LastToast == Text("msgEnterDetails"));
                // This address lacks a domain suffix, so it fails the format check, again with a
                // toast.
                Type(Resource.Id.txtEmail, "field.employee@melnetix");
                Click(Resource.Id.btnSendEmail);
                await Until(() => ((Acr.UserDialogs.RecordingUserDialogs)Acr.UserDialogs.UserDialogs.Instance).LastToast == Text("msgEmailInvalid"));
                // Neither check leaves the HUD showing or stores a reset code.
                Assert.False(AndroidHUD.AndHUD.Shared.IsShowing);
                Assert.Empty(app.Store.Table("PasswordResetCodes"));
            }
        }

        [Fact]
        public async Task TheFirstLoginForcesAPasswordChangeBeforeTheFace()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                await LogIn("employee@melnetix.test", "Employee@123");
                await Screen<ChangePasswordView>();
                Type(Resource.Id.txtPassword, "Secret@456");
                Type(Resource.Id.txtConfirmPassword, "Secret@45");
                Click(Resource.Id.btnUpdatePassword);
                // The mismatched confirmation is refused at once; the alert is there as soon as
                // the click returns.
                Assert.Equal(Text("msgPasswordDontMatch"), LastAlert());

                Type(Resource.Id.txtConfirmPassword, "Secret@456");
                Click(Resource.Id.btnUpdatePassword);
                // The matching pair moves on to face registration and stores the new hash with
                // HasChangedPassword set.
                await Screen<AddUserFaceView>();
                var stored = app.ServerUser("employee@melnetix.test");
                Assert.Equal(Hash("Secret@456"), (string)stored["PasswordHash"]);
                Assert.True((bool)stored["HasChangedPassword"]);
            }
        }

        [Fact]
        public async Task AFacePhotoIsRegisteredAndTheMainScreenOpens()
        {
            using (var app = new AppRun())
            {
                // Set so that login skips the password change and goes straight to the face
                // screen.
                app.ServerUser("employee@melnetix.test")["HasChangedPassword"] = true;
                await app.Start();
                await LogIn("employee@melnetix.test", "Employee@123");
                await Screen<AddUserFaceView>();
                // The photo is queued before the capture tap so that the capture takes it.
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("face.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }));
                Click(Resource.Id.btnCaptureFace);
                await Screen<EmployeeMainView>();
                // Both the server row and the user kept on the device record the face.
                Assert.True((bool)app.ServerUser("employee@melnetix.test")["HasAddedFace"]);
                Assert.True(new KeyDataService().Find<UserDto>("CurrentUser").HasAddedFace);
            }
        }

        [Fact]
        public async Task ThePasswordIsChangedFromTheSideMenu()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                await Screen<EmployeeMainView>();
                await Tap("Change Password");
                await Screen<UpdatePasswordView>();
                Type(Resource.Id.txtCurrentPassword, "Admin@12");
                Type(Resource.Id.txtNewPassword, "Admin@456");
                Type(Resource.Id.txtConfirmPassword, "Admin@456");
                Click(Resource.Id.btnUpdatePassword);
                // A wrong current password is answered with this alert, and nothing is changed
                // yet.
                Assert.Equal("Current password is incorrect", LastAlert());

                Type(Resource.Id.txtCurrentPassword, "Admin@123");
                Click(Resource.Id.btnUpdatePassword);
                // The success alert appears; dismissing it returns home, and the server holds the
                // new hash.
                await Until(() => LastAlert() == "Password changed successfully");
                Ok();
                await Screen<EmployeeMainView>();
                Assert.Equal(Hash("Admin@456"), (string)app.ServerUser("admin@melnetix.test")["PasswordHash"]);
            }
        }

        [Fact]
        public async Task LoggingOutForgetsTheUserHereAndTheDeviceTokenOnTheServer()
        {
            using (var app = new AppRun())
            {
                // A token stored on the device before the start is sent with the login.
                app.StoreOnDevice("FcmToken", "device-token-1");
                await app.Start();
                await LogIn("admin@melnetix.test", "Admin@123");
                await Screen<EmployeeMainView>();
                await Until(() => View<Android.Widget.TextView>(Resource.Id.txtHomeUserName).Text == "Admin Manager");
                Assert.Equal("device-token-1", (string)app.ServerUser("admin@melnetix.test")["FcmToken"]);

                // Logout asks first; after OK the app returns to login and forgets the user on the
                // device.
                Click(Resource.Id.btnLogout);
                Assert.Equal(Text("msgSureLogout"), LastAlert());
                Ok();
                await Screen<LoginView>();
                Assert.Null(new KeyDataService().Find<UserDto>("CurrentUser"));
                // The server-side clearing of the token is waited for rather than asserted at
                // once.
                await Until(() => string.IsNullOrEmpty((string)app.ServerUser("admin@melnetix.test")["FcmToken"]));
            }
        }

        [Fact]
        public async Task TheFirstDashboardLoadRecordsTheLogin()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("admin@melnetix.test");
                // Opening home once records exactly one login row.
                await Until(() => app.Store.Table("LoginHistory").Count == 1);
                await Until(() => View<Android.Widget.TextView>(Resource.Id.txtHomeUserName)?.Text == "Admin Manager");
            }
        }

        [Fact]
        public async Task AnOutdatedVersionOpensTheUpdateScreenWhoseButtonOpensTheStorePage()
        {
            using (var app = new AppRun())
            {
                // A version below the server's 1.0 sends a signed-in start to the update screen.
                StandIn.Device.AppVersion = "0.9";
                await app.StartSignedIn("admin@melnetix.test");
                var screen = await Screen<UpdateAppView>();
                Assert.Equal("1.0", screen.ViewModel.AppVersion.Version);
                // The update button opens the store page on the device.
                Click(Resource.Id.btnUpdateApp);
                await Until(() => StandIn.Device.OpenedUrls.Contains("https://example.com/melnetix/android"));
            }
        }
    }
}
