/*
 * Client-side calls to the server's task actions, each posting a DTO as the JSON body through
 * JsonClient and returning the decoded ActionResultDto. Every method follows the same pattern: it
 * sends a POST to a named action such as "Tasks.GetTasks" and returns the response's Data when the
 * status is 200 OK. Any other status throws JsonClientException, carrying the raw response text
 * and the status code. So callers see HTTP failures as exceptions, not as a result value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.DailyTask.Dto;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;

namespace MelneTix.Core.DailyTask
{
    public class TasksDelegate : BaseDelegate, ITasksDelegate
    {
        public async Task<ActionResultDto<List<DailyTaskDto>>> GetTasks(DailyReportSearchDto search)
        {
            // The search object is serialized as the request body, and the action name string
            // selects the endpoint.
            var result = await JsonClient.RequestAsync<ActionResultDto<List<DailyTaskDto>>>(
                search,
                "Tasks.GetTasks",
                Method.POST);
            // Only exactly 200 counts as success; any other status, including other 2xx codes,
            // reaches the throw below.
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        /// <summary>
        /// Uses the same search body as GetTasks, but the response is decoded as a list of users.
        /// </summary>
        public async Task<ActionResultDto<List<Security.Contract.Dto.UserDto>>> GetTeamMembers(DailyReportSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<Security.Contract.Dto.UserDto>>>(
                search,
                "Tasks.GetTeamMembers",
                Method.POST);
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }        
        /// <summary>
        /// Posts the search to the team tasks action and decodes a task list; the verbatim @ prefix
        /// does not change this string.
        /// </summary>
        public async Task<ActionResultDto<List<DailyTaskDto>>> GetTeamTasks(DailyReportSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<DailyTaskDto>>>(
                search,
                @"Tasks.GetTeamTasks",
                Method.POST);
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }  

        /// <summary>
        /// Posts the whole task and returns the single task decoded from the 200 OK response.
        /// </summary>
        public async Task<ActionResultDto<DailyTaskDto>> UpdateTask(DailyTaskDto task)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<DailyTaskDto>>(
                task,
                @"Tasks.UpdateTask",
                Method.POST);
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Posts the search to the history action and returns the decoded task list on 200 OK.
        /// </summary>
        public async Task<ActionResultDto<List<DailyTaskDto>>> GetTasksHistory(DailyReportSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<DailyTaskDto>>>(
                search,
                @"Tasks.GetTasksHistory",
                Method.POST);
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
    }
}
