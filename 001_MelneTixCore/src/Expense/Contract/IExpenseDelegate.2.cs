using MelneTix.Core.Expense.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Expense.Contract
{
    /// <summary>
    /// Expense calls mirror the leave flow: create, update, bulk approve, then list.
    /// </summary>
    public interface IExpenseDelegate
    {
        Task<ActionResultDto<ExpenseRequestDto>> CreateExpenseRequest(ExpenseRequestDto request);
        Task<ActionResultDto> UpdateExpenseRequest(ExpenseRequestDto request);
        /// <summary>
        /// Approves every request the search matches.
        /// </summary>
        Task<ActionResultDto> ApproveAllExpenseRequests(ExpenseSearchDto search);
        Task<ActionResultDto<List<ExpenseRequestDto>>> GetManagerExpenseRequests(ExpenseSearchDto search);
        Task<ActionResultDto<ExpenseSummaryDto>> GetExpenseSummary(ExpenseSearchDto search);
        Task<ActionResultDto<List<ExpenseRequestDto>>> GetUserExpenseRequests(ExpenseSearchDto search);
    }
}
