namespace Calnetro.Core.Cache.Contract.Dto
{
	/// <summary>
	/// Synchronization status.
	/// </summary>
	public enum SynchronizationStatus : int
	{
		/// <summary>
		/// The synchronized.
		/// </summary>
		Synchronized,

		/// <summary>
		/// The not synchronized.
		/// </summary>
		NotSynchronized
	}
}
