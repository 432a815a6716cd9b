using System.Threading.Tasks;

namespace Calnetro.Core.CommonBusiness
{
	/// <summary>
	/// Download task.
	/// </summary>
	public interface IDownloadTask
    {
		/// <summary>
		/// Start this instance.
		/// </summary>
		Task Start();
    }
}
