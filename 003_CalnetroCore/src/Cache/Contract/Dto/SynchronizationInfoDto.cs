/*
 * Holds a synchronization date and whether that synchronization completed.
 */
using System;

namespace Calnetro.Core.Cache.Contract.Dto
{
    public class SynchronizationInfoDto
	{
		public DateTime Date { get; set; }

	    public bool IsCompleted { get; set; }
    }
}
