// Stand-in for the MelneTix backend: the regularization endpoints of the Attendance area (AttendanceDelegate).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>
    /// Regularization rows are RegularizationRequestDto JSON with UserId, ManagerId and CycleId instead
    /// of User, Manager and Cycle: Status Pending 0 / Approved 1 / Rejected 2 / Cancelled 3.
    /// </summary>
    public static class RegularizationEndpoints
    {
        public const int MonthlyQuota = 3;

        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Attendance.CreateRegularizationRequest"] = Create;
            routes["Attendance.UpdateRegularizationRequest"] = Update;
            routes["Attendance.GetUserRegularizationRequests"] = GetUserRequests;
            routes["Attendance.GetManagerRegularizationRequests"] = c => Reply.Ok(Out(c.Store, c.Store.Table("RegularizationRequests").Where(r => r.Guid("ManagerId") == c.Body.Guid("UserId"))));
            routes["Attendance.ApproveAllRegularizationRequests"] = ApproveAll;
        }

        /// <summary>The user's pending or approved requests for days of that month.</summary>
        public static int UsedInMonth(Store store, Guid userId, DateTime month)
        {
            return store.Table("RegularizationRequests").Count(r => r.Guid("UserId") == userId && r.Num("Status") <= 1
                && r.Date("Date") is DateTime d && d.Year == month.Year && d.Month == month.Month);
        }

        /// <summary>Copies of the rows with User and Manager as {Id, Name} and Cycle as {Id}.</summary>
        static JArray Out(Store store, IEnumerable<JObject> rows)
        {
            JObject Person(Guid id) => store.User(id) is JObject u ? new JObject { ["Id"] = u["Id"], ["Name"] = u["Name"] } : null;
            return new JArray(rows.Select(r =>
            {
                var copy = (JObject)r.DeepClone();
                copy["User"] = Person(r.Guid("UserId"));
                copy["Manager"] = Person(r.Guid("ManagerId"));
                copy["Cycle"] = new JObject { ["Id"] = r["CycleId"] };
                return copy;
            }));
        }

        /// <summary>
        /// For a day of the last 7 (UTC) not yet requested, within the monthly quota; it goes to the
        /// user's manager, with the times recorded that day.
        /// </summary>
        static JObject Create(Call c)
        {
            var user = c.Store.User(c.Body.Obj("User").Guid("Id"));
            var date = c.Body.Date("Date");
            var today = DateTime.UtcNow.Date;
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            if (date == null || date.Value.Date < today.AddDays(-7) || date.Value.Date > today)
            {
                return Reply.Fail("A regularization can be requested only for the last 7 days.");
            }
            if (c.Store.Table("RegularizationRequests").Any(r => r.Guid("UserId") == user.Guid("Id") && r.Num("Status") <= 1 && r.Date("Date")?.Date == date.Value.Date))
            {
                return Reply.Fail("A regularization of this day is already requested.");
            }
            if (UsedInMonth(c.Store, user.Guid("Id"), date.Value) >= MonthlyQuota)
            {
                return Reply.Fail($"You have used all {MonthlyQuota} regularization requests of this month.");
            }
            var day = AttendanceEndpoints.Day(c.Store, user.Guid("Id"), date.Value.Date);
            var row = c.Store.Insert("RegularizationRequests", new JObject
            {
                ["UserId"] = user["Id"], ["ManagerId"] = user.Guid("ManagerId"), ["CycleId"] = c.Body.Obj("Cycle").Guid("Id"),
                ["Date"] = c.Body["Date"], ["InTime"] = c.Body["InTime"], ["OutTime"] = c.Body["OutTime"], ["Reason"] = c.Body["Reason"],
                ["Status"] = 0, ["RecordedInTime"] = day["CheckInTime"], ["RecordedOutTime"] = day["CheckOutTime"]
            });
            if (user.Guid("ManagerId") != Guid.Empty)
            {
                c.Store.Notify(user.Guid("ManagerId"), 0, row.Guid("Id"), "Regularization request", user.Str("Name") + " asks to regularize " + date.Value.ToString("dd MMM yyyy") + ".");
            }
            return Reply.Ok(Out(c.Store, new[] { row })[0]);
        }

        /// <summary>A pending request is approved or rejected by its manager, or cancelled by its owner.</summary>
        static JObject Update(Call c)
        {
            var row = c.Store.Find("RegularizationRequests", c.Body.Guid("Id"));
            var actorId = c.Body.Obj("User").Guid("Id");
            var status = (int)c.Body.Num("Status");
            if (row == null || row.Num("Status") != 0)
            {
                return Reply.Fail("Only a pending request can be changed.");
            }
            if (status == 3 ? row.Guid("UserId") != actorId : status == 0 || row.Guid("ManagerId") != actorId)
            {
                return Reply.Fail("You cannot change this request.");
            }
            SetStatus(c.Store, row, status);
            return Reply.Ok();
        }

        static JObject ApproveAll(Call c)
        {
            c.Store.Table("RegularizationRequests").Where(r => r.Guid("ManagerId") == c.Body.Guid("UserId") && r.Num("Status") == 0).ToList()
                .ForEach(r => SetStatus(c.Store, r, 1));
            return Reply.Ok();
        }

        /// <summary>
        /// An approval puts the requested times in place of that day's entries. The owner hears of an
        /// approval or rejection, the manager of a cancellation.
        /// </summary>
        static void SetStatus(Store store, JObject row, int status)
        {
            row["Status"] = status;
            row["ActionDate"] = DateTime.UtcNow;
            var userId = row.Guid("UserId");
            var day = row.Date("Date").Value.Date;
            if (status == 1)
            {
                store.Table("Attendance").RemoveAll(e => e.Guid("UserId") == userId && e.Date("CheckInTime")?.Date == day);
                store.Insert("Attendance", new JObject
                {
                    ["UserId"] = userId, ["CycleId"] = row["CycleId"], ["CheckInTime"] = row["InTime"], ["CheckOutTime"] = row["OutTime"],
                    ["Duration"] = (int)(row.Date("OutTime") - row.Date("InTime")).Value.TotalSeconds, ["Status"] = 1
                });
            }
            var (to, type, title) = status == 1 ? (userId, 1, "Regularization approved") : status == 2 ? (userId, 2, "Regularization rejected") : (row.Guid("ManagerId"), 6, "Regularization cancelled");
            if (to != Guid.Empty)
            {
                store.Notify(to, type, row.Guid("Id"), title, title + " for " + day.ToString("dd MMM yyyy") + ".");
            }
        }

        /// <summary>The user's requests of the cycle, newest first, a page at a time before LastDate.</summary>
        static JObject GetUserRequests(Call c)
        {
            var userId = c.Body.Guid("UserId");
            var cycleId = AttendanceEndpoints.CycleOf(c);
            var rows = c.Store.Table("RegularizationRequests")
                .Where(r => r.Guid("UserId") == userId && r.Guid("CycleId") == cycleId).Page(c.Body.Date("LastDate"));
            return Reply.Ok(Out(c.Store, rows));
        }
    }
}
