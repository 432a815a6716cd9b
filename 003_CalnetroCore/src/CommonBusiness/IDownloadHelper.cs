/*
 * Contract for starting a Guid-keyed download with success, error, progress and cancel callbacks,
 * and for cancelling it by that Guid.
 */
using System;
using System.Threading.Tasks;

namespace Calnetro.Core.CommonBusiness
{
    public interface IDownloadHelper
    {
        Task CreateDownloadTask(Guid id, string url, string downloadPath, Action success, Action<Exception> error, Action<int> progress, Action cancel);

		void CancelTask(Guid id);
    }
}
