using Calnetro.Core.Core;

namespace Calnetro.Core.CommonBusiness
{
	/// <summary>
	/// Download bytes progress.
	/// </summary>
	public class DownloadBytesProgress
	{
		#region Getters
		
		/// <summary>
		/// Gets the total bytes.
		/// </summary>
		/// <value>The total bytes.</value>
		public int TotalBytes { get; private set; }
		
		/// <summary>
		/// Gets the bytes received.
		/// </summary>
		/// <value>The bytes received.</value>
		public int BytesReceived { get; private set; }
		
		/// <summary>
		/// Gets the percent complete.
		/// </summary>
		/// <value>The percent complete.</value>
		public float PercentComplete { get { return (float) BytesReceived / TotalBytes; } }
		
		/// <summary>
		/// Gets the filename.
		/// </summary>
		/// <value>The filename.</value>
		public string Filename { get; private set; }

		/// <summary>
		/// This is true only when the two counts are exactly equal. A progress value that
		/// overshoots TotalBytes never counts as finished.
		/// </summary>
		public bool IsFinished { get { return BytesReceived == TotalBytes; } }

	    #endregion Getters
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Calnetro.Core.CommonBusiness.DownloadBytesProgress"/> class.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="bytesReceived">Bytes received.</param>
		/// <param name="totalBytes">Total bytes.</param>
		public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
		{
			Filename = fileName;
			// No range checks are made here. With TotalBytes 0, PercentComplete is float division
			// by zero, giving NaN for 0/0. The value is a fraction, for example 512/2048 gives
			// 0.25, not 25.
			BytesReceived = bytesReceived;
			TotalBytes = totalBytes;
		}
		#endregion
	}
}
