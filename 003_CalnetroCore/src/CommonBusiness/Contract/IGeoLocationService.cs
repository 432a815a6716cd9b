/*
 * Contract for getting a location as an AuditInfoDto, starting and stopping a watcher, and setting
 * age, timeout and disabled values.
 */
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;

namespace Calnetro.Core.CommonBusiness.Contract
{
	public interface IGeoLocationService
	{
		System.Threading.Tasks.Task<AuditInfoDto> GetLocation();

		void StartWatcher();

		void StopWatcher();

		int MaximumAge { get; set; }

		int Timeout { get; set; }

		bool IsDisabled { get; set; }

		bool IsLocationServicesEnabled { get; }
		
	}
}
