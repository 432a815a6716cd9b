// Stand-in for the MelneTix backend: the Expense.* endpoints (ExpenseDelegate) and the S3 bucket the app uploads attachments to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>
    /// Expense rows are ExpenseRequestDto JSON with UserId, ManagerId and CycleId: Status Pending 0 /
    /// Approved 1 / Rejected 2 / Cancelled 3, AttachmentUrl the object key in the expenses bucket.
    /// </summary>
    public static class ExpenseEndpoints
    {
        const string Bucket = "expenses";

        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Expense.CreateExpenseRequest"] = CreateExpenseRequest;
            routes["Expense.UpdateExpenseRequest"] = UpdateExpenseRequest;
            routes["Expense.ApproveAllExpenseRequests"] = ApproveAll;
            routes["Expense.GetManagerExpenseRequests"] = c => Reply.Ok(Out(c, c.Store.Table("ExpenseRequests").Where(r => r.Guid("ManagerId") == c.Body.Guid("ManagerId"))
                .OrderByDescending(r => r.Date("CreatedDate"))));
            routes["Expense.GetUserExpenseRequests"] = GetUserExpenseRequests;
            routes["Expense.GetExpenseSummary"] = GetExpenseSummary;
        }

        /// <summary>Path-style S3 on this server: a PUT to /s3/{bucket}/{key} stores the object, a GET returns it.</summary>
        public static void MapBucket(WebApplication app, Store store)
        {
            app.MapPut("/s3/{bucket}/{**key}", async (HttpContext ctx, string bucket, string key) =>
            {
                var body = new MemoryStream();
                await ctx.Request.Body.CopyToAsync(body);
                var bytes = body.ToArray();
                lock (store.Lock)
                {
                    store.Files[bucket + "/" + key] = (bytes, ctx.Request.ContentType ?? "application/octet-stream");
                }
                ctx.Response.Headers.ETag = "\"" + Store.Sha256(bytes)[..32] + "\"";
            });
            app.MapGet("/s3/{bucket}/{**key}", (string bucket, string key) => ServerHost.ServeFile(store, bucket + "/" + key));
        }

        static JObject ApproveAll(Call c)
        {
            var managerId = c.Body.Guid("ManagerId");
            foreach (var row in c.Store.Table("ExpenseRequests").Where(r => r.Guid("ManagerId") == managerId && r.Num("Status") == 0).ToList())
            {
                Act(c.Store, row, 1, managerId);
            }
            return Reply.Ok();
        }

        /// <summary>Copies with User filled and the attachment's key made the URL the bucket serves it at.</summary>
        static JArray Out(Call c, IEnumerable<JObject> rows)
        {
            return new JArray(rows.Select(r =>
            {
                var copy = (JObject)r.DeepClone();
                copy["User"] = c.Store.UserOut(c.Store.User(r.Guid("UserId")));
                copy["AttachmentUrl"] = string.IsNullOrEmpty(r.Str("AttachmentUrl")) ? "" : c.BaseUrl + "/s3/" + Bucket + "/" + r.Str("AttachmentUrl");
                return copy;
            }));
        }

        static JObject CreateExpenseRequest(Call c)
        {
            var row = (JObject)c.Body.DeepClone();
            row.Remove("User");
            row.Remove("Manager");
            c.Store.Insert("ExpenseRequests", row);
            if (row.Guid("ManagerId") != Guid.Empty)
            {
                c.Store.Notify(row.Guid("ManagerId"), 8, row.Guid("Id"), "Expense request", c.Store.User(row.Guid("UserId")).Str("Name") + " asked for an expense of " + row.Num("Amount") + ".");
            }
            return Reply.Ok(Out(c, new[] { row })[0]);
        }

        /// <summary>The owner cancels (3), the manager approves (1) or rejects (2); only a pending request changes.</summary>
        static JObject UpdateExpenseRequest(Call c)
        {
            var row = c.Store.Find("ExpenseRequests", c.Body.Guid("Id"));
            if (row == null)
            {
                return Reply.Fail("Expense request not found.");
            }
            if (row.Num("Status") != 0)
            {
                return Reply.Fail("This expense request is no longer pending.");
            }
            var status = (int)c.Body.Num("Status");
            Act(c.Store, row, status, status == 3 ? c.Body.Obj("User").Guid("Id") : c.Body.Obj("Manager").Guid("Id"));
            return Reply.Ok();
        }

        /// <summary>Sets the status with ActionDate and ActionBy, and tells the manager of a cancel, the owner of the rest.</summary>
        static void Act(Store store, JObject row, int status, Guid by)
        {
            row["Status"] = status;
            row["ActionDate"] = DateTime.UtcNow;
            row["ActionBy"] = by;
            var (title, message) = status == 1 ? ("Expense approved", "Your expense request was approved.") : status == 2 ? ("Expense rejected", "Your expense request was rejected.")
                : ("Expense cancelled", store.User(row.Guid("UserId")).Str("Name") + " cancelled an expense request.");
            store.Notify(status == 3 ? row.Guid("ManagerId") : row.Guid("UserId"), 8 + status, row.Guid("Id"), title, message);
        }

        /// <summary>The user's requests of the cycle, newest first, in pages that go on before LastDate; [] is the end.</summary>
        static JObject GetUserExpenseRequests(Call c)
        {
            return Reply.Ok(Out(c, Mine(c).Page(c.Body.Date("LastDate"))));
        }

        static IEnumerable<JObject> Mine(Call c)
        {
            var cycleId = AttendanceEndpoints.CycleOf(c);
            return c.Store.Table("ExpenseRequests").Where(r => r.Guid("UserId") == c.Body.Guid("UserId") && r.Guid("CycleId") == cycleId);
        }

        /// <summary>Amount sums of the user's requests in the cycle by status; Requested is all but the cancelled ones.</summary>
        static JObject GetExpenseSummary(Call c)
        {
            var rows = Mine(c).ToList();
            double Sum(Func<double, bool> status) => rows.Where(r => status(r.Num("Status"))).Sum(r => r.Num("Amount"));
            return Reply.Ok(new JObject
            {
                ["RequestedAmount"] = Sum(s => s != 3),
                ["PendingAmount"] = Sum(s => s == 0),
                ["ApprovedAmount"] = Sum(s => s == 1),
                ["RejectedAmount"] = Sum(s => s == 2)
            });
        }
    }
}
