using System;

namespace Calnetro.Core.Cache.Contract.Dto
{
	/// <summary>
	/// Last sync dto.
	/// </summary>
	public class LastSyncDto
	{
		/// <summary>
		/// Gets or sets the date.
		/// </summary>
		/// <value>The date.</value>
		public DateTime Date { get; set; }
	}
}
