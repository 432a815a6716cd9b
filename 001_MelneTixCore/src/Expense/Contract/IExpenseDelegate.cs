using MelneTix.Core.Expense.Dto;
using System.Collections.Generic;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Expense.Contract
{
    /// <summary>
    /// Calls to the backend expense service; each call gets back the service's result wrapper.
    /// Expense calls mirror the leave flow: create, update, bulk approve, then list.
    /// </summary>
    public interface IExpenseDelegate
    {     
        System.Threading.Tasks.Task<ActionResultDto<ExpenseRequestDto>> CreateExpenseRequest(ExpenseRequestDto request);

        System.Threading.Tasks.Task<ActionResultDto<List<ExpenseRequestDto>>> GetUserExpenseRequests(ExpenseSearchDto search);

        System.Threading.Tasks.Task<ActionResultDto<List<ExpenseRequestDto>>> GetManagerExpenseRequests(ExpenseSearchDto search);
 
        System.Threading.Tasks.Task<ActionResultDto> UpdateExpenseRequest(ExpenseRequestDto request);

        /// <summary>
        /// Approves the requests that match the search filter in one call rather than one at a
        /// time.
        /// </summary>
        System.Threading.Tasks.Task<ActionResultDto> ApproveAllExpenseRequests(ExpenseSearchDto search);

        System.Threading.Tasks.Task<ActionResultDto<ExpenseSummaryDto>> GetExpenseSummary(ExpenseSearchDto search);
    }
}
