/*
 * Holds one user's report for a single date together with its task list, and builds one text from
 * those tasks.
 */
using System;
using System.Collections.Generic;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.DailyTask.Dto
{
    public class DailyReportDto
    {
        public Guid UserId { get; set; }

        public UserDto User { get; set; }
        public DateTime Date { get; set; }

        public List<DailyTaskDto> Tasks { get; set; }

        /// <summary>
        /// Joins each task's ToString() in list order with no separator; an empty list gives "".
        /// Tasks must be set, because Count is read first.
        /// </summary>
        public string DailyTaskText
        {
            get {

                var strDescription = "";
                if (Tasks.Count > 0)
                {
                    foreach (var item in Tasks)
                    {
                        strDescription += item.ToString();
                    }
                    return strDescription;
                }
                else
                    return "";
            }
        }
    }
}
