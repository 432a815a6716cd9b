/*
 * Task record exchanged with the server as JSON, plus computed members that JsonIgnore keeps out
 * of serialization.
 */
using System;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.DailyTask.Dto
{
    public class DailyTaskDto
    {
        public Guid Id { get; set; }
        
        public Guid UserId { get; set; }

        public Guid CreatedBy { get; set; }

        public Guid OrganizationId { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }

        public int? Duration { get; set; }

        public DateTime Date { get; set; }
        public DateTime CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? CompletedDate { get; set; }

        public DailyTaskStatus Status { get; set; }

        public UserDto User { get; set; }

        public UserDto CreatedByUser { get; set; }

        /// <summary>
        /// Guid.Empty marks a task that has no id yet; once an Id is assigned, the task no longer
        /// counts as new.
        /// </summary>
        [JsonIgnore]
        public bool IsNew => this.Id == Guid.Empty;

        /// <summary>
        /// The caller supplies the user id to compare with CreatedBy, because the DTO itself has no
        /// notion of a current user.
        /// </summary>
        public bool IsCreatedByCurrentUser(Guid userId) => this.CreatedBy == userId;


        public Guid UpdatedBy { get; set; }

        [JsonIgnore]
        public string DurationText
        {
            get
            {
                // Duration is in minutes, and null counts as 0. For example, 90 gives "01:30
                // Hours", 60 gives "01:00 Hour" and 0 gives "00:00 Hours". Because hh holds only
                // the hours within a day, 1500 minutes prints "01:00".
                var timeSpan = TimeSpan.FromMinutes(Duration ?? 0);
                return timeSpan.ToString(@"hh\:mm") + (timeSpan.TotalMinutes == 60 ? " Hour" : " Hours");
            }
        }
        
    }
}
