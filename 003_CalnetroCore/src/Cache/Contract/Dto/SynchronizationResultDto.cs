using System.Collections.Generic;

namespace Calnetro.Core.Cache.Contract.Dto
{
	/// <summary>
	/// Synchronization result dto.
	/// </summary>
	public class SynchronizationResultDto
	{
		#region Getters
		/// <summary>
		/// Gets or sets the messages.
		/// </summary>
		/// <value>The messages.</value>
		public IList<SynchronizationMessageDto> Messages { get; set; }
		#endregion Getters

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Calnetro.Core.Cache.Contract.Dto.SynchronizationResultDto"/> class.
		/// </summary>
		public SynchronizationResultDto()
		{
			// Messages starts as an empty list, so callers can add to it without a null check
			// unless it is replaced.
			this.Messages = new List<SynchronizationMessageDto>();
		}
		#endregion Constructors
	}
	
	/// <summary>
	/// Synchronization message dto.
	/// </summary>
	public class SynchronizationMessageDto
	{
		#region Constants
		/// <summary>
		/// The error.
		/// </summary>
		public static readonly byte Error = 2;
		
		/// <summary>
		/// The warn.
		/// </summary>
		public static readonly byte Warn = 1;
		#endregion Constants

		#region Getters
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public byte Type { get; set; }
		
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text { get; set; }
		#endregion Getters
	}
}
