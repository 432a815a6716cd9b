// Stand-in for the MelneTix backend: the Tasks.* endpoints (TasksDelegate).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    /// <summary>
    /// Task rows are DailyTaskDto JSON: UserId (whose task), CreatedBy (who added or assigned it), Date,
    /// Duration in minutes, Status Added 0 / Completed 1 / Deleted 2 (a delete only sets Deleted).
    /// </summary>
    public static class TaskEndpoints
    {
        /// <summary>The fields a create or an edit takes from the client.</summary>
        static readonly string[] Sent = { "UserId", "OrganizationId", "Title", "Description", "Duration", "Date", "Status", "UpdatedBy" };

        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["Tasks.GetTasks"] = c => Reply.Ok(Out(c.Store, Whose(c)
                .Where(t => t.Status() == 0 || t.Status() == 1 && t.Date("CompletedDate")?.Date == DateTime.UtcNow.Date).OrderBy(t => t.Date("CreatedDate"))));
            routes["Tasks.GetTasksHistory"] = c => Reply.Ok(Out(c.Store, Whose(c).Where(t => t.Status() == 1)
                .OrderByDescending(t => t.Date("CompletedDate"))));
            routes["Tasks.GetTeamMembers"] = c => Reply.Ok(new JArray(Team(c).Where(u => u.Guid("Id") != c.Body.Guid("ManagerId")
                && u.Guid("RoleId") != Store.ContractorRoleId && u.Num("Status") == 1).OrderBy(u => u.Str("Name")).Select(c.Store.UserOut)));
            routes["Tasks.GetTeamTasks"] = GetTeamTasks;
            routes["Tasks.UpdateTask"] = UpdateTask;
        }

        /// <summary>The ManagerId's direct reports; with AllEmployees everyone in orgId (when empty, the manager's organization).</summary>
        public static IEnumerable<JObject> Team(Call c, Guid orgId = default)
        {
            var managerId = c.Body.Guid("ManagerId");
            orgId = orgId != Guid.Empty ? orgId : c.Store.User(managerId).Guid("OrganizationId");
            return c.Store.Table("Users").Where(u => c.Body.Bool("AllEmployees") ? u.Guid("OrganizationId") == orgId : u.Guid("ManagerId") == managerId);
        }

        /// <summary>The UserId's tasks; with AllEmployees those of everyone in the OrganizationId.</summary>
        static IEnumerable<JObject> Whose(Call c)
        {
            var users = c.Body.Bool("AllEmployees") ? Team(c, c.Body.Guid("OrganizationId")).Select(u => u.Guid("Id")).ToList() : new List<Guid> { c.Body.Guid("UserId") };
            return c.Store.Table("Tasks").Where(t => users.Contains(t.Guid("UserId")));
        }

        /// <summary>Copies of tasks with User and CreatedByUser filled.</summary>
        static JArray Out(Store store, IEnumerable<JObject> tasks)
        {
            return new JArray(tasks.Select(t =>
            {
                var copy = (JObject)t.DeepClone();
                copy["User"] = store.UserOut(store.User(t.Guid("UserId")));
                copy["CreatedByUser"] = store.UserOut(store.User(t.Guid("CreatedBy")));
                return copy;
            }));
        }

        static JObject GetTeamTasks(Call c)
        {
            var team = Team(c).Select(u => u.Guid("Id")).ToList();
            var date = c.Body.Date("Date")?.Date;
            return Reply.Ok(Out(c.Store, c.Store.Table("Tasks").Where(t => team.Contains(t.Guid("UserId")) && t.Status() != 2 && t.Date("Date")?.Date == date)
                .OrderBy(t => t.Date("CreatedDate"))));
        }

        /// <summary>
        /// No Id creates the task, an Id edits it (CreatedBy stays who added it). Completing sets
        /// CompletedDate, and the one who assigned it hears of it; a task put on someone else is told
        /// to them.
        /// </summary>
        static JObject UpdateTask(Call c)
        {
            var store = c.Store;
            var task = c.Body.Guid("Id") == Guid.Empty
                ? store.Insert("Tasks", new JObject { ["CreatedBy"] = c.Body["CreatedBy"] })
                : store.Find("Tasks", c.Body.Guid("Id"));
            if (task == null)
            {
                return Reply.Fail("Task not found.");
            }
            var (wasUser, wasStatus) = (task.Guid("UserId"), task.Status());
            foreach (var name in Sent)
            {
                task[name] = c.Body[name]?.DeepClone();
            }
            task["UpdatedDate"] = DateTime.UtcNow;
            if (task.Status() != wasStatus)
            {
                task["CompletedDate"] = task.Status() == 1 ? DateTime.UtcNow : null;
            }
            var (userId, createdBy, title) = (task.Guid("UserId"), task.Guid("CreatedBy"), task.Str("Title"));
            if (userId != wasUser && userId != c.Body.Guid("CreatedBy"))
            {
                store.Notify(userId, 14, task.Guid("Id"), "Task assigned", store.User(c.Body.Guid("CreatedBy")).Str("Name") + " assigned you the task " + title + ".");
            }
            if (task.Status() == 1 && wasStatus != 1 && createdBy != userId)
            {
                store.Notify(createdBy, 15, task.Guid("Id"), "Task completed", store.User(userId).Str("Name") + " completed the task " + title + ".");
            }
            return Reply.Ok(Out(store, new[] { task })[0]);
        }
    }
}
