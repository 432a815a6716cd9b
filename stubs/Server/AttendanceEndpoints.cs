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
            routes["Attendance.GetAttendanceLogs"] = GetAttendanceLogs;
            routes["Attendance.MarkAttendance"] = MarkAttendance;
            routes["Attendance.GetUserAttendanceSummary"] = GetUserAttendanceSummary;
            routes["Attendance.GetManagerAttendanceLogs"] = GetManagerAttendanceLogs;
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
    
        /// <summary>
        /// A check-in opens an entry; a check-out closes the one it names (or the open one) with its
        /// Duration in seconds. A face photo (Mode FR) is accepted when it is not empty.
        /// </summary>
        static JObject MarkAttendance(Call c)
        {
            var userId = c.Body.Obj("User").Guid("Id");
            var open = c.Store.Table("Attendance").LastOrDefault(e => e.Guid("UserId") == userId && e.Date("CheckOutTime") == null);
            if (c.Body.Num("AttendanceMode") == 1 && c.Body.Obj("VerifyRequest").Bytes("Bytes").Length == 0)
            {
                var refused = Reply.Fail("The face could not be verified.");
                refused["Data"] = new JObject { ["VerifyResult"] = new JObject { ["IsValid"] = false, ["Reason"] = "No face in the photo." } };
                return refused;
            }
            var now = DateTime.UtcNow;
            if (c.Body.Num("AttendanceType") == 0)
            {
                if (open != null)
                {
                    return Reply.Fail("You have already checked in.");
                }
                var entry = (JObject)c.Body.DeepClone();
                new[] { "Id", "User", "CreatedBy", "VerifyRequest", "CheckOutTime" }.ToList().ForEach(name => entry.Remove(name));
                entry["UserId"] = userId;
                entry["CheckInTime"] = entry["CreatedDate"] = now;
                c.Store.Insert("Attendance", entry);
            }
            else
            {
                var entry = c.Store.Find("Attendance", c.Body.Guid("Id")) ?? open;
                if (entry == null || entry.Guid("UserId") != userId || entry.Date("CheckOutTime") != null)
                {
                    return Reply.Fail("You have not checked in.");
                }
                entry["CheckOutTime"] = entry["ModifiedDate"] = now;
                entry["Duration"] = (int)(now - entry.Date("CheckInTime").Value).TotalSeconds;
                new[] { "CheckOutLatitude", "CheckOutLongitude", "CheckOutAddress" }.ToList().ForEach(name => entry[name] = c.Body[name]);
                entry["CheckOutDistanceFromOffice"] = c.Body["DistanceFromOffice"];
            }
            return Reply.Ok(Today(c.Store, userId));
        }

        /// <summary>
        /// A user's UTC day: first check-in, last check-out, summed Duration and Type (a pending or
        /// approved leave: LeaveRequested 2, or OptionalLeave 3 for an optional one; a holiday 1; else Normal 0).
        /// </summary>
        public static JObject Day(Store store, Guid userId, DateTime day)
        {
            var entries = store.Table("Attendance").Where(e => e.Guid("UserId") == userId && e.Date("CheckInTime")?.Date == day).OrderBy(e => e.Date("CheckInTime")).ToList();
            var leave = store.Table("LeaveRequests").FirstOrDefault(l => l.Guid("UserId") == userId && l.Num("Status") <= 1 && l.Date("StartDate")?.Date <= day && day <= l.Date("EndDate")?.Date);
            var holiday = store.Table("Holidays").Any(h => h.Date("Date")?.Date == day);
            return new JObject
            {
                ["Date"] = DateTime.SpecifyKind(day, DateTimeKind.Utc),
                ["CheckInTime"] = entries.FirstOrDefault()?["CheckInTime"],
                ["CheckOutTime"] = entries.LastOrDefault(e => e.Date("CheckOutTime") != null)?["CheckOutTime"],
                ["Duration"] = (int)entries.Sum(e => e.Num("Duration")),
                ["Type"] = leave != null ? (leave.Num("LeaveType") == 2 ? 3 : 2) : holiday ? 1 : 0
            };
        }

        /// <summary>
        /// One row a day, newest first, from the user's first entry in the cycle (or today) to today.
        /// Regularize button: Regularized 3 after an approved request, Waiting 1 while one is pending,
        /// Visible 0 within the last 7 days, else Hide 2.
        /// </summary>
        static JObject GetAttendanceLogs(Call c)
        {
            var userId = c.Body.Guid("UserId");
            var today = DateTime.UtcNow.Date;
            var cycleStart = c.Store.Find("Cycles", CycleOf(c))?.Date("StartDate")?.Date ?? DateTime.MinValue;
            var first = c.Store.Table("Attendance").Where(e => e.Guid("UserId") == userId).Select(e => e.Date("CheckInTime")?.Date ?? today).Where(d => d >= cycleStart).DefaultIfEmpty(today).Min();
            var requests = c.Store.Table("RegularizationRequests").Where(r => r.Guid("UserId") == userId && r.Num("Status") <= 1).ToList();
            var logs = new JArray();
            for (var day = today; day >= first; day = day.AddDays(-1))
            {
                var status = requests.Where(r => r.Date("Date")?.Date == day).Select(r => r.Num("Status")).DefaultIfEmpty(-1).Max();
                var button = status == 1 ? 3 : status == 0 ? 1 : day >= today.AddDays(-7) ? 0 : 2;
                var log = Day(c.Store, userId, day);
                log["RegularizationButtonStatus"] = button;
                log["CanRegularize"] = button == 0;
                log["IsRegularizationRequested"] = status >= 0;
                logs.Add(log);
            }
            return Reply.Ok(logs);
        }

        /// <summary>
        /// Last check-in and check-out; averages of the closed days (working time in seconds, first
        /// check-in and last check-out as times of today, UTC); the regularizations of this month.
        /// </summary>
        static JObject GetUserAttendanceSummary(Call c)
        {
            var userId = c.Body.Guid("UserId");
            var today = DateTime.UtcNow.Date;
            var entries = c.Store.Table("Attendance").Where(e => e.Guid("UserId") == userId && e.Date("CheckInTime") != null).OrderBy(e => e.Date("CheckInTime")).ToList();
            var days = entries.Where(e => e.Date("CheckOutTime") != null).GroupBy(e => e.Date("CheckInTime").Value.Date)
                .Select(g => (In: g.Min(e => e.Date("CheckInTime").Value), Out: g.Max(e => e.Date("CheckOutTime").Value), Duration: g.Sum(e => e.Num("Duration")))).ToList();
            var summary = new JObject
            {
                ["LastCheckIn"] = entries.LastOrDefault()?["CheckInTime"],
                ["LastCheckOut"] = entries.LastOrDefault(e => e.Date("CheckOutTime") != null)?["CheckOutTime"],
                ["TotalRegularizationRequests"] = RegularizationEndpoints.MonthlyQuota,
                ["RemainingRegularizationRequests"] = RegularizationEndpoints.MonthlyQuota - RegularizationEndpoints.UsedInMonth(c.Store, userId, today)
            };
            if (days.Count > 0)
            {
                summary["AverageWorkingTime"] = (int)days.Average(d => d.Duration);
                summary["InTime"] = today.AddSeconds(days.Average(d => d.In.TimeOfDay.TotalSeconds));
                summary["OutTime"] = today.AddSeconds(days.Average(d => d.Out.TimeOfDay.TotalSeconds));
            }
            return Reply.Ok(summary);
        }

        /// <summary>The manager's team (contract workers aside) on the day asked for, one row a member.</summary>
        static JObject GetManagerAttendanceLogs(Call c)
        {
            var managerId = c.Body.Guid("ManagerId");
            var day = (c.Body.Date("Date") ?? DateTime.UtcNow).Date;
            var members = c.Store.Table("Users").Where(u => u.Guid("ManagerId") == managerId && u.Guid("RoleId") != Store.ContractorRoleId && u.Num("Status") == 1);
            return Reply.Ok(new JArray(members.Select(u =>
            {
                var log = Day(c.Store, u.Guid("Id"), day);
                log["UserId"] = u["Id"];
                log["Username"] = u["Name"];
                return log;
            })));
        }
    }
}
