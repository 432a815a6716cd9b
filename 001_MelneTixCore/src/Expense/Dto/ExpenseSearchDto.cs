/*
 * Filter sent with the expense list, approve-all and summary calls. Status defaults to Pending
 * when unset, while the three date fields may stay null.
 */
using System;

namespace MelneTix.Core.Expense.Dto
{
    public class ExpenseSearchDto
    {
        public Guid UserId { get; set; }
        public Guid CycleId { get; set; }
        public DateTime Date { get; set; }

        public Guid ManagerId { get; set; }

        public DateTime? LastDate { get; set; }

        public DateTime? FromDate { get; set; }

        public  DateTime? ToDate { get; set; }

        public ExpenseRequestStatus Status { get; set; }
    }
}
