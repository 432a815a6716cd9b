/*
 * Drives the daily task and expense screens through AppRun's helpers. Each test inserts task or
 * expense rows straight into app.Store, then starts as the employee or the admin or opens a team
 * screen. It checks the list text and the stored rows, including notifications looked up by user
 * and type number. AddTask and AddExpense build rows tied to the seeded users found through
 * ServerUser, while Choose and Pick drive action sheets and spinners. Several tests change a row
 * in the store behind an open screen to check that the action is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Widget;
using MelneTix.Droid;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Employee.DailyTask;
using MelneTix.Droid.Views.Employee.Expense;
using MelneTix.Server;
using MvvmCross.Platforms.Android.Binding.Views;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The daily task and expense jobs, from the Home screen's Tasks and Expenses and the team hub.
    /// </summary>
    public class TasksExpensesTests
    {
        /// <summary>
        /// The seeded employee and admin; the admin is the employee's manager, as the expense
        /// ManagerId checks show.
        /// </summary>
        const string Employee = "employee@melnetix.test", Admin = "admin@melnetix.test";

        /// <summary>The local date the screens start on, n days on.</summary>
        static DateTime Day(int n) => DateTime.SpecifyKind(DateTime.Now.Date.AddDays(n), DateTimeKind.Unspecified);

        /// <summary>
        /// Inserts a task for user, created by createdBy and dated day days from today by Day. Only
        /// Status 1 gets a CompletedDate, UtcNow shifted by the same number of days, so a task done
        /// on day -2 counts as done before today.
        /// </summary>
        static JObject AddTask(AppRun app, string title, int status = 0, int day = 0, string user = Employee, string createdBy = Employee)
        {
            return app.Store.Insert("Tasks", new JObject
            {
                ["UserId"] = app.ServerUser(user)["Id"], ["CreatedBy"] = app.ServerUser(createdBy)["Id"], ["Title"] = title, ["Status"] = status,
                ["Date"] = Day(day), ["CompletedDate"] = status == 1 ? DateTime.UtcNow.AddDays(day) : null
            });
        }

        /// <summary>
        /// Inserts a request for the employee, addressed to the employee's manager in the
        /// employee's current cycle and dated yesterday. minutesAgo sets how far back CreatedDate
        /// lies, which the tests use to fix the newest-first order.
        /// </summary>
        static JObject AddExpense(AppRun app, string merchant, double amount, int status = 0, string attachment = "", int minutesAgo = 0)
        {
            var user = app.ServerUser(Employee);
            return app.Store.Insert("ExpenseRequests", new JObject
            {
                ["UserId"] = user["Id"], ["ManagerId"] = user["ManagerId"], ["CycleId"] = user["CurrentCycleId"], ["Merchant"] = merchant, ["Amount"] = amount,
                ["Status"] = status, ["AttachmentUrl"] = attachment, ["TransactionDate"] = Day(-1), ["CreatedDate"] = DateTime.UtcNow.AddMinutes(-minutesAgo)
            });
        }

        /// <summary>
        /// Runs the action of the last action sheet's option with exactly this text. First throws
        /// if no option matches, and the cast needs UserDialogs.Instance to be a
        /// RecordingUserDialogs.
        /// </summary>
        static void Choose(string option) => ((RecordingUserDialogs)UserDialogs.Instance).LastActionSheet.Options.First(o => o.Text == option).Action();

        /// <summary>
        /// Clicks the spinner's child at index row, so the spinner must already show that many
        /// items; the tests wait on ChildCount before picking a user.
        /// </summary>
        static void Pick(int spinner, int row) => View<MvxSpinner>(spinner).GetChildAt(row).PerformClick();

        /// <summary>Where PdfContentView keeps its download of the attachment with that key.</summary>
        static string CachedPdf(AppRun app, string key) => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/PDFView/"
            + new global::Calnetro.Core.Security.Sha256CryptoProvider().ComputeHash(ServerHost.BaseUrl(app.Server) + "/s3/expenses/" + key) + ".pdf";

        [Fact]
        public async Task MyTasksAreTheOpenOnesAndThoseDoneToday()
        {
            using (var app = new AppRun())
            {
                // Five tasks cover each case the list must sort out: open, done today, done two
                // days ago, deleted (Status 2), and another user's.
                AddTask(app, "Open");
                AddTask(app, "Done today", 1);
                AddTask(app, "Done before", 1, -2);
                AddTask(app, "Deleted", 2);
                AddTask(app, "Not mine", 0, 0, Admin, Admin);
                await app.StartEmployee();
                await Tap("Tasks");
                await Screen<TasksView>();
                // Only the open task and the one done today are listed, and the done one's box is
                // ticked.
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Open", "Done today" }));
                Assert.Equal(new[] { false, true }, Views<CheckBox>(Resource.Id.checkBox).Select(c => c.Checked));
            }
        }

        [Fact]
        public async Task ATaskIsMarkedDoneAndUndoneAndWhoAssignedItHears()
        {
            using (var app = new AppRun())
            {
                // The admin created this task, so completing it must notify the admin with a type
                // 15 notification.
                var task = AddTask(app, "Sweep the yard", createdBy: Admin);
                await app.StartEmployee();
                await Tap("Tasks");
                await Screen<TasksView>();
                await Until(() => Views<CheckBox>(Resource.Id.checkBox).Count == 1);
                // Ticking the box stores Status 1 and a CompletedDate.
                Click(Resource.Id.checkBox);
                await Until(() => task.Num("Status") == 1 && View<CheckBox>(Resource.Id.checkBox).Checked);
                Assert.NotNull(task.Date("CompletedDate"));
                Assert.NotNull(app.Notification(Admin, 15));
                // Waits for the progress overlay to close so the next click starts after the last
                // update has finished.
                await Until(() => !AndroidHUD.AndHUD.Shared.IsShowing);

                Click(Resource.Id.checkBox);
                await Until(() => task.Num("Status") == 0 && !View<CheckBox>(Resource.Id.checkBox).Checked);
                await Until(() => !AndroidHUD.AndHUD.Shared.IsShowing);

                // Removing the row behind the screen makes the next toggle end in Task not found.
                app.Store.Table("Tasks").Remove(task);
                Click(Resource.Id.checkBox);
                await Until(() => LastAlert() == "Task not found.");
            }
        }

        [Fact]
        public async Task TheHistoryListsCompletedTasksNewestFirstAndOneIsMarkedNotDone()
        {
            using (var app = new AppRun())
            {
                // Older was done two days ago and Newer today, and the open task stays out of the
                // history.
                AddTask(app, "Older", 1, -2);
                var newer = AddTask(app, "Newer", 1);
                AddTask(app, "Open");
                await app.StartEmployee();
                await Tap("Tasks");
                await Screen<TasksView>();
                Click(Resource.Id.btnTaskHistory);
                await Screen<TaskHistoryView>();
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Newer", "Older" }));

                // Unticking the first row, Newer, reopens it at Status 0 and drops it from the
                // history.
                Click(Resource.Id.checkBox);
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Older" }));
                Assert.Equal(0, newer.Num("Status"));
            }
        }

        [Fact]
        public async Task AManagerSeesEveryonesTasksWithAllEmployees()
        {
            using (var app = new AppRun())
            {
                // The admin's list starts with every user's tasks, sorted before comparing because
                // their order isn't checked. Unticking All employees leaves only the admin's own
                // task.
                AddTask(app, "Sweep the yard");
                AddTask(app, "Swept", 1);
                AddTask(app, "Mine", 0, 0, Admin, Admin);
                await app.StartSignedIn(Admin);
                await Tap("Tasks");
                await Screen<TasksView>();
                await Until(() => Texts(Resource.Id.txtTitle).OrderBy(t => t).SequenceEqual(new[] { "Mine", "Sweep the yard", "Swept" }));
                Click(Resource.Id.checkBoxAllEmployees);
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Mine" }));

                // The history opens on Swept, the employee's done task, and clicking the box there
                // leaves none because the admin has completed nothing.
                Click(Resource.Id.btnTaskHistory);
                await Screen<TaskHistoryView>();
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Swept" }));
                Click(Resource.Id.checkBoxAllEmployees);
                await Until(() => Texts(Resource.Id.txtTitle).Count == 0);
            }
        }

        [Fact]
        public async Task AManagersEditOfAnotherOnesTaskLeavesItTheirs()
        {
            using (var app = new AppRun())
            {
                var task = AddTask(app, "Sweep the yard");
                await app.StartSignedIn(Admin);
                await Tap("Tasks");
                await Screen<TasksView>();
                await Tap("Sweep the yard");
                await Screen<CreateTaskView>();
                // Waits for both users to load into the spinner before submitting; the assert then
                // shows the edit leaves UserId on the employee.
                await Until(() => View<MvxSpinner>(Resource.Id.spUsers).ChildCount == 2);
                Type(Resource.Id.txtTaskTitle, "Sweep the whole yard");
                Click(Resource.Id.btnSubmit);
                await Screen<TasksView>();
                await Until(() => task.Str("Title") == "Sweep the whole yard");
                Assert.Equal(app.ServerUser(Employee).Guid("Id"), task.Guid("UserId"));
            }
        }

        [Fact]
        public async Task ATaskIsAddedAndEditedInThePopup()
        {
            using (var app = new AppRun())
            {
                await app.StartEmployee();
                await Tap("Tasks");
                await Screen<TasksView>();
                Click(Resource.Id.btnAddTask);
                await Screen<CreateTaskView>();
                Click(Resource.Id.btnSubmit);
                Assert.Equal("Please enter title", LastAlert());

                Type(Resource.Id.txtTaskTitle, "Fix the pump");
                // Row 1 of the status spinner is stored as Status 1.
                Pick(Resource.Id.spStatus, 1);
                // One hour and 30 minutes are stored as a Duration of 90 minutes.
                Type(Resource.Id.txtHours, "1");
                Type(Resource.Id.txtMinutes, "30");
                Click(Resource.Id.btnSubmit);
                await Screen<TasksView>();
                var task = app.Store.Table("Tasks").Single();
                Assert.Equal(("Fix the pump", 1, 90, app.ServerUser(Employee).Guid("Id")), (task.Str("Title"), (int)task.Num("Status"), (int)task.Num("Duration"), task.Guid("UserId")));

                await Tap("Fix the pump");
                await Screen<CreateTaskView>();
                // An existing task opens the same form with Update on its button, and saving
                // changes the row in place, so the table still holds one task.
                Assert.Equal("Update", View<Button>(Resource.Id.btnSubmit).Text);
                Type(Resource.Id.txtTaskTitle, "Fix the pump and the tap");
                Click(Resource.Id.btnSubmit);
                await Screen<TasksView>();
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Fix the pump and the tap" }));
                Assert.Single(app.Store.Table("Tasks"));
            }
        }

        [Fact]
        public async Task ATaskIsDeletedOnlyOnceConfirmed()
        {
            using (var app = new AppRun())
            {
                var task = AddTask(app, "Old task");
                await app.StartEmployee();
                await Tap("Tasks");
                await Screen<TasksView>();
                await Tap("Old task");
                await Screen<CreateTaskView>();
                Click(Resource.Id.btnDelete);
                // Confirm with false declines the delete and the task stays at Status 0;
                // confirming sets Status 2 and empties the list.
                await Confirm("Are you sure you want to delete this task?", false);
                Assert.Equal(0, task.Num("Status"));

                Click(Resource.Id.btnDelete);
                await Confirm("Are you sure you want to delete this task?");
                await Screen<TasksView>();
                await Until(() => Texts(Resource.Id.txtTitle).Count == 0);
                Assert.Equal(2, task.Num("Status"));
            }
        }

        [Fact]
        public async Task TheTeamsTasksShowByDateAndFilter()
        {
            using (var app = new AppRun())
            {
                // The team screen starts on today for all members, so the yesterday task is left
                // out; the titles are sorted before comparing.
                AddTask(app, "Employee today");
                AddTask(app, "Employee yesterday", 0, -1);
                AddTask(app, "Manager today", 0, 0, Admin, Admin);
                await app.OpenTeamScreen<TeamDailyTaskView>(Resource.Id.btnTeamDailyTasks);
                await Until(() => Texts(Resource.Id.txtTitle).OrderBy(t => t).SequenceEqual(new[] { "Employee today", "Manager today" }));

                // Clicking the box leaves only the employee's task, and typing yesterday's date as
                // yyyy-MM-dd switches the list to that day.
                Click(Resource.Id.checkBoxAllEmployees);
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Employee today" }));
                Type(Resource.Id.txtDate, Day(-1).ToString("yyyy-MM-dd"));
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Employee yesterday" }));
            }
        }

        [Fact]
        public async Task ATeamTaskIsMarkedDoneFromItsBox()
        {
            using (var app = new AppRun())
            {
                var task = AddTask(app, "Load the truck", createdBy: Admin);
                await app.OpenTeamScreen<TeamDailyTaskView>(Resource.Id.btnTeamDailyTasks);
                await Until(() => Views<CheckBox>(Resource.Id.checkBox).Count == 1);
                Click(Resource.Id.checkBox);
                await Until(() => task.Num("Status") == 1 && View<CheckBox>(Resource.Id.checkBox).Checked);

                // As on the personal list, a task gone from the store is refused with Task not
                // found.
                app.Store.Table("Tasks").Remove(task);
                Click(Resource.Id.checkBox);
                await Until(() => LastAlert() == "Task not found.");
            }
        }

        [Fact]
        public async Task AManagerAssignsEditsAndDeletesATeamTask()
        {
            using (var app = new AppRun())
            {
                await app.OpenTeamScreen<TeamDailyTaskView>(Resource.Id.btnTeamDailyTasks);
                Click(Resource.Id.btnAddTask);
                await Screen<TeamCreateDailyTaskView>();
                Click(Resource.Id.btnSubmit);
                Assert.Equal("Please enter title", LastAlert());
                Type(Resource.Id.txtTaskTitle, "Check the stock");
                // The users spinner must hold both members before row 1, the employee, is picked.
                await Until(() => View<MvxSpinner>(Resource.Id.spUsers).ChildCount == 2);
                Pick(Resource.Id.spUsers, 1);
                Click(Resource.Id.btnSubmit);
                await Screen<TeamDailyTaskView>();
                var task = app.Store.Table("Tasks").Single();
                // A team task belongs to the chosen member, is created by the admin and has no
                // Duration. The member gets a type 14 notification pointing at it.
                Assert.Equal((app.ServerUser(Employee).Guid("Id"), app.ServerUser(Admin).Guid("Id"), JTokenType.Null), (task.Guid("UserId"), task.Guid("CreatedBy"), task["Duration"].Type));
                Assert.Equal(task.Guid("Id"), app.Notification(Employee, 14).Guid("ObjectId"));

                await Tap("Check the stock");
                await Screen<TeamCreateDailyTaskView>();
                Type(Resource.Id.txtTaskTitle, "Count the stock");
                // Editing starts on the task's own member.
                await Until(() => View<MvxSpinner>(Resource.Id.spUsers).ChildCount == 2);
                Click(Resource.Id.btnSubmit);
                await Screen<TeamDailyTaskView>();
                await Until(() => Texts(Resource.Id.txtTitle).SequenceEqual(new[] { "Count the stock" }));
                // Saving the edit keeps the task on the employee.
                Assert.Equal(app.ServerUser(Employee).Guid("Id"), task.Guid("UserId"));

                await Tap("Count the stock");
                await Screen<TeamCreateDailyTaskView>();
                Click(Resource.Id.btnDelete);
                await Confirm("Are you sure you want to delete this task?");
                await Screen<TeamDailyTaskView>();
                await Until(() => Texts(Resource.Id.txtTitle).Count == 0);
                Assert.Equal(2, task.Num("Status"));
            }
        }

        [Fact]
        public async Task AnExpenseIsAppliedForWithItsDocumentInTheBucket()
        {
            using (var app = new AppRun())
            {
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                // The ?. lets the wait keep polling while the pending label isn't on screen yet.
                await Until(() => View<TextView>(Resource.Id.txtPendingAmount)?.Text == "0");
                Click(Resource.Id.btnApplyForExpense);
                await Screen<CreateExpenseRequestView>();
                // Each pass submits first and then types the field the alert named, so the alerts
                // come in order: date, description, merchant, amount.
                foreach (var (field, value, message) in new[] { (Resource.Id.txtTransactionDate, "2026-12-20", "Please enter transaction date"),
                    (Resource.Id.txtNotes, "Site visit", "Please enter description"), (Resource.Id.txtMerchant, "City Cabs", "Please enter merchant name"),
                    (Resource.Id.txtAmount, "250", "Please enter amount greater than 0") })
                {
                    Click(Resource.Id.btnSubmit);
                    Assert.Equal(message, LastAlert());
                    Type(field, value);
                }
                // Row 5 of the type spinner is stored as Type 5.
                Pick(Resource.Id.spType, 5);

                // With storage denied, the library choice stops at the alert built from the
                // msgStoragePermissionForPhotoGallery text.
                StandIn.Device.Permissions[Plugin.Permissions.Abstractions.Permission.Storage] = Plugin.Permissions.Abstractions.PermissionStatus.Denied;
                Click(Resource.Id.btnAttach);
                Choose("Choose file from library");
                await Until(() => LastAlert() == Text("msgStoragePermissionForPhotoGallery"));
                Ok();
                // Clearing the permissions lets the second try through; the picked file shows its
                // row until its delete button hides it again.
                StandIn.Device.Permissions.Clear();
                StandIn.Device.Files.Enqueue(new StandIn.MediaItem("bill.pdf", new byte[] { 1 }));
                Click(Resource.Id.btnAttach);
                Choose("Choose file from library");
                await Until(() => View<LinearLayout>(Resource.Id.llFile).Visibility == Android.Views.ViewStates.Visible);
                Click(Resource.Id.btnDeleteFile);
                Assert.Equal(Android.Views.ViewStates.Gone, View<LinearLayout>(Resource.Id.llFile).Visibility);

                // The photo is a real temp file and its MediaItem carries null bytes, so the
                // stored attachment is compared with the file on disk.
                var photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
                File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 7 });
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem(photo, null));
                Click(Resource.Id.btnAttach);
                Choose("Take image");
                await Until(() => View<TextView>(Resource.Id.txtFileName).Text?.EndsWith(".jpg") == true);
                Click(Resource.Id.btnSubmit);
                await Screen<ExpensesMainView>();
                var request = app.Store.Table("ExpenseRequests").Single();
                Assert.Equal((250.0, 5, 0, app.ServerUser(Admin).Guid("Id")), (request.Num("Amount"), (int)request.Num("Type"), (int)request.Num("Status"), request.Guid("ManagerId")));
                // The attachment is named Expense/ plus the employee's id and an underscore, and
                // is kept under the expenses/ prefix in the store's files.
                Assert.StartsWith("Expense/" + app.ServerUser(Employee)["Id"] + "_", request.Str("AttachmentUrl"));
                Assert.Equal(File.ReadAllBytes(photo), app.Store.Files["expenses/" + request.Str("AttachmentUrl")].Bytes);
                // The manager gets a type 8 notification, and the pending total rises from 0 to
                // 250.
                Assert.NotNull(app.Notification(Admin, 8));
                await Until(() => View<TextView>(Resource.Id.txtPendingAmount).Text == "250");
                File.Delete(photo);
            }
        }

        [Fact]
        public async Task TheSummaryTotalsTheCyclesRequestsByStatus()
        {
            using (var app = new AppRun())
            {
                // Four statuses sit in the current cycle and one request is moved to a new
                // CycleId. The requested total of 350 is 100 + 200 + 50, leaving out both the 30
                // at Status 3 and the 999 in the other cycle.
                AddExpense(app, "A", 100);
                AddExpense(app, "B", 200, 1);
                AddExpense(app, "C", 50, 2);
                AddExpense(app, "D", 30, 3);
                AddExpense(app, "E", 999)["CycleId"] = Guid.NewGuid();
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                await Until(() => View<TextView>(Resource.Id.txtRequestedAmount)?.Text == "350");
                await Until(() => new[] { Resource.Id.txtPendingAmount, Resource.Id.txtApprovedAmount, Resource.Id.txtRejectedAmount }.Select(id => View<TextView>(id).Text).SequenceEqual(new[] { "100", "200", "50" }));
            }
        }

        [Fact]
        public async Task MyRequestsComePageByPageNewestFirst()
        {
            using (var app = new AppRun())
            {
                // Twelve requests: Shop i is created i minutes ago, so Shop 0 is newest, and the
                // list must come to hold all twelve newest first.
                for (var i = 0; i < 12; i++)
                {
                    AddExpense(app, "Shop " + i, 10, 0, "", i);
                }
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                Click(Resource.Id.btnTabRequests);
                await Until(() => Texts(Resource.Id.txtMerchant).SequenceEqual(Enumerable.Range(0, 12).Select(i => "Shop " + i)));
            }
        }

        [Fact]
        public async Task APendingRequestIsCancelledOnlyOnceConfirmed()
        {
            using (var app = new AppRun())
            {
                // Taxi was created last, so its cancel link comes first.
                var taxi = AddExpense(app, "Taxi", 40);
                var hotel = AddExpense(app, "Hotel", 90, 0, "", 5);
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                Click(Resource.Id.btnTabRequests);
                await Until(() => Views<TextView>(Resource.Id.txtCancel).Count == 2);
                Views<TextView>(Resource.Id.txtCancel)[0].PerformClick();
                await Confirm("Are you sure you want to cancel this expense request?", false);
                Assert.Equal(0, taxi.Num("Status"));

                Views<TextView>(Resource.Id.txtCancel)[0].PerformClick();
                await Confirm("Are you sure you want to cancel this expense request?");
                await Until(() => Texts(Resource.Id.txtStatus).SequenceEqual(new[] { "Cancelled", "Pending" }));
                // Cancelling stores Status 3 with the employee as ActionBy and sends the manager a
                // type 11 notification.
                Assert.Equal((3, app.ServerUser(Employee).Guid("Id")), ((int)taxi.Num("Status"), taxi.Guid("ActionBy")));
                Assert.Equal(taxi.Guid("Id"), app.Notification(Admin, 11).Guid("ObjectId"));

                // Hotel is approved in the store only, so the screen still offers its cancel and
                // the attempt ends in the no-longer-pending alert.
                hotel["Status"] = 1;
                Views<TextView>(Resource.Id.txtCancel)[0].PerformClick();
                await Confirm("Are you sure you want to cancel this expense request?");
                await Until(() => LastAlert() == "This expense request is no longer pending.");
            }
        }

        [Fact]
        public async Task AnAttachmentOpensInTheViewerOfItsType()
        {
            using (var app = new AppRun())
            {
                var name = "Expense/" + Guid.NewGuid();
                // One stored file of each type under a shared name, plus an .xlsx key that has no
                // stored file.
                var (image, pdf) = (new byte[] { 0xFF, 0xD8, 9 }, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 /Type /Page %%EOF"));
                app.Store.Files["expenses/" + name + ".jpg"] = (image, "image/jpeg");
                app.Store.Files["expenses/" + name + ".pdf"] = (pdf, "application/pdf");
                AddExpense(app, "Photo", 1, 0, name + ".jpg");
                AddExpense(app, "Pdf", 1, 0, name + ".pdf", 1);
                AddExpense(app, "Sheet", 1, 0, name + ".xlsx", 2);
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                Click(Resource.Id.btnTabRequests);
                await Tap("Photo");
                await Screen<ImageFullScreenView>();
                // An image opens in the full-screen photo view and a PDF in PdfContentView with
                // the stored bytes. The xlsx is handed to the device as its server URL.
                await Until(() => View<ImageViews.Photo.PhotoView>(Resource.Id.photo_view).ImageBitmap != null);
                ActivityHost.Back();
                await Tap("Pdf");
                await Screen<PdfContentView>();
                await Until(() => View<Syncfusion.SfPdfViewer.Android.SfPdfViewer>(Resource.Id.pdfviewer).Document?.SequenceEqual(pdf) == true);
                ActivityHost.Back();
                await Tap("Sheet");
                await Until(() => StandIn.Device.OpenedUrls.SingleOrDefault() == ServerHost.BaseUrl(app.Server) + "/s3/expenses/" + name + ".xlsx");
                // The viewer keeps its download where PdfContentView puts it.
                File.Delete(CachedPdf(app, name + ".pdf"));
            }
        }

        [Fact]
        public async Task AttachmentsOfOneFileNameShowTheirOwnDocument()
        {
            using (var app = new AppRun())
            {
                // Both keys end in bill.pdf, and each viewer must load its own bytes; CachedPdf
                // hashes the full URL, which differs between the two.
                var (first, second) = ("Expense/" + Guid.NewGuid() + "/bill.pdf", "Expense/" + Guid.NewGuid() + "/bill.pdf");
                app.Store.Files["expenses/" + first] = (System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 first"), "application/pdf");
                app.Store.Files["expenses/" + second] = (System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 second"), "application/pdf");
                AddExpense(app, "First", 1, 0, first);
                AddExpense(app, "Second", 1, 0, second, 1);
                await app.StartEmployee();
                await Tap("Expenses");
                await Screen<ExpensesMainView>();
                Click(Resource.Id.btnTabRequests);
                foreach (var (merchant, key) in new[] { ("First", first), ("Second", second) })
                {
                    await Tap(merchant);
                    await Screen<PdfContentView>();
                    await Until(() => View<Syncfusion.SfPdfViewer.Android.SfPdfViewer>(Resource.Id.pdfviewer).Document?.SequenceEqual(app.Store.Files["expenses/" + key].Bytes) == true);
                    ActivityHost.Back();
                    await Screen<ExpensesMainView>();
                    // Removes the download this pass left before the next attachment is opened.
                    File.Delete(CachedPdf(app, key));
                }
            }
        }

        [Fact]
        public async Task AManagerApprovesAndRejectsTeamExpenses()
        {
            using (var app = new AppRun())
            {
                // Hotel's png attachment opens in the image view when its row is tapped.
                app.Store.Files["expenses/Expense/hotel.png"] = (new byte[] { 0x89, 0x50 }, "image/png");
                var hotel = AddExpense(app, "Hotel", 90, 0, "Expense/hotel.png");
                var taxi = AddExpense(app, "Taxi", 40, 0, "", 1);
                var lunch = AddExpense(app, "Lunch", 15, 0, "", 2);
                await app.OpenTeamScreen<TeamExpenseRequestsView>(Resource.Id.btnTeamExpenses);
                await Tap("Hotel");
                await Screen<ImageFullScreenView>();
                await Until(() => View<ImageViews.Photo.PhotoView>(Resource.Id.photo_view).ImageBitmap != null);
                ActivityHost.Back();
                await Screen<TeamExpenseRequestsView>();
                await Until(() => Texts(Resource.Id.txtMerchant).SequenceEqual(new[] { "Hotel", "Taxi", "Lunch" }));
                // Approving Hotel and then rejecting Taxi drops each row from the pending list.
                // They are stored at Status 1 and 2, and the employee gets a type 9 and a type 10
                // notification.
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                await Confirm("Are you sure you want to approve this expense request?");
                await Until(() => Texts(Resource.Id.txtMerchant).SequenceEqual(new[] { "Taxi", "Lunch" }));
                Views<Button>(Resource.Id.btnReject)[0].PerformClick();
                await Confirm("Are you sure you want to reject this expense request?");
                await Until(() => Texts(Resource.Id.txtMerchant).SequenceEqual(new[] { "Lunch" }));
                Assert.Equal((1, 2), ((int)hotel.Num("Status"), (int)taxi.Num("Status")));
                Assert.Equal((hotel.Guid("Id"), taxi.Guid("Id")), (app.Notification(Employee, 9).Guid("ObjectId"), app.Notification(Employee, 10).Guid("ObjectId")));

                // Lunch is cancelled in the store behind the screen, so approving it is refused
                // and the list then comes up empty.
                lunch["Status"] = 3;
                Views<Button>(Resource.Id.btnApprove)[0].PerformClick();
                await Confirm("Are you sure you want to approve this expense request?");
                await Until(() => LastAlert() == "This expense request is no longer pending.");
                Ok();
                await Until(() => Texts(Resource.Id.txtMerchant).Count == 0);
            }
        }

        [Fact]
        public async Task AllPendingTeamExpensesAreApprovedAtOnce()
        {
            using (var app = new AppRun())
            {
                await app.OpenTeamScreen<TeamExpenseRequestsView>(Resource.Id.btnTeamExpenses);
                // With nothing pending, the alert is shown at once and is read without waiting.
                Click(Resource.Id.btnApproveAll);
                Assert.Equal("You have no pending requests", LastAlert());
                Ok();
                ActivityHost.Back();

                // Rows added while on the team hub appear when the expense screen reopens. Lunch
                // is already rejected, so the pending list shows two.
                var requests = new[] { AddExpense(app, "Hotel", 90), AddExpense(app, "Taxi", 40, 0, "", 1) };
                AddExpense(app, "Lunch", 15, 2, "", 2);
                await Screen<TeamRequestsView>();
                Click(Resource.Id.btnTeamExpenses);
                var screen = await Screen<TeamExpenseRequestsView>();
                await Until(() => Texts(Resource.Id.txtMerchant).Count == 2);
                Click(Resource.Id.btnApproveAll);
                await Confirm("Are you sure you want to approve all the requests?", false);
                // Declining the confirmation leaves both requests at Status 0.
                Assert.All(requests, r => Assert.Equal(0, r.Num("Status")));

                Click(Resource.Id.btnApproveAll);
                await Confirm("Are you sure you want to approve all the requests?");
                await Until(() => Texts(Resource.Id.txtMerchant).Count == 0);
                Assert.All(requests, r => Assert.Equal(1, r.Num("Status")));
                // Approving all sets both requests to Status 1 and sends one type 9 notification
                // for each.
                Assert.Equal(2, app.Store.Table("Notifications").Count(n => n.Num("ObjectType") == 9));
                // The rejected request stays rejected on the screen too.
                Assert.Equal(new[] { "Lunch" }, screen.ViewModel.RejectedRequests.Select(r => r.Merchant));
            }
        }
    }
}
