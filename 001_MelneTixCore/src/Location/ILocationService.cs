/*
 * Reads the device location and its address, and reports whether location services are enabled. It
 * holds an allowed location age in seconds and can turn on GPS or open the settings page.
 */
using System.Threading.Tasks;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Location
{
    public interface ILocationService
    {
        Task<AuditInfoDto> GetCurrentLocation();
        Task<string> GetAddress(AuditInfoDto location);
        bool IsLocationServicesEnabled { get; }
        int AllowedLocationAgeInSeconds { get; set; }
        Task TurnOnGps();
        void NavigateToSettingPage();
    }
}
