/*
 * Runs the Android app against a test server through AppRun, tapping and typing on real screens to
 * cover a contractor's worker list, the worker form with its face step and review, the tablet
 * presenter, and an admin's user list with add, edit and delete. Each test checks what the screens
 * show, the alerts raised and the records the server then holds, read through ServerUser.
 * OpenForm, Proceed and OpenUsers carry shared steps and must run on the screens they expect.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Droid;
using MelneTix.Droid.Views.Contractor;
using MelneTix.Droid.Views.Employee.Users;
using MelneTix.Droid.Views.Login;
using MelneTix.Server;
using MvvmCross;
using MvvmCross.Presenters;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The contractor's workers and the admin's users, from the screens a user starts them on.
    /// </summary>
    public class ContractorUsersTests
    {
        /// <summary>
        /// Waits until the shift spinner has three children, since Proceed clicks the child at
        /// index 2 and would fail on a list still loading.
        /// </summary>
        private static async Task OpenForm()
        {
            Click(Resource.Id.btnAddWorker);
            await Screen<ContractWorkerFormView>();
            await Until(() => View<Spinner>(Resource.Id.spnShift).ChildCount == 3);
        }

        /// <summary>
        /// A new worker's email, the second shift and the female gender, then Proceed.
        /// </summary>
        private static void Proceed(string email)
        {
            Type(Resource.Id.txtEmail, email);
            View<Spinner>(Resource.Id.spnShift).GetChildAt(2).PerformClick();
            View<Spinner>(Resource.Id.spnGender).GetChildAt(2).PerformClick();
            Click(Resource.Id.btnProceed);
        }

        [Fact]
        public async Task TheWorkersListShowsTheCacheWhenTheServerFailsThenTheServersListAndSearches()
        {
            using (var app = new AppRun())
            {
                // The cached list is stored before start so the list screen has something to show
                // when the server call fails.
                app.StoreOnDevice("ContractWorkers", new List<UserDto> { new UserDto { Name = "Cached Worker" } });
                ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(app.Server) + "/down";
                // The tracked crash count is taken first so the wait below knows when the failed
                // load has been reported.
                var failures = Microsoft.AppCenter.Crashes.Crashes.Tracked.Count;
                await app.StartSignedIn("contractor@melnetix.test");
                await Screen<ContractWorkersListView>();
                await Until(() => Microsoft.AppCenter.Crashes.Crashes.Tracked.Count > failures);
                // Only the cached worker is shown, and no alert is raised for the failure.
                Assert.Equal(new[] { "Cached Worker" }, Texts(Resource.Id.txtName));
                Assert.Null(LastAlert());

                ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(app.Server);
                // A restart with the real base URL loads the server's two workers, which then
                // replace the cached list on the device.
                app.Restart();
                await app.Start();
                await Until(() => Texts(Resource.Id.txtName).SequenceEqual(new[] { "Ramesh Patil", "Sunita Jadhav" }));
                Assert.Equal(2, new KeyDataService().Find<List<UserDto>>("ContractWorkers").Count);
                // Upper-case SUN still finds Sunita Jadhav, so the search ignores case.
                Type(Resource.Id.txtSearch, "SUN");
                Assert.Equal(new[] { "Sunita Jadhav" }, Texts(Resource.Id.txtName));
            }
        }

        [Fact]
        public async Task AWorkerIsAddedWithTheFormAndAFaceThenSubmitted()
        {
            using (var app = new AppRun())
            {
                await app.Start();
                // Logging in by hand with the contractor's password lands on the workers list.
                await LogIn("contractor@melnetix.test", "Contractor@123");
                await Screen<ContractWorkersListView>();
                await OpenForm();
                // With the form empty, name is checked before email.
                Click(Resource.Id.btnProceed);
                Assert.Equal(Text("msgEnterName"), LastAlert());
                Type(Resource.Id.txtName, "Vijay More");
                Click(Resource.Id.btnProceed);
                Assert.Equal(Text("msgEnterEmail"), LastAlert());
                // This email already belongs to a worker on the server, so the profile is refused
                // and the form stays open for another try.
                Proceed("ramesh.worker@melnetix.test");
                await Until(() => LastAlert() == Text("msgProfileUnsuccessful"));
                Ok();

                Proceed("vijay.worker@melnetix.test");
                await Screen<AddUserFaceView>();
                // The photo is queued before the capture button is pressed, so it is what the
                // capture returns.
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("face.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 7, 7 }));
                Click(Resource.Id.btnCaptureFace);
                await Screen<ReviewContractWorkerView>();
                Assert.Equal("Vijay More", View<TextView>(Resource.Id.txtName).Text);
                Click(Resource.Id.btnProceed);
                await Until(() => LastAlert() == Text("msgProfileSuccessful"));
                Ok();
                await Screen<ContractWorkersListView>();
                // The new worker is listed after the server's two.
                await Until(() => Texts(Resource.Id.txtName).SequenceEqual(new[] { "Ramesh Patil", "Sunita Jadhav", "Vijay More" }));
                var worker = app.ServerUser("vijay.worker@melnetix.test");
                // The saved worker hangs under the contractor who signed in, and keeps the shift
                // and gender picked in Proceed as the stored values below.
                Assert.Equal(app.ServerUser("contractor@melnetix.test")["Id"], worker["ParentId"]);
                Assert.Equal("5a4f920e-798c-4400-a3ce-e0ee5b1ce7ab", (string)worker["Shift"]["Id"]);
                Assert.Equal(1, (int)worker["Gender"]);
                Assert.True((bool)worker["HasAddedFace"]);
            }
        }

        [Fact]
        public async Task BackFromTheWorkersFaceAsksToContinueWithoutOne()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("contractor@melnetix.test");
                await Screen<ContractWorkersListView>();
                await OpenForm();
                Type(Resource.Id.txtName, "Vijay More");
                Proceed("vijay.worker@melnetix.test");
                await Screen<AddUserFaceView>();
                // Back from the face step asks before leaving; Cancel keeps the face screen open.
                ActivityHost.Back();
                await Until(() => LastAlert() == Text("msgContinueWihtoutAddingFace"));
                Cancel();
                Assert.IsType<AddUserFaceView>(ActivityHost.Current);

                // A second Back confirmed with Ok saves the worker without a face, as the server
                // record shows.
                ActivityHost.Back();
                Ok();
                await Screen<ContractWorkersListView>();
                await Until(() => Texts(Resource.Id.txtName).Contains("Vijay More"));
                Assert.False((bool)app.ServerUser("vijay.worker@melnetix.test")["HasAddedFace"]);
            }
        }

        [Fact]
        public async Task AWorkerChosenFromTheListIsReviewedAndSubmitted()
        {
            using (var app = new AppRun())
            {
                await app.StartSignedIn("contractor@melnetix.test");
                await Screen<ContractWorkersListView>();
                await Tap("Sunita Jadhav");
                await Screen<ReviewContractWorkerView>();
                // A first visit only checks that the review shows the stored address and that Back
                // returns to the list.
                Assert.Equal("Kothrud, Pune", View<TextView>(Resource.Id.txtAddress).Text);
                ActivityHost.Back();
                await Screen<ContractWorkersListView>();

                await Tap("Sunita Jadhav");
                await Screen<ReviewContractWorkerView>();
                // Meanwhile another worker was given the same email, so the server refuses it.
                var other = app.ServerUser("ramesh.worker@melnetix.test");
                other["Email"] = "sunita.worker@melnetix.test";
                Click(Resource.Id.btnProceed);
                await Until(() => LastAlert() == Text("msgProfileUnsuccessful"));
                Ok();
                // Once the clash is undone the same review submits, so a refused submit can be
                // retried from the same screen.
                other["Email"] = "ramesh.worker@melnetix.test";
                Click(Resource.Id.btnProceed);
                await Until(() => LastAlert() == Text("msgProfileSuccessful"));
                Ok();
                await Screen<ContractWorkersListView>();
            }
        }

        [Fact]
        public async Task OnATabletLoginAndTheWorkersListGoThroughThePadPresenter()
        {
            using (var app = new AppRun())
            {
                // The device idiom is set before Start, so the presenter chosen at startup is
                // PadPresenter.
                StandIn.Device.Idiom = "Tablet";
                await app.Start();
                Assert.IsType<PadPresenter>(Mvx.IoCProvider.Resolve<IMvxViewPresenter>());
                await LogIn("contractor@melnetix.test", "Contractor@123");
                await Screen<ContractWorkersListView>();
                Click(Resource.Id.btnLogout);
                Ok();
                await Screen<LoginView>();
                // After logout only one activity is left unfinished, so the screens before the
                // login were closed.
                Assert.Single(ActivityHost.Stack, a => !a.IsFinishing);
            }
        }

        private static async Task OpenUsers(AppRun app)
        {
            await app.StartSignedIn("admin@melnetix.test");
            await Tap("Users");
            await Screen<UserListView>();
            // The list holds three users once loaded, which the filter tests count on.
            await Until(() => Texts(Resource.Id.txtName).Count == 3);
        }

        [Fact]
        public async Task UsersAreFilteredByStatusAndSearchedByName()
        {
            using (var app = new AppRun())
            {
                // Setting Status 3 before the list loads puts the contractor under the Inactive
                // filter.
                app.ServerUser("contractor@melnetix.test")["Status"] = 3;
                await OpenUsers(app);
                Click(Resource.Id.btnFilterInactive);
                Assert.Equal(new[] { "Site Contractor" }, Texts(Resource.Id.txtName));
                Click(Resource.Id.btnFilterActive);
                Assert.Equal(new[] { "Admin Manager", "Field Employee" }, Texts(Resource.Id.txtName));
                // Upper-case FIELD matches Field Employee, so this search ignores case too.
                Type(Resource.Id.txtSearch, "FIELD");
                Assert.Equal(new[] { "Field Employee" }, Texts(Resource.Id.txtName));
            }
        }

        [Fact]
        public async Task AUserIsAddedUnderTheFirstManagerAndEdited()
        {
            using (var app = new AppRun())
            {
                await OpenUsers(app);
                Click(Resource.Id.btnAddUser);
                await Screen<UserDetailsView>();
                // Waiting for the one manager entry means the manager is filled in before saving;
                // the new user ends under the admin's Id.
                await Until(() => View<Spinner>(Resource.Id.spnManager).ChildCount == 1);
                Click(Resource.Id.btnSave);
                Assert.Equal("Please enter name", LastAlert());
                Type(Resource.Id.txtName, "New Person");
                Click(Resource.Id.btnSave);
                Assert.Equal("Please enter email", LastAlert());
                Type(Resource.Id.txtEmail, "employee@melnetix.test");
                Click(Resource.Id.btnSave);
                // The local checks pass and the server refuses an email already in use, with this
                // alert.
                await Until(() => LastAlert() == "A user with this email already exists.");
                Type(Resource.Id.txtEmail, "new.person@melnetix.test");
                Click(Resource.Id.btnSave);
                await Screen<UserListView>();
                await Until(() => Texts(Resource.Id.txtName).Contains("New Person"));
                Assert.Equal(app.ServerUser("admin@melnetix.test")["Id"], app.ServerUser("new.person@melnetix.test")["ManagerId"]);

                await Tap("New Person");
                await Screen<UserDetailsView>();
                // Editing waits until the saved name has loaded before typing the new address and
                // phone.
                await Until(() => View<EditText>(Resource.Id.txtName).Text == "New Person");
                Type(Resource.Id.txtAddress, "Baner, Pune");
                Type(Resource.Id.txtPhoneNo, "9000000055");
                Click(Resource.Id.btnSave);
                await Screen<UserListView>();
                Assert.Equal("Baner, Pune", (string)app.ServerUser("new.person@melnetix.test")["Address"]);
                Assert.Equal("9000000055", (string)app.ServerUser("new.person@melnetix.test")["PhoneNo"]);
                // Reopening the user shows the saved phone, so the details come back from the
                // server.
                await Tap("New Person");
                await Screen<UserDetailsView>();
                await Until(() => View<EditText>(Resource.Id.txtPhoneNo).Text == "9000000055");
            }
        }

        [Fact]
        public async Task AUserIsDeletedOnlyAfterConfirming()
        {
            using (var app = new AppRun())
            {
                await OpenUsers(app);
                await Tap("Field Employee");
                await Screen<UserDetailsView>();
                await Until(() => View<EditText>(Resource.Id.txtName).Text == "Field Employee");
                Click(Resource.Id.btnDelete);
                // Cancel on the confirmation leaves the user at Status 1.
                Cancel();
                Assert.Equal(1, (int)app.ServerUser("employee@melnetix.test")["Status"]);

                Click(Resource.Id.btnDelete);
                // Confirming keeps the record but sets Status 3, which the list shows as Inactive.
                Ok();
                await Screen<UserListView>();
                await Until(() => Texts(Resource.Id.txtStatus).Contains("Inactive"));
                Assert.Equal(3, (int)app.ServerUser("employee@melnetix.test")["Status"]);
            }
        }
    }
}
