/*
 * Declares the asynchronous attendance, regularization and leave operations, each returning its
 * data wrapped in an ActionResultDto. Queries take a UserSearchDto or an AttendanceLogSearchDto,
 * while create and update calls take the request DTO itself. Create calls return the request type,
 * but updates and bulk approvals return an untyped ActionResultDto that carries no payload.
 */
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Home.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Attendance.Contract
{
    public interface IAttendanceDelegate
    {
        /// <summary>
        /// Takes one check-in or check-out entry and returns an AttendanceResultDto, which holds
        /// the total duration, the last entry and any verification result.
        /// </summary>
        Task<ActionResultDto<AttendanceResultDto>> MarkAttendance(AttendanceEntryDto entry);
        Task<ActionResultDto<List<AttendanceLogDto>>> GetAttendanceLogs(AttendanceLogSearchDto search);
        Task<ActionResultDto<EmployeeHomeDto>> GetEmployeeHomeData(HomeSearchDto search);
        Task<ActionResultDto<RegularizationRequestDto>> CreateRegularizationRequest(RegularizationRequestDto request);
        Task<ActionResultDto> UpdateRegularizationRequest(RegularizationRequestDto request);
        Task<ActionResultDto<TeamRequestCountDto>> GetTeamRequestsCount(UserSearchDto search);
        Task<ActionResultDto<List<RegularizationRequestDto>>> GetUserRegularizationRequests(UserSearchDto search);
        Task<ActionResultDto<List<RegularizationRequestDto>>> GetManagerRegularizationRequests(UserSearchDto search);
        Task<ActionResultDto<List<LeaveRequestDto>>> GetManagerLeaveRequests(UserSearchDto search);
        Task<ActionResultDto> UpdateLeaveRequest(LeaveRequestDto request);
        Task<ActionResultDto<AttendanceSummaryDto>> GetUserAttendanceSummary(UserSearchDto search);
        Task<ActionResultDto<List<LeaveRequestDto>>> GetUserLeaveRequests(UserSearchDto search);
        Task<ActionResultDto<LeaveRequestDto>> CreateLeaveRequest(LeaveRequestDto request);
        Task<ActionResultDto<LeavesSummaryDto>> GetUserLeavesSummary(UserSearchDto search);
        Task<ActionResultDto<List<HolidayDto>>> GetOptionalLeaves(UserSearchDto search);
        Task<ActionResultDto<List<CalendarItemDto>>> GetUpcomingEvents(UserSearchDto search);
        /// <summary>
        /// Bulk approval takes only a search DTO, so the fields of that search decide which
        /// requests it covers, not a list of ids.
        /// </summary>
        Task<ActionResultDto> ApproveAllRegularizationRequests(UserSearchDto search);
        Task<ActionResultDto> ApproveAllLeaveRequests(UserSearchDto search);
        Task<ActionResultDto<List<LeaveRequestDto>>> GetTeamLeavesByDate(UserSearchDto search);
        Task<ActionResultDto<List<ManagerAttendanceLogDto>>> GetManagerAttendanceLogs(AttendanceLogSearchDto search);
        /// <summary>
        /// MarkAbsent takes and returns a LeaveRequestDto, so an absence has the same shape as a
        /// leave request.
        /// </summary>
        Task<ActionResultDto<LeaveRequestDto>> MarkAbsent(LeaveRequestDto request);
        Task<ActionResultDto<List<LeaveRequestDto>>> GetUserLeavesHistory(UserSearchDto search);
    }
}
