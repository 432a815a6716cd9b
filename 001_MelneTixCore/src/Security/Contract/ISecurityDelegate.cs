/*
 * Declares the asynchronous login, worker, profile, notification and daily-report operations.
 * Every member except Login returns an ActionResultDto, generic where a payload is declared and
 * non-generic where none is; Login returns a LoginResultDto directly. Lookups mostly take a
 * UserSearchDto or DailyReportSearchDto, while creates, updates and deletes take the DTO they act
 * on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using MelneTix.Core.Contractor.Contract.Dto;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Core.Tenant.Contract.Dto;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.CommonBusiness.DataObject;

namespace MelneTix.Core.Security.Contract
{
    public interface ISecurityDelegate
    {
        /// <summary>
        /// fcmToken and user default to null, so a caller can log in with only a name and password.
        /// </summary>
        Task<LoginResultDto> Login(string userName, string password, string fcmToken = null, UserDto user = null);
        Task<ActionResultDto<List<ShiftDto>>> GetShifts();
        Task<ActionResultDto<UserDto>> CreateNewContractWorker(UserDto user);
        Task<ActionResultDto<List<UserDto>>> GetContractWorkers(UserSearchDto search);
        Task<ActionResultDto<UserDto>> GetContractWorkerDetails(UserSearchDto search);
        Task<ActionResultDto<VideoResultDto>> ValidateProfile(VideoRequestDto request);
        Task<ActionResultDto<UserDto>> UpdatePassword(UserDto user);
        Task<ActionResultDto<AddUserResultDto>> AddUserFace(AddUserRequestDto request);
        Task<ActionResultDto<List<NotificationDto>>> GetUserNotifications(UserSearchDto search);
        Task<ActionResultDto> CreateLoginHistory(LoginDto login);
        Task<ActionResultDto> DeleteFcmToken(FcmTokenDto tokenDto);
        /// <summary>
        /// The device type is fully qualified, so it binds to the
        /// Calnetro.Core.CommonBusiness.Contract.Dto type whatever else the other imported
        /// namespaces declare.
        /// </summary>
        Task<ActionResultDto<VersionDto>> CheckAppVersion(Calnetro.Core.CommonBusiness.Contract.Dto.AlneliaDeviceInfoDto device);
        Task<ActionResultDto<UserDto>> UpdateUserProfile(UserDto user);
        Task<ActionResultDto> GeneratePasswordCode(UserDto user);
        Task<ActionResultDto<DailyReportDto>> SendDailyReport(DailyReportDto dailyReport);
        Task<ActionResultDto<List<DailyReportDto>>> GetDailyReports(DailyReportSearchDto search);
        Task<ActionResultDto<List<DailyReportDto>>> GetTeamDailyReports(DailyReportSearchDto search);
        /// <summary>
        /// Takes a UserDto as the filter rather than a UserSearchDto.
        /// </summary>
        Task<ActionResultDto<List<UserDto>>> GetManagers(UserDto search);
        /// <summary>
        /// Returns no payload; it takes the UserEntryDto to create.
        /// </summary>
        Task<ActionResultDto>CreateUser(UserEntryDto userEntry);
        /// <summary>
        /// Pairs with CreateUser: the lookup takes a UserDto and returns the UserEntryDto form.
        /// </summary>
        Task<ActionResultDto<UserEntryDto>>GetUser(UserDto search);
        Task<ActionResultDto<UserDto>> DeleteUserEntry(UserDto user);
        Task<ActionResultDto<List<UserDto>>> GetAllEmployees(UserSearchDto search);
    }
}
