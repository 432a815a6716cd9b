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
