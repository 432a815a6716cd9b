/*
 * Wraps the remote attendance, leave and regularization operations as typed async calls. Every
 * method passes its DTO to the inherited JsonClient as a POST, with an operation name made of
 * "Attendance." and the method's own name. It then either returns the deserialized ActionResultDto
 * reply or throws. The class declares no fields of its own, so calls need no set order and share
 * only what the base delegate supplies. Success means exactly HTTP 200, and every other status
 * becomes a JsonClientException carrying the raw reply text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using Calnetro.Core.Network;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Home.Dto;

namespace MelneTix.Core.Attendance
{
    /// <summary>
    /// JsonClient is not declared here; it comes from BaseDelegate, so any change to how that
    /// client is set up reaches all 22 methods at once.
    /// </summary>
    public class AttendanceDelegate : Calnetro.Core.Core.BaseDelegate, IAttendanceDelegate
    {
        /// <summary>
        /// Sends the search object as the POST body and deserializes the reply as a list of
        /// AttendanceLogDto rows. The method does no checking or paging of its own.
        /// </summary>
        public async Task<ActionResultDto<List<AttendanceLogDto>>> GetAttendanceLogs(AttendanceLogSearchDto search)
        {
            // The string, not the C# method name, picks the remote operation. Renaming the method
            // changes nothing on the wire, while a typo in the string still compiles and only
            // shows up at run time.
            Result<ActionResultDto<List<AttendanceLogDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<AttendanceLogDto>>>(search, "Attendance.GetAttendanceLogs", Calnetro.Core.Network.Method.POST);

            // Only status 200 counts as success; other 2xx codes such as 201 or 204 fall into the
            // throw branch like any error status.
            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                // TextData keeps the undeserialized reply body, so the exception holds whatever
                // came back even when it is not the expected JSON shape. The status code travels
                // with it so callers can branch on values such as 401 or 404.
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Takes a HomeSearchDto from the Home namespace rather than an attendance DTO. It returns
        /// a single EmployeeHomeDto, not a list.
        /// </summary>
        public async Task<ActionResultDto<EmployeeHomeDto>> GetEmployeeHomeData(HomeSearchDto search)
        {
            Result<ActionResultDto<EmployeeHomeDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<EmployeeHomeDto>>(search, "Attendance.GetEmployeeHomeData", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Posts one AttendanceEntryDto and reads back an AttendanceResultDto. Nothing is cached or
        /// de-duplicated here, so calling it twice sends two separate requests.
        /// </summary>
        public async Task<ActionResultDto<AttendanceResultDto>> MarkAttendance(AttendanceEntryDto entry)
        {
            Result<ActionResultDto<AttendanceResultDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<AttendanceResultDto>>(entry, "Attendance.MarkAttendance", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// The result is read from the reply, not from the argument. This method does not write
        /// anything back into the object it was given, so callers should use the returned
        /// RegularizationRequestDto.
        /// </summary>
        public async Task<ActionResultDto<RegularizationRequestDto>> CreateRegularizationRequest(RegularizationRequestDto request)
        {
            Result<ActionResultDto<RegularizationRequestDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<RegularizationRequestDto>>(request, "Attendance.CreateRegularizationRequest", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Unlike CreateRegularizationRequest, the reply is read as the plain ActionResultDto with
        /// no payload type, so a successful update returns no updated request object.
        /// </summary>
        public async Task<ActionResultDto> UpdateRegularizationRequest(RegularizationRequestDto request)
        {
            Result<ActionResultDto> httpResponse = await JsonClient.RequestAsync<ActionResultDto>(request, "Attendance.UpdateRegularizationRequest", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Takes the UserSearchDto that most of the methods below also use. The reply is one
        /// TeamRequestCountDto, not a list.
        /// </summary>
        public async Task<ActionResultDto<TeamRequestCountDto>> GetTeamRequestsCount(UserSearchDto search)
        {
            Result<ActionResultDto<TeamRequestCountDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<TeamRequestCountDto>>(search, "Attendance.GetTeamRequestsCount", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Posts the same UserSearchDto and reads the same list type as
        /// GetManagerRegularizationRequests. Only the operation name differs, so which requests
        /// come back is decided remotely.
        /// </summary>
        public async Task<ActionResultDto<List<RegularizationRequestDto>>> GetUserRegularizationRequests(UserSearchDto search)
        {
            Result<ActionResultDto<List<RegularizationRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<RegularizationRequestDto>>>(search, "Attendance.GetUserRegularizationRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Has the same shape as GetUserRegularizationRequests. Swapping the two strings would
        /// still compile and deserialize, and the status check would not catch it either.
        /// </summary>
        public async Task<ActionResultDto<List<RegularizationRequestDto>>> GetManagerRegularizationRequests(UserSearchDto search)
        {
            Result<ActionResultDto<List<RegularizationRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<RegularizationRequestDto>>>(search, "Attendance.GetManagerRegularizationRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// The leave counterpart of GetManagerRegularizationRequests, reading LeaveRequestDto rows
        /// instead of regularization rows.
        /// </summary>
        public async Task<ActionResultDto<List<LeaveRequestDto>>> GetManagerLeaveRequests(UserSearchDto search)
        {
            Result<ActionResultDto<List<LeaveRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<LeaveRequestDto>>>(search, "Attendance.GetManagerLeaveRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Like UpdateRegularizationRequest, it yields only the plain ActionResultDto and no
        /// updated leave request.
        /// </summary>
        public async Task<ActionResultDto> UpdateLeaveRequest(LeaveRequestDto request)
        {
            Result<ActionResultDto> httpResponse = await JsonClient.RequestAsync<ActionResultDto>(request, "Attendance.UpdateLeaveRequest", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Returns one AttendanceSummaryDto for the search, not a list of days.
        /// </summary>
        public async Task<ActionResultDto<AttendanceSummaryDto>> GetUserAttendanceSummary(UserSearchDto search)
        {
            Result<ActionResultDto<AttendanceSummaryDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<AttendanceSummaryDto>>(search, "Attendance.GetUserAttendanceSummary", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Four methods read List&lt;LeaveRequestDto&gt; from a UserSearchDto: this one,
        /// GetManagerLeaveRequests, GetTeamLeavesByDate and GetUserLeavesHistory. Only the
        /// operation string tells them apart.
        /// </summary>
        public async Task<ActionResultDto<List<LeaveRequestDto>>> GetUserLeaveRequests(UserSearchDto search)
        {
            Result<ActionResultDto<List<LeaveRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<LeaveRequestDto>>>(search, "Attendance.GetUserLeaveRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Returns one LeavesSummaryDto object, in the same pattern as GetUserAttendanceSummary.
        /// </summary>
        public async Task<ActionResultDto<LeavesSummaryDto>> GetUserLeavesSummary(UserSearchDto search)
        {
            Result<ActionResultDto<LeavesSummaryDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<LeavesSummaryDto>>(search, "Attendance.GetUserLeavesSummary", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Mirrors CreateRegularizationRequest: the created LeaveRequestDto comes from the reply,
        /// and the argument is left as passed.
        /// </summary>
        public async Task<ActionResultDto<LeaveRequestDto>> CreateLeaveRequest(LeaveRequestDto request)
        {
            Result<ActionResultDto<LeaveRequestDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<LeaveRequestDto>>(request, "Attendance.CreateLeaveRequest", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Optional leaves are deserialized as HolidayDto items, not LeaveRequestDto, so they
        /// cannot be merged with the leave request lists without mapping.
        /// </summary>
        public async Task<ActionResultDto<List<HolidayDto>>> GetOptionalLeaves(UserSearchDto search)
        {
            Result<ActionResultDto<List<HolidayDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<HolidayDto>>>(search, "Attendance.GetOptionalLeaves", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Reads a list of CalendarItemDto.
        /// </summary>
        public async Task<ActionResultDto<List<CalendarItemDto>>> GetUpcomingEvents(UserSearchDto search)
        {
            Result<ActionResultDto<List<CalendarItemDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<CalendarItemDto>>>(search, "Attendance.GetUpcomingEvents", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Sends only the UserSearchDto, with no list of request ids. Which requests get approved
        /// is whatever the remote operation selects from that search.
        /// </summary>
        public async Task<ActionResultDto> ApproveAllRegularizationRequests(UserSearchDto search)
        {
            Result<ActionResultDto> httpResponse = await JsonClient.RequestAsync<ActionResultDto>(search, "Attendance.ApproveAllRegularizationRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }

        /// <summary>
        /// Works like ApproveAllRegularizationRequests, but under the leave operation name. The
        /// reply is the plain ActionResultDto.
        /// </summary>
        public async Task<ActionResultDto> ApproveAllLeaveRequests(UserSearchDto search)
        {
            Result<ActionResultDto> httpResponse = await JsonClient.RequestAsync<ActionResultDto>(search, "Attendance.ApproveAllLeaveRequests", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// The date this method filters on has to travel inside the UserSearchDto, because the
        /// method has no other parameter.
        /// </summary>
        public async Task<ActionResultDto<List<LeaveRequestDto>>> GetTeamLeavesByDate(UserSearchDto search)
        {
            Result<ActionResultDto<List<LeaveRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<LeaveRequestDto>>>(search, "Attendance.GetTeamLeavesByDate", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Takes the same AttendanceLogSearchDto as GetAttendanceLogs but reads
        /// ManagerAttendanceLogDto rows, so one search object can serve both calls.
        /// </summary>
        public async Task<ActionResultDto<List<ManagerAttendanceLogDto>>> GetManagerAttendanceLogs(AttendanceLogSearchDto search)
        {
            Result<ActionResultDto<List<ManagerAttendanceLogDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<ManagerAttendanceLogDto>>>(search, "Attendance.GetManagerAttendanceLogs", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Uses LeaveRequestDto for both input and output. An absence is sent in the same shape as
        /// a leave request, but under its own operation name.
        /// </summary>
        public async Task<ActionResultDto<LeaveRequestDto>> MarkAbsent(LeaveRequestDto request)
        {
            Result<ActionResultDto<LeaveRequestDto>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<LeaveRequestDto>>(request, "Attendance.MarkAbsent", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
        /// <summary>
        /// Completes the set of leave lists noted at GetUserLeaveRequests and follows the same
        /// 200-or-throw rule.
        /// </summary>
        public async Task<ActionResultDto<List<LeaveRequestDto>>> GetUserLeavesHistory(UserSearchDto search)
        {
            Result<ActionResultDto<List<LeaveRequestDto>>> httpResponse = await JsonClient.RequestAsync<ActionResultDto<List<LeaveRequestDto>>>(search, "Attendance.GetUserLeavesHistory", Calnetro.Core.Network.Method.POST);

            if (httpResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                return httpResponse.Data;
            }
            else
            {
                throw new JsonClientException(httpResponse.TextData, httpResponse.HttpStatusCode);
            }
        }
    }
}
