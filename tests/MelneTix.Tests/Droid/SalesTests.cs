/*
 * Drives the app's sales screens end to end. Each test seeds rows through Open's callback, signs
 * in as the admin and taps the named Home module. It then works the screens through AppRun's
 * static helpers (Tap, Click, Type, Until, Screen) and checks both the visible text and the rows
 * in app.Store. Sale and Invoice build seed rows that point at the first vehicle, its buyer and
 * the first material. TakePhoto queues a camera result on StandIn.Device before its button is
 * pressed, and Refused walks a form's validation alerts one field at a time. Waits on server round
 * trips go through Until, while Refused reads its alerts straight after the click.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Sales;
using MelneTix.Server;
using MvvmCross.Platforms.Android.Binding.Views;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelneTix.Tests.AppRun;

namespace MelneTix.Tests.Droid
{
    /// <summary>
    /// The sales jobs, from the Home module buttons of the seeded admin (Sales, Invoice, Sales Report,
    /// Buyer, Vehicles), on the seeded materials, buyer and vehicle.
    /// </summary>
    public class SalesTests
    {
        /// <summary>The admin signed in, on the screen the module button opens, after seed has added its rows.</summary>
        private static async Task<AppRun> Open(string module, Action<Store> seed = null)
        {
            // The seed callback runs on app.Store before StartSignedIn, so its rows exist before
            // any screen is shown.
            var app = new AppRun();
            seed?.Invoke(app.Store);
            await app.StartSignedIn("admin@melnetix.test");
            // Waits for the employee home screen, whose module buttons Tap then finds by their
            // text.
            await Screen<EmployeeMainView>();
            await Tap(module);
            return app;
        }

        /// <summary>An open sale of the seeded vehicle, buyer and first material (Sand, 1.20 a kg).</summary>
        private static JObject Sale(Store store, double netWeight = 0, int daysAgo = 0)
        {
            // The sale copies the first vehicle's OrganizationId and nested Buyer, and DeepClone
            // gives it separate copies of the vehicle, buyer and material objects. SalesNumber
            // counts the existing sales, so the first sale gets S-0001 and the second S-0002.
            // CreatedDate is moved back by daysAgo, which the report test uses to put one sale
            // outside the default range.
            var vehicle = store.Table("Vehicles")[0];
            return store.Insert("SalesEntries", new JObject
            {
                ["OrganizationId"] = vehicle["OrganizationId"], ["SalesNumber"] = "S-000" + (store.Table("SalesEntries").Count + 1), ["Status"] = 0,
                ["Vehicle"] = vehicle.DeepClone(), ["Buyer"] = vehicle["Buyer"].DeepClone(), ["MaterialType"] = store.Table("Materials")[0].DeepClone(),
                ["DriverName"] = "Suresh Jadhav", ["NetWeight"] = netWeight, ["CreatedDate"] = DateTime.UtcNow.AddDays(-daysAgo)
            });
        }

        /// <summary>An unpaid invoice of 2,360 for the sale, which it closes.</summary>
        private static JObject Invoice(Store store, JObject sale)
        {
            // Sets Status 1 on the sale object passed in, then inserts the invoice. InvoiceNumber
            // follows the same count rule (INV-0001, then INV-0002). Date is the sale's
            // CreatedDate, so the invoice of a ten-day-old sale is also dated ten days back.
            sale["Status"] = 1;
            return store.Insert("SalesInvoices", new JObject
            {
                ["OrganizationId"] = sale["OrganizationId"], ["SalesEntryId"] = sale["Id"], ["InvoiceNumber"] = "INV-000" + (store.Table("SalesInvoices").Count + 1),
                ["VehicleNumber"] = sale["Vehicle"]["RegNumber"], ["Buyer"] = sale["Buyer"], ["Date"] = sale["CreatedDate"], ["TotalAmount"] = 2360, ["Status"] = 0
            });
        }

        /// <summary>
        /// These bytes are queued for every camera photo, and the sale test compares both uploaded
        /// pictures against this exact array.
        /// </summary>
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 7 };

        /// <summary>Chooses "Take image" in the photo button's sheet, the camera giving a photo.</summary>
        private static async Task TakePhoto(int button, int shown)
        {
            // The photo is queued before the click so it is waiting when the sheet's camera choice
            // asks for one. The wait ends once the label named by shown ends in .jpg.
            StandIn.Device.Photos.Enqueue(new StandIn.MediaItem("photo.jpg", Jpeg));
            Click(button);
            await Tap("Take image");
            await Until(() => View<TextView>(shown).Text.EndsWith(".jpg"));
        }

        /// <summary>Submits the form after each change, each time refused with its message.</summary>
        private static void Refused(int submit, params (int Field, string Text, string Alert)[] steps)
        {
            // Steps are cumulative: whatever one step types stays in the form, so each later alert
            // names the next field the form still lacks.
            foreach (var (field, text, alert) in steps)
            {
                // A field of 0 submits the form unchanged, which checks the first missing-field
                // alert.
                if (field != 0)
                {
                    Type(field, text);
                }
                Click(submit);
                // The alert is read straight after the click with no Until, so every alert given
                // to Refused must already be showing when Click returns.
                Assert.Equal(alert, LastAlert());
                // Dismisses the alert so the next submit can raise its own.
                Ok();
            }
        }

        [Fact]
        public async Task SalesAreListedAndSearchedByVehicleOrBuyer()
        {
            using (await Open("Sales", store =>
            {
                Sale(store);
                // The second sale gets its own vehicle and buyer, so each of the two searches
                // below matches exactly one row.
                var other = Sale(store);
                (other["Vehicle"], other["Buyer"]) = (new JObject { ["RegNumber"] = "KA05ZZ0001" }, new JObject { ["Name"] = "Om Builders" });
            }))
            {
                await Screen<SalesView>();
                await Until(() => Texts(Resource.Id.txtVehicleNumber).Count == 2);
                // Lower-case partial text finds Om Builders, so the search ignores case and
                // matches inside the buyer name.
                Type(Resource.Id.txtSearch, "om build");
                await Until(() => Texts(Resource.Id.txtVehicleNumber).SequenceEqual(new[] { "KA05ZZ0001" }));
                // mh12 matches the seeded registration MH12AB1234, so the same box also searches
                // vehicle numbers. The check reads the buyer column to show which sale remained.
                Type(Resource.Id.txtSearch, "mh12");
                await Until(() => Texts(Resource.Id.txtBuyer).SequenceEqual(new[] { "Shree Ganesh Traders" }));
            }
        }

        [Fact]
        public async Task ASaleNeedsAVehicleAndTheOtpSentToTheDriverAndKeepsItsPhotos()
        {
            using (var app = await Open("Sales"))
            {
                await Screen<SalesView>();
                Click(Resource.Id.btnAddSales);
                await Screen<AddNewSalesView>();
                // With no vehicle chosen, the vehicle check comes first.
                Refused(Resource.Id.btnSubmit, (0, null, "Please select a vehicle"));
                // Choosing the vehicle fills the driver name and buyer from the seeded vehicle, as
                // the next two asserts check.
                await Tap("MH12AB1234");
                Assert.Equal("Suresh Jadhav", View<EditText>(Resource.Id.txtDriverName).Text);
                Assert.Equal("Shree Ganesh Traders", View<TextView>(Resource.Id.txtBuyer).Text);
                // Once a vehicle is chosen, submit stops at the OTP check because no OTP has been
                // sent yet.
                Refused(Resource.Id.btnSubmit, (0, null, "Please enter a valid OTP"));

                // Tries an empty phone, a five-digit number and a ten-digit one, and only the last
                // gets an OTP sent. Each alert is awaited because it follows a server call.
                foreach (var (phone, alert) in new[] { ("", "Please enter a phone number to continue!"), ("98765", "Please try again!"), ("9876543210", "OTP sent successfully!") })
                {
                    Type(Resource.Id.txtDriverPhoneNo, phone);
                    Click(Resource.Id.btnSendOtp);
                    await Until(() => LastAlert() == alert);
                    Ok();
                }
                // Single proves that only the accepted number produced a message; its Otp is then
                // checked to appear in the body.
                var sms = app.Store.Table("Outbox").Single();
                Assert.Equal("9876543210", (string)sms["To"]);
                Assert.Contains((string)sms["Otp"], (string)sms["Body"]);
                // A wrong code is refused before the real one, read from the message, is typed in.
                Refused(Resource.Id.btnSubmit, (Resource.Id.txtOtp, "000000", "Please enter a valid OTP"));
                Type(Resource.Id.txtOtp, (string)sms["Otp"]);

                await TakePhoto(Resource.Id.btnVehiclePhoto, Resource.Id.txtVehiclePhoto);
                await TakePhoto(Resource.Id.btnDriverPhoto, Resource.Id.txtDriverPhoto);
                // Gravel replaces the default material, and the invoice below shows its rate of
                // 0.90.
                await Tap("Gravel");
                Click(Resource.Id.btnSubmit);
                await Screen<SalesView>();
                // The new sale is numbered S-0001 and the form returns to the sales list.
                await Until(() => Texts(Resource.Id.txtSalesNumber).SequenceEqual(new[] { "S-0001" }));
                var sale = app.Store.Table("SalesEntries").Single();
                Assert.Equal("MH12AB1234", (string)sale["Vehicle"]["RegNumber"]);
                Assert.Equal("9876543210", (string)sale["DriverPhoneNo"]);
                // Both stored picture URLs serve back exactly the Jpeg bytes that were queued for
                // the camera.
                Assert.Equal(Jpeg, await new HttpClient().GetByteArrayAsync((string)sale["DriverPictureUrl"]));
                Assert.Equal(Jpeg, await new HttpClient().GetByteArrayAsync((string)sale["VehiclePictureUrl"]));

                // The chosen material goes with the sale, and its invoice takes that material's rate.
                await Tap("S-0001");
                await Screen<SalesDetailsView>();
                Assert.Equal("Gravel", View<TextView>(Resource.Id.txtMaterial).Text);
                Click(Resource.Id.btnCreateInvoice);
                await Screen<SalesInvoiceDetailsView>();
                Assert.Equal("₹ 0.90", View<TextView>(Resource.Id.txtRate).Text);
            }
        }

        [Fact]
        public async Task ASaleShowsItsDetailsAndIsDeletedOnlyOnceConfirmed()
        {
            using (var app = await Open("Sales", store => Sale(store)))
            {
                await Tap("S-0001");
                await Screen<SalesDetailsView>();
                Assert.Equal("MH12AB1234", View<TextView>(Resource.Id.txtVehicleNumber).Text);
                Assert.Equal("Sand", View<TextView>(Resource.Id.txtMaterial).Text);
                Click(Resource.Id.btnDeleteSales);
                // Declining the confirmation leaves the sale open at Status 0.
                Cancel();
                var sale = app.Store.Table("SalesEntries").Single();
                Assert.Equal(0, (int)sale["Status"]);

                Click(Resource.Id.btnDeleteSales);
                Ok();
                await Screen<SalesView>();
                // Confirming sets Status 2 instead of removing the row, and the list then stops
                // showing the sale.
                Assert.Equal(2, (int)sale["Status"]);
                await Until(() => Texts(Resource.Id.txtSalesNumber).Count == 0);
            }
        }

        [Fact]
        public async Task AnInvoiceIsGeneratedFromTheSaleOpensItsDocumentAndIsViewedAgain()
        {
            using (var app = await Open("Sales", store => Sale(store, 1000)))
            {
                await Tap("S-0001");
                await Screen<SalesDetailsView>();
                // Before any invoice exists, the view-invoice button is hidden on the sale's
                // details.
                Assert.Equal(ViewStates.Gone, View<Button>(Resource.Id.btnViewInvoice).Visibility);
                Click(Resource.Id.btnCreateInvoice);
                await Screen<SalesInvoiceDetailsView>();
                Assert.Equal("INV-0001", View<TextView>(Resource.Id.txtInvoiceNumber).Text);
                // 1,000 kg of sand at 1.20, with the buyer's CGST and SGST of 9% each.
                Assert.Equal("₹ 1,416.00", View<TextView>(Resource.Id.txtTotalAmount).Text);
                // Generating the invoice closes the sale at Status 1. The total above is 1,000 ×
                // 1.20 = 1,200, plus 108 CGST and 108 SGST, giving 1,416.
                Assert.Equal(1, (int)app.Store.Table("SalesEntries").Single()["Status"]);

                // On the invoice screen this button opens the invoice document through the device
                // by URL. The test fetches that URL and finds the same total in the document.
                Click(Resource.Id.btnViewInvoice);
                await Until(() => StandIn.Device.OpenedUrls.Count == 1);
                Assert.Contains("1,416.00", await new HttpClient().GetStringAsync(StandIn.Device.OpenedUrls[0]));

                // Back on the details, the view-invoice button shows once the invoice exists, and
                // it now leads to that same invoice instead of making a new one.
                ActivityHost.Back();
                await Screen<SalesDetailsView>();
                await Until(() => View<Button>(Resource.Id.btnViewInvoice).Visibility == ViewStates.Visible);
                Click(Resource.Id.btnViewInvoice);
                await Screen<SalesInvoiceDetailsView>();
                Assert.Equal("INV-0001", View<TextView>(Resource.Id.txtInvoiceNumber).Text);
            }
        }

        [Fact]
        public async Task AnEditedSaleNeedsItsTicketAndWeightsThenShowsItsInvoiceFromWhichBackLeadsToTheSales()
        {
            using (var app = await Open("Sales", store => Sale(store)))
            {
                await Tap("S-0001");
                await Screen<SalesDetailsView>();
                Click(Resource.Id.btnEditSales);
                await Screen<EditSalesView>();
                // The edit form checks the ticket number first and then the ticket photo.
                Refused(Resource.Id.btnSubmit, (0, null, "Please enter a ticket number"), (Resource.Id.txtTicketNumber, "T-77", "Please add a ticket photo"));
                await TakePhoto(Resource.Id.btnTicketPhoto, Resource.Id.txtTicketPhoto);
                // Supplier starts filled with the buyer's name, so it must be cleared to reach the
                // supplier check.
                Assert.Equal("Shree Ganesh Traders", View<EditText>(Resource.Id.txtSupplier).Text);
                // The weights are checked in order. With a loaded weight of 4000 below the empty
                // 4500, the form still asks for a net weight.
                Refused(Resource.Id.btnSubmit, (Resource.Id.txtSupplier, "", "Please enter a supplier"),
                    (Resource.Id.txtSupplier, "Quarry One", "Please enter a empty weight"), (Resource.Id.txtEmptyWeight, "4500", "Please enter a loaded weight"),
                    (Resource.Id.txtLoadedWeight, "4000", "Please enter a net weight"));
                // A loaded weight of 12000 less the empty 4500 gives the 7500 that the form fills
                // in as net weight.
                Type(Resource.Id.txtLoadedWeight, "12000");
                Assert.Equal("7500", View<EditText>(Resource.Id.txtNetWeight).Text);
                await Tap("Gravel");
                Click(Resource.Id.btnSubmit);

                // Submitting the edit goes straight to the invoice, whose quantity is the net
                // weight and whose rate is Gravel's.
                await Screen<SalesInvoiceDetailsView>();
                Assert.Equal("7,500.00 kgs", View<TextView>(Resource.Id.txtQuantity).Text);
                Assert.Equal("₹ 0.90", View<TextView>(Resource.Id.txtRate).Text);
                var sale = app.Store.Table("SalesEntries").Single();
                // The sale keeps the typed ticket, supplier and net weight, and it ends closed at
                // Status 1.
                Assert.Equal(("T-77", "Quarry One", 7500.0, 1), ((string)sale["TicketNumber"], (string)sale["Supplier"], (double)sale["NetWeight"], (int)sale["Status"]));
                Assert.NotNull((string)sale["TicketPhotoUrl"]);

                // Back from this invoice lands on the sales list rather than the sale's details,
                // and one more back reaches home.
                ActivityHost.Back();
                await Screen<SalesView>();
                ActivityHost.Back();
                await Screen<EmployeeMainView>();
            }
        }

        [Fact]
        public async Task InvoicesAreSearchedMarkedAsPaidAndDeletedOnlyOnceConfirmed()
        {
            // Captured inside the seed callback so the test can check the second invoice's row
            // later.
            JObject invoice = null;
            using (await Open("Invoice", store =>
            {
                Invoice(store, Sale(store, 1000));
                invoice = Invoice(store, Sale(store, 2000));
            }))
            {
                await Screen<SalesInvoiceListView>();
                await Until(() => Texts(Resource.Id.txtInvoiceNumber).Count == 2);
                // A lower-case search still finds only INV-0002.
                Type(Resource.Id.txtSearch, "inv-0002");
                await Until(() => Texts(Resource.Id.txtInvoiceNumber).Count == 1);
                await Tap("INV-0002");
                await Screen<SalesInvoiceDetailsView>();
                Click(Resource.Id.btnMarkAsPaid);
                await Until(() => LastAlert() == "Invoice: INV-0002 has been marked as paid");
                Ok();
                await Until(() => View<TextView>(Resource.Id.txtStatus).Text == "Paid");
                // Marking the invoice paid sets its Status to 1, and the screen shows Paid.
                Assert.Equal(1, (int)invoice["Status"]);

                Click(Resource.Id.btnDeleteInvoice);
                // Cancelling the delete keeps Status 1; confirming it sets Status 2 and returns to
                // the list.
                Cancel();
                Assert.Equal(1, (int)invoice["Status"]);
                Click(Resource.Id.btnDeleteInvoice);
                Ok();
                await Screen<SalesInvoiceListView>();
                Assert.Equal(2, (int)invoice["Status"]);
            }
        }

        [Fact]
        public async Task TheReportSumsTheSalesBetweenTheDatesAndRefusesAToDateBeforeTheFromDate()
        {
            using (await Open("Sales Report", store =>
            {
                // Seeds today's open sale of 1000 kg and a 2000 kg sale from ten days ago with an
                // invoice of 2,360 dated that same day.
                Sale(store, 1000);
                Invoice(store, Sale(store, 2000, 10));
            }))
            {
                await Screen<SalesReportView>();
                // Reads the six figures in screen order: sales count, total weight, invoice count,
                // sales total, open tickets and the open tickets' amount.
                string[] Figures() => new[] { Resource.Id.txtNoOfSales, Resource.Id.txtTotalWeight, Resource.Id.txtNoOfInvoices, Resource.Id.txtTotalSales,
                    Resource.Id.txtOpenTickets, Resource.Id.txtOpenTicketsAmount }.Select(id => View<TextView>(id).Text).ToArray();
                // The default range leaves out the ten-day-old sale, giving one sale of 1000 kg
                // shown as 1.00 t, no invoice and one open ticket.
                await Until(() => Figures().SequenceEqual(new[] { "1", "1.00 t", "0", "₹ 0.00", "1", "₹ 0.00" }));

                // A from date of tomorrow falls after the to date the screen starts with, so the
                // screen refuses it.
                Type(Resource.Id.txtFromDate, DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                await Until(() => LastAlert() == "To date cannot be lesser than from date.");
                Ok();
                Type(Resource.Id.txtFromDate, DateTime.Today.AddDays(-15).ToString("yyyy-MM-dd"));
                // Going fifteen days back takes in both sales: 1000 + 2000 kg = 3.00 t, one
                // invoice of 2,360, and the one open ticket from today's sale.
                await Until(() => Figures().SequenceEqual(new[] { "2", "3.00 t", "1", "₹ 2,360.00", "1", "₹ 2,360.00" }));
            }
        }

        [Fact]
        public async Task BuyersAreSearchedAndABuyerShowsItsDetailsLinksToVehiclesAndSalesAndIsEdited()
        {
            // Adds a second buyer in the seeded buyer's organization, so the list starts with two.
            using (var app = await Open("Buyer", store => store.Insert("Buyers", new JObject
            {
                ["OrganizationId"] = store.Table("Buyers")[0]["OrganizationId"], ["Name"] = "Om Builders", ["ContactPerson"] = "Anil", ["Status"] = 1
            })))
            {
                await Screen<BuyersView>();
                await Until(() => Texts(Resource.Id.txtName).Count == 2);
                // ravi matches the seeded buyer's contact person, Ravi Patil, not its name.
                Type(Resource.Id.txtSearch, "ravi");
                await Until(() => Texts(Resource.Id.txtName).SequenceEqual(new[] { "Shree Ganesh Traders" }));
                await Tap("Shree Ganesh Traders");
                await Screen<BuyerDetailsView>();
                Assert.Equal("27ABCDE1234F1Z5", View<TextView>(Resource.Id.txtGSTNumber).Text);
                Assert.Equal("500000 / 500000", View<TextView>(Resource.Id.txtCredit).Text);
                // Each link opens its own screen, and back returns to the same buyer's details.
                Click(Resource.Id.btnManageVehicles);
                await Screen<VehiclesView>();
                ActivityHost.Back();
                await Screen<BuyerDetailsView>();
                Click(Resource.Id.btnViewSales);
                await Screen<SalesView>();
                ActivityHost.Back();

                await Screen<BuyerDetailsView>();
                Click(Resource.Id.btnEditBuyer);
                await Screen<AddNewBuyerView>();
                Assert.Equal("Ravi Patil", View<EditText>(Resource.Id.txtContactPerson).Text);
                // Only the note is changed; the details screen shows it and the stored buyer row
                // holds it.
                Type(Resource.Id.txtNote, "Pays monthly");
                Click(Resource.Id.btnSubmit);
                await Screen<BuyerDetailsView>();
                await Until(() => View<TextView>(Resource.Id.txtNote).Text == "Pays monthly");
                Assert.Equal("Pays monthly", (string)app.Store.Table("Buyers")[0]["Note"]);
            }
        }

        /// <summary>A tablet's home button keeps the screens below it, so the first buyer's details hear the second buyer's edit.</summary>
        [Fact]
        public async Task OnATabletABuyersDetailsKeepTheirBuyerWhenAnotherBuyerIsEdited()
        {
            using (await Open("Buyer", store =>
            {
                // Set inside the seed callback so the tablet idiom is in place before the app
                // starts.
                StandIn.Device.Idiom = "Tablet";
                store.Insert("Buyers", new JObject { ["OrganizationId"] = store.Table("Buyers")[0]["OrganizationId"], ["Name"] = "Om Builders", ["Status"] = 1 });
            }))
            {
                await Tap("Om Builders");
                await Screen<BuyerDetailsView>();
                // On a tablet, home leaves the first buyer's details below the home screen.
                Click(Resource.Id.btnHome);
                await Screen<EmployeeMainView>();
                await Tap("Buyer");
                await Tap("Shree Ganesh Traders");
                await Screen<BuyerDetailsView>();
                Click(Resource.Id.btnEditBuyer);
                await Screen<AddNewBuyerView>();
                Type(Resource.Id.txtNote, "Pays weekly");
                Click(Resource.Id.btnSubmit);
                await Screen<BuyerDetailsView>();
                await Until(() => View<TextView>(Resource.Id.txtNote).Text == "Pays weekly");
                // Three backs unwind the second buyer's details, the buyer list and home, reaching
                // the first buyer's details.
                ActivityHost.Back();
                await Screen<BuyersView>();
                ActivityHost.Back();
                await Screen<EmployeeMainView>();
                ActivityHost.Back();
                await Screen<BuyerDetailsView>();
                // The older screen still shows Om Builders with an empty note shown as -, not the
                // note saved for the other buyer.
                Assert.Equal(("Om Builders", "-"), (View<TextView>(Resource.Id.txtName).Text, View<TextView>(Resource.Id.txtNote).Text));
            }
        }

        [Fact]
        public async Task ANewBuyerNeedsANameAContactAValidEmailAGstNumberAndACreditLimit()
        {
            using (var app = await Open("Buyer"))
            {
                await Screen<BuyersView>();
                Click(Resource.Id.btnAddBuyer);
                await Screen<AddNewBuyerView>();
                // The email check refuses text with no @ and text containing |, and it accepts a +
                // and a hyphenated domain. 27XYZ moves the form on to the credit limit step.
                Refused(Resource.Id.btnSubmit, (0, null, "Please enter name"), (Resource.Id.txtName, "Om Builders", "Please enter contact person"),
                    (Resource.Id.txtContactPerson, "Anil", "Please enter email address"), (Resource.Id.txtEmail, "anil.at.om", "Please enter a valid email address"),
                    (Resource.Id.txtEmail, "anil|om@om.test", "Please enter a valid email address"),
                    (Resource.Id.txtEmail, "anil+sales@om-builders.test", "Please enter GST number"), (Resource.Id.txtGSTNumber, "27XYZ", "Please enter credit limit"));
                Type(Resource.Id.txtCreditLimit, "100000");
                Click(Resource.Id.btnSubmit);
                await Screen<BuyersView>();
                await Until(() => Texts(Resource.Id.txtName).Contains("Om Builders"));
                var buyer = app.Store.Table("Buyers").Single(b => (string)b["Name"] == "Om Builders");
                // The new buyer is stored active at Status 1 with the typed credit limit.
                Assert.Equal((1, 100000.0), ((int)buyer["Status"], (double)buyer["CreditLimit"]));
            }
        }

        [Fact]
        public async Task VehiclesAreSearchedAndAVehicleShowsItsDetailsAndIsEdited()
        {
            // The second vehicle shares the first vehicle's buyer, so its details show Shree
            // Ganesh Traders.
            using (var app = await Open("Vehicles", store => store.Insert("Vehicles", new JObject
            {
                ["OrganizationId"] = store.Table("Vehicles")[0]["OrganizationId"], ["RegNumber"] = "KA05ZZ0001", ["Capacity"] = 8000,
                ["DriverName"] = "Ramesh", ["Buyer"] = store.Table("Vehicles")[0]["Buyer"].DeepClone(), ["Status"] = 1
            })))
            {
                await Screen<VehiclesView>();
                await Until(() => Texts(Resource.Id.txtRegNumber).Count == 2);
                // Lower-case ka05 finds only KA05ZZ0001.
                Type(Resource.Id.txtSearch, "ka05");
                await Until(() => Texts(Resource.Id.txtRegNumber).SequenceEqual(new[] { "KA05ZZ0001" }));
                await Tap("KA05ZZ0001");
                await Screen<VehicleDetailsView>();
                // A vehicle saved without a driver phone shows - for it.
                Assert.Equal(("Shree Ganesh Traders", "-"), (View<TextView>(Resource.Id.txtBuyer).Text, View<TextView>(Resource.Id.txtDriverPhoneNo).Text));

                Click(Resource.Id.btnEditVehicle);
                await Screen<AddNewVehicleView>();
                // Only the driver number changes; the details screen and the stored row both pick
                // it up.
                Type(Resource.Id.txtDriverNumber, "9123456789");
                Click(Resource.Id.btnSubmit);
                await Screen<VehicleDetailsView>();
                await Until(() => View<TextView>(Resource.Id.txtDriverPhoneNo).Text == "9123456789");
                Assert.Equal("9123456789", (string)app.Store.Table("Vehicles").Single(v => (string)v["RegNumber"] == "KA05ZZ0001")["DriverPhoneNo"]);
            }
        }

        [Fact]
        public async Task ANewVehicleNeedsAValidUnusedRegistrationNumberACapacityAndADriver()
        {
            using (var app = await Open("Vehicles"))
            {
                await Screen<VehiclesView>();
                Click(Resource.Id.btnAddVehicle);
                await Screen<AddNewVehicleView>();
                // Waits until the buyer spinner has a selection, so the submits below run with a
                // buyer already on the form.
                await Until(() => View<MvxSpinner>(Resource.Id.spBuyer).SelectedItem != null);
                // Lower case and hyphens are refused. MH12AB1234 passes the format check but is
                // the seeded vehicle's registration.
                Refused(Resource.Id.btnSubmit, (0, null, "Please enter registration number"),
                    (Resource.Id.txtRegNumber, "ka-01-ab", "Please enter valid registration number, it can only contain characters A-Z & 0-9"),
                    (Resource.Id.txtRegNumber, "MH12AB1234", "Please enter capacity"), (Resource.Id.txtCapacity, "8000", "Please enter driver name"));
                Type(Resource.Id.txtDriverName, "Ramesh");
                Click(Resource.Id.btnSubmit);
                // The duplicate is refused only after submit, and this alert is awaited rather
                // than read at once as Refused does.
                await Until(() => LastAlert() == "A vehicle with this registration number already exists.");
                Ok();

                // Changing only the registration is enough. The vehicle is stored with the buyer
                // the spinner selected, Shree Ganesh Traders.
                Type(Resource.Id.txtRegNumber, "KA01AB9999");
                Click(Resource.Id.btnSubmit);
                await Screen<VehiclesView>();
                await Until(() => Texts(Resource.Id.txtRegNumber).Contains("KA01AB9999"));
                var vehicle = app.Store.Table("Vehicles").Single(v => (string)v["RegNumber"] == "KA01AB9999");
                Assert.Equal("Shree Ganesh Traders", (string)vehicle["Buyer"]["Name"]);
            }
        }
    }
}
