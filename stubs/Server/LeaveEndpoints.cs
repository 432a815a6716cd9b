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
