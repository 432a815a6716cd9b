// Stand-in for the MelneTix backend: the leave endpoints of the Attendance area (AttendanceDelegate).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>
    /// Leave rows are LeaveRequestDto JSON with UserId, ManagerId and CycleId: LeaveType LoP 0 / PL 1 /
    /// Optional 2, Status Pending 0 / Approved 1 / Rejected 2 / Cancelled 3, NoOfDays in days.
    /// </summary>
    public static class LeaveEndpoints
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Attendance.GetUserLeavesSummary"] = c => Reply.Ok(Summary(c.Store, c.Body.Guid("UserId"), AttendanceEndpoints.CycleOf(c)));
            routes["Attendance.MarkAbsent"] = MarkAbsent;
            routes["Attendance.GetManagerLeaveRequests"] = GetManagerLeaveRequests;
            routes["Attendance.UpdateLeaveRequest"] = UpdateLeaveRequest;
            routes["Attendance.GetUserLeaveRequests"] = GetUserLeaveRequests;
            routes["Attendance.CreateLeaveRequest"] = CreateLeaveRequest;
            routes["Attendance.GetOptionalLeaves"] = c => Reply.Ok(UserEndpoints.Rows(c.Store.Table("Holidays")
                .Where(h => h.Guid("CycleId") == c.Body.Guid("CycleId") && h.Num("Type") == 1).OrderBy(h => h.Date("Date"))));
            routes["Attendance.ApproveAllLeaveRequests"] = ApproveAllLeaveRequests;
            routes["Attendance.GetTeamLeavesByDate"] = GetTeamLeavesByDate;
            routes["Attendance.GetUserLeavesHistory"] = c => Reply.Ok(Out(c.Store, c.Store.Table("LeaveRequests").Where(l => l.Guid("UserId") == c.Body.Guid("UserId"))));
        }

        /// <summary>
        /// A manager's record of a member's absence on a day: an approved full-day leave of that day,
        /// when the member has a whole day of its type (PL or LoP) left.
        /// </summary>
        static JObject MarkAbsent(Call c)
        {
            var userId = c.Body.Guid("UserId");
            var isPL = c.Body.Num("LeaveType") == 1;
            if (Summary(c.Store, userId, AttendanceEndpoints.CycleOf(c)).Num(isPL ? "RemainingPL" : "RemainingLoP") < 1)
            {
                return Reply.Fail(isPL ? "No remaining PL's" : "No remaining LoP's");
            }
            var row = (JObject)c.Body.DeepClone();
            row["EndDate"] = row["StartDate"];
            row["NoOfDays"] = 1;
            row["DurationType"] = 0;
            row["Status"] = 1;
            row["ActionBy"] = row["ManagerId"];
            row["ActionDate"] = row["CreatedDate"] = DateTime.UtcNow;
            c.Store.Insert("LeaveRequests", row);
            c.Store.Notify(userId, 4, row.Guid("Id"), "Marked absent", "You were marked absent on " + row.Date("StartDate")?.ToString("dd MMM yyyy") + ".");
            return Reply.Ok(row);
        }

        /// <summary>Copies of leave rows, newest first, each with its User {Id, Name}.</summary>
        static JArray Out(Store store, IEnumerable<JObject> rows)
        {
            return new JArray(rows.OrderByDescending(l => l.Date("CreatedDate")).Select(l =>
            {
                var copy = (JObject)l.DeepClone();
                copy["User"] = new JObject { ["Id"] = l["UserId"], ["Name"] = store.User(l.Guid("UserId")).Str("Name") };
                return copy;
            }));
        }

        /// <summary>Every request in the cycle that the sender manages, whatever its status.</summary>
        static JObject GetManagerLeaveRequests(Call c)
        {
            var (managerId, cycleId) = (c.Body.Guid("UserId"), AttendanceEndpoints.CycleOf(c));
            return Reply.Ok(Out(c.Store, c.Store.Table("LeaveRequests").Where(l => l.Guid("ManagerId") == managerId && l.Guid("CycleId") == cycleId)));
        }

        /// <summary>A page of the user's requests in the cycle created before LastDate (all when it is null).</summary>
        static JObject GetUserLeaveRequests(Call c)
        {
            var cycleId = AttendanceEndpoints.CycleOf(c);
            return Reply.Ok(Out(c.Store, c.Store.Table("LeaveRequests")
                .Where(l => l.Guid("UserId") == c.Body.Guid("UserId") && l.Guid("CycleId") == cycleId).Page(c.Body.Date("LastDate"))));
        }

        /// <summary>
        /// A pending request of the sender for their manager. An optional leave takes the cycle's optional
        /// holiday within a day of its date; the days must be left in the summary and no pending or approved
        /// request of the user may share a day with it.
        /// </summary>
        static JObject CreateLeaveRequest(Call c)
        {
            var store = c.Store;
            var user = store.User(c.Body.Obj("User").Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            var row = (JObject)c.Body.DeepClone();
            var (userId, type, start, end) = (user.Guid("Id"), (int)row.Num("LeaveType"), row.Date("StartDate"), row.Date("EndDate"));
            var cycleId = c.Body.Obj("Cycle").Guid("Id");
            cycleId = cycleId != Guid.Empty ? cycleId : user.Guid("CurrentCycleId");
            foreach (var name in new[] { "Id", "User", "Cycle", "CreatedDate" })
            {
                row.Remove(name);
            }
            (row["UserId"], row["ManagerId"], row["CycleId"], row["CreatedBy"], row["Status"]) = (userId, user.Guid("ManagerId"), cycleId, userId, 0);
            if (type == 2)
            {
                var holiday = store.Table("Holidays").FirstOrDefault(h => h.Guid("CycleId") == cycleId && h.Num("Type") == 1 && Math.Abs((h.Date("Date") - start)?.TotalDays ?? 1) < 1);
                if (holiday == null)
                {
                    return Reply.Fail("There is no optional holiday on that date.");
                }
                (row["HolidayId"], row["HolidayName"]) = (holiday["Id"], holiday["Name"]);
            }
            if (Summary(store, userId, cycleId).Num(new[] { "RemainingLoP", "RemainingPL", "RemainingOptional" }[type]) < row.Num("NoOfDays"))
            {
                return Reply.Fail("You don't have enough leaves of this type left.");
            }
            if (store.Table("LeaveRequests").Any(l => l.Guid("UserId") == userId && l.Num("Status") <= 1 && l.Date("StartDate")?.Date <= end?.Date && start?.Date <= l.Date("EndDate")?.Date))
            {
                return Reply.Fail("You already have a leave request for these dates.");
            }
            store.Insert("LeaveRequests", row);
            store.Notify(user.Guid("ManagerId"), 3, row.Guid("Id"), "Leave request", user.Str("Name") + " has requested a leave.");
            return Reply.Ok(row);
        }

        /// <summary>A pending request is approved or rejected by its manager, or cancelled by its owner.</summary>
        static JObject UpdateLeaveRequest(Call c)
        {
            var row = c.Store.Find("LeaveRequests", c.Body.Guid("Id"));
            if (row == null)
            {
                return Reply.Fail("Leave request not found.");
            }
            if (row.Num("Status") != 0)
            {
                return Reply.Fail("Only a pending leave request can be changed.");
            }
            var status = (int)c.Body.Num("Status");
            var actor = c.Body.Obj(status == 3 ? "User" : "Manager").Guid("Id");
            if (status < 1 || status > 3 || actor != row.Guid(status == 3 ? "UserId" : "ManagerId"))
            {
                return Reply.Fail("You cannot change this leave request.");
            }
            SetStatus(c.Store, row, status, actor);
            return Reply.Ok();
        }

        /// <summary>Every pending request the sender manages is approved.</summary>
        static JObject ApproveAllLeaveRequests(Call c)
        {
            var managerId = c.Body.Guid("UserId");
            foreach (var row in c.Store.Table("LeaveRequests").Where(l => l.Guid("ManagerId") == managerId && l.Num("Status") == 0).ToList())
            {
                SetStatus(c.Store, row, 1, managerId);
            }
            return Reply.Ok();
        }

        /// <summary>Sets the status with its action date and actor, and tells the other side: the owner of an approval or rejection, the manager of a cancellation.</summary>
        static void SetStatus(Store store, JObject row, int status, Guid actor)
        {
            (row["Status"], row["ActionBy"], row["ActionDate"], row["UpdatedDate"]) = (status, actor, DateTime.UtcNow, DateTime.UtcNow);
            var name = store.User(actor)?.Str("Name");
            var (to, type, title, message) = status == 1 ? (row.Guid("UserId"), 4, "Leave approved", "Your leave request was approved by " + name + ".")
                : status == 2 ? (row.Guid("UserId"), 5, "Leave rejected", "Your leave request was rejected by " + name + ".")
                : (row.Guid("ManagerId"), 7, "Leave cancelled", name + " cancelled a leave request.");
            store.Notify(to, type, row.Guid("Id"), title, message);
        }

        /// <summary>The pending or approved requests of the sender's team that cover the day.</summary>
        static JObject GetTeamLeavesByDate(Call c)
        {
            var day = c.Body.Date("DateTime")?.Date;
            return Reply.Ok(Out(c.Store, c.Store.Table("LeaveRequests").Where(l => l.Guid("ManagerId") == c.Body.Guid("UserId") && l.Num("Status") <= 1
                && l.Date("StartDate")?.Date <= day && day <= l.Date("EndDate")?.Date)));
        }

        /// <summary>
        /// Day sums of the user's requests in the cycle by status; what remains of a type is its total
        /// less what is pending or approved.
        /// </summary>
        public static JObject Summary(Store store, Guid userId, Guid cycleId)
        {
            var user = store.User(userId);
            var leaves = store.Table("LeaveRequests").Where(l => l.Guid("UserId") == userId && l.Guid("CycleId") == cycleId).ToList();
            double Days(Func<JObject, bool> which) => leaves.Where(which).Sum(l => l.Num("NoOfDays"));
            double Held(int type) => Days(l => l.Num("LeaveType") == type && l.Num("Status") <= 1);
            var (pending, approved, rejected) = (Days(l => l.Num("Status") == 0), Days(l => l.Num("Status") == 1), Days(l => l.Num("Status") == 2));
            return new JObject
            {
                ["UserId"] = userId,
                ["UserCycleId"] = cycleId,
                ["RequestedDays"] = pending + approved + rejected,
                ["PendingDays"] = pending,
                ["ApprovedDays"] = approved,
                ["RejectedDays"] = rejected,
                ["TotalPL"] = user.Num("TotalPaidLeaves"),
                ["RemainingPL"] = user.Num("TotalPaidLeaves") - Held(1),
                ["TotalOptional"] = user.Num("TotalOptionalLeaves"),
                ["RemainingOptional"] = user.Num("TotalOptionalLeaves") - Held(2),
                ["TotalLoP"] = user.Num("TotalLOP"),
                ["RemainingLoP"] = user.Num("TotalLOP") - Held(0)
            };
        }
    }
}
