// Stand-in for the MelneTix backend: the Sales.* endpoints (SalesDelegate).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>
    /// Rows are the DTO JSON the app sends, without its *Bytes fields: Buyers (Status Pending 0 / Active 1 /
    /// Inactive 2), Vehicles (Inactive 0 / Active 1), Materials with a Rate, SalesEntries (Open 0 / Closed 1 /
    /// Deleted 2) and SalesInvoices with their SalesEntryId (Unpaid 0 / Paid 1 / Deleted 2). A row's Buyer and
    /// Vehicle are read again from their tables when it is sent out.
    /// </summary>
    public static class SalesEndpoints
    {
        static readonly string[] Photos = { "VehiclePicture", "DriverPicture", "TicketPhoto" };

        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Sales.GetBuyers"] = c => List(c, "Buyers", b => BuyerOut(c.Store, b));
            routes["Sales.GetMaterials"] = c => List(c, "Materials", m => (JObject)m.DeepClone());
            routes["Sales.GetSalesList"] = c => List(c, "SalesEntries", e => e.Num("Status") == 2 ? null : EntryOut(c.Store, e));
            routes["Sales.GetSalesInvoiceList"] = c => List(c, "SalesInvoices", i => i.Num("Status") == 2 ? null : Out(c.Store, i));
            routes["Sales.GetVehicles"] = c => List(c, "Vehicles", v => Out(c.Store, v));
            routes["Sales.UpdateSalesEntry"] = UpdateSalesEntry;
            routes["Sales.GenerateOtp"] = GenerateOtp;
            routes["Sales.UpdateSalesInvoiceStatus"] = c => SetInvoiceStatus(c, (int)c.Body.Num("Status"));
            routes["Sales.GenerateSalesInvoice"] = GenerateSalesInvoice;
            routes["Sales.GetSalesInvoiceDetails"] = c => Invoice(c.Store, c.Body.Guid("SalesEntryId")) is JObject i ? Reply.Ok(Out(c.Store, i)) : Reply.Fail("No invoice has been generated for this sale.");
            routes["Sales.UpdateVehicle"] = UpdateVehicle;
            routes["Sales.UpdateBuyer"] = UpdateBuyer;
            routes["Sales.DeleteSalesEntry"] = DeleteSalesEntry;
            routes["Sales.DeleteSalesInvoice"] = c => SetInvoiceStatus(c, 2);
            routes["Sales.GetSalesReportData"] = GetSalesReportData;
        }

        /// <summary>The table's rows of the organization asked for, newest first, as output makes them (null leaves a row out).</summary>
        static JObject List(Call c, string table, Func<JObject, JObject> output)
        {
            var orgId = c.Body.Guid("OrganizationId");
            return Reply.Ok(new JArray(c.Store.Table(table).Where(r => orgId == Guid.Empty || r.Guid("OrganizationId") == orgId)
                .OrderByDescending(r => r.Date("CreatedDate")).Select(output).Where(r => r != null)));
        }

        /// <summary>A copy of the row with its Buyer and Vehicle as they are stored now.</summary>
        static JObject Out(Store store, JObject row)
        {
            var copy = (JObject)row.DeepClone();
            if (store.Find("Buyers", row.Obj("Buyer").Guid("Id")) is JObject buyer)
            {
                copy["Buyer"] = BuyerOut(store, buyer);
            }
            if (store.Find("Vehicles", row.Obj("Vehicle").Guid("Id")) is JObject vehicle)
            {
                copy["Vehicle"] = Out(store, vehicle);
            }
            return copy;
        }

        /// <summary>The available credit is the credit limit less the buyer's unpaid invoices; the searched texts are never null.</summary>
        static JObject BuyerOut(Store store, JObject buyer)
        {
            var copy = (JObject)buyer.DeepClone();
            foreach (var name in new[] { "Name", "ContactPerson", "PhoneNumber" })
            {
                copy[name] = buyer.Str(name) ?? "";
            }
            copy["AvailableCreditLimit"] = buyer.Num("CreditLimit") - store.Table("SalesInvoices")
                .Where(i => i.Num("Status") == 0 && i.Obj("Buyer").Guid("Id") == buyer.Guid("Id")).Sum(i => i.Num("TotalAmount"));
            return copy;
        }

        static JObject EntryOut(Store store, JObject entry)
        {
            var copy = Out(store, entry);
            var invoice = Invoice(store, entry.Guid("Id"));
            copy["Invoice"] = invoice == null ? null : Out(store, invoice);
            copy["IsInvoiceCreated"] = invoice != null;
            return copy;
        }

        /// <summary>The entry's invoice that is not deleted, or null.</summary>
        static JObject Invoice(Store store, Guid entryId)
        {
            return store.Table("SalesInvoices").FirstOrDefault(i => i.Guid("SalesEntryId") == entryId && i.Num("Status") != 2);
        }

        /// <summary>True when the body names a row by Id that the table does not have; row is the one it names, or null.</summary>
        static bool Missing(Call c, string table, out JObject row)
        {
            row = c.Store.Find(table, c.Body.Guid("Id"));
            return row == null && c.Body.Guid("Id") != Guid.Empty;
        }

        /// <summary>Copies the body's fields that are not null, except the ones named.</summary>
        static void Take(JObject row, JObject body, params string[] except)
        {
            foreach (var p in body.Properties().Where(p => p.Value.Type != JTokenType.Null && !except.Contains(p.Name) && !p.Name.EndsWith("Bytes")))
            {
                row[p.Name] = p.Value.DeepClone();
            }
        }

        /// <summary>
        /// A new entry is Open with the next sales number; an edit saves the ticket and weights, closes the
        /// entry and builds or refreshes its invoice. Picture bytes become the files behind the *Url fields.
        /// </summary>
        static JObject UpdateSalesEntry(Call c)
        {
            var store = c.Store;
            var id = c.Body.Guid("Id");
            if (Missing(c, "SalesEntries", out var entry))
            {
                return Reply.Fail("Sales entry not found.");
            }
            entry ??= store.Insert("SalesEntries", new JObject { ["SalesNumber"] = "S-" + (store.Table("SalesEntries").Count + 1).ToString("D4"), ["Status"] = 0 });
            Take(entry, c.Body, new[] { "Id", "SalesNumber", "CreatedDate", "Status", "Invoice", "IsInvoiceCreated", id == Guid.Empty ? "" : "CreatedBy" }
                .Concat(Photos.Select(p => p + "Url")).ToArray());
            foreach (var photo in Photos)
            {
                var bytes = c.Body.Bytes(photo + "Bytes");
                if (bytes.Length > 0)
                {
                    entry[photo + "Url"] = store.SaveFile(c.BaseUrl, "sales/" + entry.Guid("Id") + "-" + photo + ".jpg", bytes);
                }
            }
            if (id != Guid.Empty)
            {
                BuildInvoice(c, entry, c.Body["UpdateBy"]);
            }
            return Reply.Ok(EntryOut(store, entry));
        }

        static JObject GenerateSalesInvoice(Call c)
        {
            var entry = c.Store.Find("SalesEntries", c.Body.Guid("Id"));
            return entry == null || entry.Num("Status") == 2 ? Reply.Fail("Sales entry not found.") : Reply.Ok(Out(c.Store, BuildInvoice(c, entry, c.Body["CreatedBy"])));
        }

        /// <summary>
        /// The entry's invoice, made or made again: the quantity is the net weight in kg, the rate the
        /// stored material's, the taxes the buyer's percentages of the subtotal. The entry is closed.
        /// </summary>
        static JObject BuildInvoice(Call c, JObject entry, JToken by)
        {
            var store = c.Store;
            var invoice = Invoice(store, entry.Guid("Id")) ?? store.Insert("SalesInvoices", new JObject
            {
                ["InvoiceNumber"] = "INV-" + (store.Table("SalesInvoices").Count + 1).ToString("D4"),
                ["SalesEntryId"] = entry["Id"], ["Date"] = DateTime.UtcNow, ["Status"] = 0, ["CreatedBy"] = by?.DeepClone()
            });
            var buyer = store.Find("Buyers", entry.Obj("Buyer").Guid("Id")) ?? entry.Obj("Buyer") ?? new JObject();
            var quantity = entry.Num("NetWeight");
            var rate = store.Find("Materials", entry.Obj("MaterialType").Guid("Id")).Num("Rate");
            var subTotal = Math.Round(rate * quantity, 2);
            double Tax(string percent) => Math.Round(subTotal * buyer.Num(percent) / 100, 2);
            invoice["Buyer"] = buyer.DeepClone();
            invoice["OrganizationId"] = entry["OrganizationId"];
            invoice["MaterialType"] = entry["MaterialType"]?.DeepClone();
            invoice["SalesNumber"] = entry["SalesNumber"];
            invoice["VehicleNumber"] = entry.Obj("Vehicle").Str("RegNumber") ?? "";
            (invoice["Rate"], invoice["Quantity"], invoice["SubTotal"]) = (rate, quantity, subTotal);
            (invoice["CGST"], invoice["SGST"], invoice["IGST"]) = (Tax("CGSTPercent"), Tax("SGSTPercent"), Tax("IGSTPercent"));
            invoice["TotalAmount"] = subTotal + invoice.Num("CGST") + invoice.Num("SGST") + invoice.Num("IGST");
            entry["Status"] = 1;
            Document(c, invoice);
            return invoice;
        }

        /// <summary>The invoice document the browser opens: an HTML page of the stored invoice at InvoiceUrl.</summary>
        static void Document(Call c, JObject invoice)
        {
            var lines = new List<(string, string)>
            {
                ("Invoice", invoice.Str("InvoiceNumber")), ("Date", invoice.Date("Date")?.ToString("dd MMM yyyy")),
                ("Sales number", invoice.Str("SalesNumber")), ("Buyer", invoice.Obj("Buyer").Str("Name")), ("GST number", invoice.Obj("Buyer").Str("GSTNo")),
                ("Vehicle", invoice.Str("VehicleNumber")), ("Material", invoice.Obj("MaterialType").Str("Name")),
                ("Quantity (kg)", invoice.Num("Quantity").ToString("N2")), ("Rate", invoice.Num("Rate").ToString("N2")),
                ("Subtotal", invoice.Num("SubTotal").ToString("N2")), ("CGST", invoice.Num("CGST").ToString("N2")),
                ("SGST", invoice.Num("SGST").ToString("N2")), ("IGST", invoice.Num("IGST").ToString("N2")),
                ("Total", invoice.Num("TotalAmount").ToString("N2")), ("Status", new[] { "Unpaid", "Paid", "Deleted" }[(int)invoice.Num("Status")])
            };
            var html = "<html><body><table>" + string.Concat(lines.Select(l => "<tr><th>" + l.Item1 + "</th><td>" + WebUtility.HtmlEncode(l.Item2) + "</td></tr>")) + "</table></body></html>";
            invoice["InvoiceUrl"] = c.Store.SaveFile(c.BaseUrl, "invoices/" + invoice.Guid("Id") + ".html", Encoding.UTF8.GetBytes(html));
        }

        /// <summary>Paid (only by an admin) or Deleted; the full invoice is sent back.</summary>
        static JObject SetInvoiceStatus(Call c, int status)
        {
            var invoice = c.Store.Find("SalesInvoices", c.Body.Guid("Id"));
            if (invoice == null || invoice.Num("Status") == 2)
            {
                return Reply.Fail("Invoice not found.");
            }
            if (status == 1 && !c.Store.User(c.Body.Guid("UpdatedBy")).Bool("IsAdmin"))
            {
                return Reply.Fail("Only an admin can mark an invoice as paid.");
            }
            invoice["Status"] = status;
            invoice["UpdatedBy"] = c.Body["UpdatedBy"];
            Document(c, invoice);
            return Reply.Ok(Out(c.Store, invoice));
        }

        static JObject DeleteSalesEntry(Call c)
        {
            var entry = c.Store.Find("SalesEntries", c.Body.Guid("Id"));
            if (entry == null)
            {
                return Reply.Fail("Sales entry not found.");
            }
            entry["Status"] = 2;
            return Reply.Ok(EntryOut(c.Store, entry));
        }

        /// <summary>For a ten-digit number; no SMS is sent: a six-digit code is kept with its message in the Outbox table for ten minutes.</summary>
        static JObject GenerateOtp(Call c)
        {
            var phone = c.Body.Str("PhoneNumber") ?? "";
            if (phone.Length != 10 || !phone.All(char.IsDigit))
            {
                return Reply.Fail("Please enter a valid phone number.");
            }
            var otp = Random.Shared.Next(100000, 1000000).ToString();
            c.Store.Insert("Outbox", new JObject
            {
                ["To"] = phone, ["Body"] = "Your MelneTix OTP is " + otp + ".", ["Otp"] = otp, ["ExpiresAt"] = DateTime.UtcNow.AddMinutes(10)
            });
            return Reply.Ok(new JObject { ["PhoneNumber"] = phone, ["Otp"] = otp });
        }

        /// <summary>Upsert by Id; a new vehicle is Active. Its buyer must be stored and its registration number unused.</summary>
        static JObject UpdateVehicle(Call c)
        {
            var store = c.Store;
            var id = c.Body.Guid("Id");
            if (Missing(c, "Vehicles", out var vehicle))
            {
                return Reply.Fail("Vehicle not found.");
            }
            if (store.Find("Buyers", c.Body.Obj("Buyer").Guid("Id")) == null)
            {
                return Reply.Fail("Please select a buyer.");
            }
            if (store.Table("Vehicles").Any(v => v.Guid("Id") != id && string.Equals(v.Str("RegNumber"), c.Body.Str("RegNumber"), StringComparison.OrdinalIgnoreCase)))
            {
                return Reply.Fail("A vehicle with this registration number already exists.");
            }
            vehicle ??= store.Insert("Vehicles", new JObject { ["Status"] = 1 });
            Take(vehicle, c.Body, "Id", "CreatedDate", "Status");
            return Reply.Ok(Out(store, vehicle));
        }

        /// <summary>Upsert by Id; a new buyer is Active and is charged CGST 9% and SGST 9%.</summary>
        static JObject UpdateBuyer(Call c)
        {
            if (Missing(c, "Buyers", out var buyer))
            {
                return Reply.Fail("Buyer not found.");
            }
            buyer ??= c.Store.Insert("Buyers", new JObject { ["Status"] = 1, ["CGSTPercent"] = 9, ["SGSTPercent"] = 9, ["IGSTPercent"] = 0 });
            Take(buyer, c.Body, "Id", "CreatedDate", "Status", "AvailableCreditLimit", "CGSTPercent", "SGSTPercent", "IGSTPercent");
            return Reply.Ok(BuyerOut(c.Store, buyer));
        }

        /// <summary>
        /// The user's organization's entries made from the start date to the end of the end date, and the
        /// invoices dated then.
        /// </summary>
        static JObject GetSalesReportData(Call c)
        {
            var orgId = c.Store.User(c.Body.Guid("UserId")).Guid("OrganizationId");
            var (from, to) = (c.Body.Date("StartDate") ?? DateTime.MinValue, c.Body.Date("EndDate")?.AddDays(1) ?? DateTime.MaxValue);
            List<JObject> Rows(string table, string date) => c.Store.Table(table)
                .Where(r => r.Num("Status") != 2 && r.Guid("OrganizationId") == orgId && r.Date(date) >= from && r.Date(date) < to).ToList();
            var (entries, invoices) = (Rows("SalesEntries", "CreatedDate"), Rows("SalesInvoices", "Date"));
            return Reply.Ok(new JObject
            {
                ["NoOfSales"] = entries.Count,
                ["TotalWeight"] = entries.Sum(e => e.Num("NetWeight")),
                ["NoOfInvoices"] = invoices.Count,
                ["TotalSales"] = invoices.Sum(i => i.Num("TotalAmount")),
                ["NoOfOpenTickets"] = entries.Count(e => e.Num("Status") == 0),
                ["OpenTicketsAmount"] = invoices.Where(i => i.Num("Status") == 0).Sum(i => i.Num("TotalAmount"))
            });
        }
    }
}
