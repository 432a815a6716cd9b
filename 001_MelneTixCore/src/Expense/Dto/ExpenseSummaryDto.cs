/*
 * Totals for an expense summary, split into requested, approved, rejected and pending amounts.
 */
namespace MelneTix.Core.Expense.Dto
{
    public class ExpenseSummaryDto
    {
        public double RequestedAmount { get; set; }
        public double ApprovedAmount { get; set; }
        public double RejectedAmount { get; set; }
        public double PendingAmount { get; set; }
    }
}
