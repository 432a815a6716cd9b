/*
 * Totals a user's leave within one user cycle. It holds days by request state, plus a total and a
 * remaining balance for each of PL, Optional and LoP. All counts are doubles, so half days fit.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public class LeavesSummaryDto
    {
        public Guid UserId { get; set; }
        public Guid UserCycleId { get; set; }
        public double RequestedDays { get; set; }
        public double PendingDays { get; set; }
        public double ApprovedDays { get; set; }
        public double RejectedDays { get; set; }
        public double TotalPL { get; set; }
        public double RemainingPL { get; set; }
        public double TotalOptional { get; set; }
        public double RemainingOptional { get; set; }
        public double TotalLoP { get; set; }
        public double RemainingLoP { get; set; }
    }
}
