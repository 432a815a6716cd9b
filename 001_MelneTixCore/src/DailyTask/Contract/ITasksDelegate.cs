/*
 * Declares asynchronous daily-task operations. One call updates a single task. The others query a
 * user's own tasks, team tasks, task history or team members through a DailyReportSearchDto. Every
 * result comes wrapped in ActionResultDto.
 */
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Security.Contract.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.DailyTask.Contract
{
    public interface ITasksDelegate
    {
        Task<ActionResultDto<DailyTaskDto>> UpdateTask(DailyTaskDto task);
        Task<ActionResultDto<List<DailyTaskDto>>> GetTasks(DailyReportSearchDto search);
        Task<ActionResultDto<List<DailyTaskDto>>> GetTeamTasks(DailyReportSearchDto search);
        Task<ActionResultDto<List<UserDto>>> GetTeamMembers(DailyReportSearchDto search);
        Task<ActionResultDto<List<DailyTaskDto>>> GetTasksHistory(DailyReportSearchDto search);
    }
}
