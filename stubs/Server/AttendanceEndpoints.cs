// Stand-in for the MelneTix backend: the Attendance.* endpoints (AttendanceDelegate).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>Attendance rows are AttendanceEntryDto JSON plus UserId, with Duration in seconds.</summary>
    public static class AttendanceEndpoints
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Attendance.GetEmployeeHomeData"] = GetEmployeeHomeData;
            routes["Attendance.GetTeamRequestsCount"] = GetTeamRequestsCount;
            routes["Attendance.GetUpcomingEvents"] = GetUpcomingEvents;
        }

        /// <summary>The cycle asked for, or the user's current one when none is sent.</summary>
        public static Guid CycleOf(Call c)
        {
            var cycleId = c.Body.Guid("CycleId");
            return cycleId != Guid.Empty ? cycleId : c.Store.User(c.Body.Guid("UserId")).Guid("CurrentCycleId");
        }

        /// <summary>Pending (Status 0) leave, regularization and expense requests that the user manages.</summary>
        static JObject GetTeamRequestsCount(Call c)
        {
            var managerId = c.Body.Guid("UserId");
            int Pending(string table) => c.Store.Table(table).Count(r => r.Guid("ManagerId") == managerId && r.Num("Status") == 0);
            return Reply.Ok(new JObject
            {
                ["LeavesCount"] = Pending("LeaveRequests"),
                ["RegularizationCount"] = Pending("RegularizationRequests"),
                ["ExpensesCount"] = Pending("ExpenseRequests")
            });
        }

        /// <summary>The cycle's holidays (Regular as Holiday 0, Optional as OptionalLeave 1) and events (2), by date.</summary>
        static JObject GetUpcomingEvents(Call c)
        {
            var cycleId = CycleOf(c);
            var holidays = c.Store.Table("Holidays").Where(h => h.Guid("CycleId") == cycleId)
                .Select(h => new JObject { ["Id"] = h["Id"], ["Date"] = h["Date"], ["Name"] = h["Name"], ["Type"] = h.Num("Type") == 1 ? 1 : 0 });
            var events = c.Store.Table("Events").Where(e => e.Guid("CycleId") == cycleId)
                .Select(e => new JObject { ["Id"] = e["Id"], ["Date"] = e["Date"], ["Name"] = e["Name"], ["Type"] = 2 });
            return Reply.Ok(new JArray(holidays.Concat(events).OrderBy(e => e.Date("Date"))));
        }

        /// <summary>HasPunchedInToday, LastEntry and TotalDuration (seconds of today's closed entries, UTC day) of a user.</summary>
        public static JObject Today(Store store, Guid userId)
        {
            var entries = store.Table("Attendance").Where(e => e.Guid("UserId") == userId).OrderBy(e => e.Date("CheckInTime")).ToList();
            var todays = entries.Where(e => e.Date("CheckInTime")?.Date == DateTime.UtcNow.Date).ToList();
            return new JObject
            {
                ["HasPunchedInToday"] = todays.Count > 0,
                ["LastEntry"] = entries.LastOrDefault()?.DeepClone(),
                ["TotalDuration"] = (int)todays.Where(e => e.Date("CheckOutTime") != null).Sum(e => e.Num("Duration"))
            };
        }

        /// <summary>The home modules are the seed's Modules listed for the user's role; the FcmToken is saved.</summary>
        static JObject GetEmployeeHomeData(Call c)
        {
            var store = c.Store;
            var user = store.User(c.Body.Guid("UserId"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            UserEndpoints.SetFcmToken(store, user, c.Body.Str("FcmToken"));
            var roleId = user.Guid("RoleId").ToString();
            var modules = store.Table("Modules")
                .Where(m => !(m["Roles"] is JArray roles) || roles.Any(r => string.Equals((string)r, roleId, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(m => m.Num("Sorder"))
                .Select(m => new JObject { ["Id"] = m["Id"], ["IsHome"] = m.Bool("IsHome"), ["Sorder"] = (int)m.Num("Sorder") });
            var data = Today(store, user.Guid("Id"));
            data["User"] = store.UserOut(user);
            data["Organization"] = store.Organization(user.Guid("OrganizationId"))?.DeepClone();
            data["Permissions"] = new JArray(modules);
            return Reply.Ok(data);
        }
    }
}
