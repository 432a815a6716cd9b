/*
 * Shift data holder whose display text joins the start and end times, e.g. "09:00 - 17:00", or
 * shows only the start time when no end time is set.
 */
using System;

namespace MelneTix.Core.Contractor.Contract.Dto
{
    public class ShiftDto
    {
        public Guid Id { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public ShiftStatus Status { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(EndTime) ? StartTime : $"{StartTime} - {EndTime}";
        }

        public string Name => string.IsNullOrEmpty(EndTime) ? StartTime : $"{StartTime} - {EndTime}";
    }
}
