/*
 * Search criteria sent as the request body of the task and team-member queries: user, manager,
 * organization, date and an all-employees flag.
 */
using System;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.DailyTask.Dto
{
    public class DailyReportSearchDto
    {
        public Guid UserId { get; set; }
        public Guid ManagerId { get; set; }
        public Guid OrganizationId { get; set; }

        public DateTime Date { get; set; }

        public bool AllEmployees { get; set; }
    }
}
