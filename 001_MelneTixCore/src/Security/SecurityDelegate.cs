/*
 * A client for the server's user operations, covering login, contract workers, profiles,
 * passwords, notifications, daily reports and user entries. Every method sends its argument as the
 * body of a JsonClient request named after a "User." operation, with the expected result type as
 * the type argument. A 200 OK response hands back the deserialized Data. Any other status throws a
 * JsonClientException carrying the raw response text and the status code, so callers get either a
 * result or an exception and never a failed status. The class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MelneTix.Core.CommonBusiness.DataObject;
using MelneTix.Core.Contractor.Contract.Dto;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;
using Calnetro.Core.Security;

namespace MelneTix.Core.Security
{
    public class SecurityDelegate : BaseDelegate, ISecurityDelegate
    {
        /// <summary>
        /// The password is hashed on the client before it is sent, so only the hash leaves the
        /// device. Empty strings for the token or password are sent as null rather than "". For
        /// example, Login("a", "", "") sends Username "a" with FcmToken and PasswordHash both null.
        /// </summary>
        public async Task<LoginResultDto> Login(string userName, string password, string fcmToken = null, UserDto user = null)
        {
            // The hash algorithm depends on whichever ICryptoProvider is registered with the
            // current resolver, and the server must expect the same one.
            var cryptoProvider = Resolver.CurrentResolver.Resolve<ICryptoProvider>();

            var loginDto = new LoginDto
            {
                Username = userName,
                FcmToken = !string.IsNullOrEmpty(fcmToken) ? fcmToken : null,
                PasswordHash = !string.IsNullOrEmpty(password) ? cryptoProvider.ComputeHash(password) : null,
            };

            var result = await JsonClient.RequestAsync<LoginResultDto>(loginDto, "User.Login");
            // Only exactly 200 counts as success; other 2xx codes, such as 201 or 204, still
            // throw.
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            // The exception carries the raw response body, not a parsed error, so callers must
            // read TextData to see the server's message.
            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto> DeleteFcmToken(FcmTokenDto tokenDto)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto>(tokenDto, "User.DeleteFcmToken");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<ShiftDto>>> GetShifts()
        {
            // This operation sends no body, so the server has to identify the user from the
            // session that JsonClient carries.
            var result = await JsonClient.RequestAsync<ActionResultDto<List<ShiftDto>>>(null, "User.GetShifts");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserDto>> CreateNewContractWorker(UserDto user)
        {
            // A 200 response can still contain a failed ActionResultDto, so callers must check the
            // result as well as catching the exception.
            var result = await JsonClient.RequestAsync<ActionResultDto<UserDto>>(user, "User.CreateNewContractWorker");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserDto>> UpdateUserProfile(UserDto user)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<UserDto>>(user, "User.UpdateUserProfile");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto> GeneratePasswordCode(UserDto user)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto>(user, "User.GeneratePasswordCode");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// The search criteria travel as the request body, and the server decides how they filter
        /// the list.
        /// </summary>
        public async Task<ActionResultDto<List<UserDto>>> GetContractWorkers(UserSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<UserDto>>>(search, "User.GetContractWorkers");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserDto>> GetContractWorkerDetails(UserSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<UserDto>>(search, "User.GetContractWorkerDetails");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<VideoResultDto>> ValidateProfile(VideoRequestDto request)
        {
            // Profile validation sends video data, so it uses a longer explicit timeout of 300 in
            // JsonClient's timeout units instead of the default.
            var result = await JsonClient.RequestAsync<ActionResultDto<VideoResultDto>>(request, "User.ValidateProfile", timeout: 300);
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserDto>> UpdatePassword(UserDto user)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<UserDto>>(user, "User.UpdatePassword");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<AddUserResultDto>> AddUserFace(AddUserRequestDto request)
        {
            // Adding a face takes the longest explicit timeout in this class, 600, which is twice
            // that of ValidateProfile.
            var result = await JsonClient.RequestAsync<ActionResultDto<AddUserResultDto>>(request, "User.AddUserFace", timeout: 600);
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<NotificationDto>>> GetUserNotifications(UserSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<NotificationDto>>>(search, "User.GetUserNotifications");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto> CreateLoginHistory(LoginDto login)
        {
            // The request expects ActionResultDto<LoginDto>, but the method returns it as the
            // non-generic ActionResultDto. Callers therefore see no LoginDto payload unless they
            // cast the result back.
            var result = await JsonClient.RequestAsync<ActionResultDto<LoginDto>>(login, "User.CreateLoginHistory");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<VersionDto>> CheckAppVersion(AlneliaDeviceInfoDto device)
        {
            // The device info is sent so the server can compare the installed version with the one
            // it expects. The VersionDto it returns describes that outcome.
            var result = await JsonClient.RequestAsync<ActionResultDto<VersionDto>>(device, "User.CheckAppVersion");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<DailyReportDto>> SendDailyReport(DailyReportDto dailyReport)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<DailyReportDto>>(dailyReport, "User.SendDailyReport");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<DailyReportDto>>> GetDailyReports(DailyReportSearchDto search)
        {
            // This call and GetTeamDailyReports take the same search type and differ only in the
            // operation name, which selects the user's own reports or the team's.
            var result = await JsonClient.RequestAsync<ActionResultDto<List<DailyReportDto>>>(search, "User.GetDailyReports");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<DailyReportDto>>> GetTeamDailyReports(DailyReportSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<DailyReportDto>>>(search, "User.GetTeamDailyReports");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<UserDto>>> GetManagers(UserDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<UserDto>>>(search, "User.GetManagers");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// The user entry to create is sent as the request body.
        /// </summary>
        public async Task<ActionResultDto> CreateUser(UserEntryDto userEntry)
        {
            // Success means a 200 response, and the ActionResultDto returned has no payload.
            var result = await JsonClient.RequestAsync<ActionResultDto>(userEntry, "User.CreateUser");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserEntryDto>> GetUser(UserDto search)
        {
            // The lookup takes a UserDto but returns a UserEntryDto, the same shape that
            // CreateUser sends.
            var result = await JsonClient.RequestAsync<ActionResultDto<UserEntryDto>>(search, "User.GetUser");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<UserDto>> DeleteUserEntry(UserDto user)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<UserDto>>(user, "User.DeleteUserEntry");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<UserDto>>> GetAllEmployees(UserSearchDto search)
        {
            // Like GetContractWorkers, this returns a list of UserDto; only the server-side
            // operation decides which users are included.
            var result = await JsonClient.RequestAsync<ActionResultDto<List<UserDto>>>(search, "User.GetAllEmployees");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;

            throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
    }
}
