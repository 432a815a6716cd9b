namespace Calnetro.Core.CommonBusiness.Dto
{
	public enum Priority
	{
		LOW,
		MEDIUM,
		HIGH
	}

	/// <summary>
	/// OK is the only success value.
	/// </summary>
	public enum ResultStatus
	{
		/* Success result code. */
		OK,
		/* Failure result code. */
		ValidationError,
		/* Failure result code. */
		Error
	}

	public enum ResultType
	{
		NC,
		OBS,
		FINDINGS
	}

	/// <summary>
	/// Failure is 0, so a default Status reads as failure.
	/// </summary>
	public enum Status
	{
		/* Failure result code. */
		Failure,
		/* Success result code. */
		Success
	}

	public enum WorkingStatus
	{
		NO,
		YES,
		NA
	}
}
