/*
 * Contract for running a synchronization that returns a list of results, and for reading and
 * storing the last synchronization's info.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Cache.Contract.Dto;

namespace Calnetro.Core.Cache.Contract
{
	/// <summary>
	/// Synchronization delegate.
	/// </summary>
    public interface ISynchronizationDelegate
	{
		Task<IList<SynchronizationResultDto>> Synchronize();

		Task<SynchronizationInfoDto> GetLastSyncInfo(bool successful = false);

	    void SetLastSyncInfo(SynchronizationInfoDto info);
	}
}
