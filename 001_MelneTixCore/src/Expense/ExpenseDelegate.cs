/*
 * Implements the expense service calls by sending the given DTO through the inherited JsonClient
 * under a named operation, such as Expense.CreateExpenseRequest, and returning the deserialized
 * result wrapper. Every method has the same shape: await the request, return Data on HTTP 200, and
 * on any other status throw a JsonClientException built from the raw response text and the status
 * code. Callers therefore get either the service's ActionResultDto or an exception; a non-OK
 * status never comes back as a value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;
using MelneTix.Core.Expense.Contract;
using System.Threading.Tasks;
using MelneTix.Core.Expense.Dto;

namespace MelneTix.Core.Expense
{
    public class ExpenseDelegate : BaseDelegate, IExpenseDelegate
    {
       
        public async Task<ActionResultDto<ExpenseRequestDto>> CreateExpenseRequest(ExpenseRequestDto request)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<ExpenseRequestDto>>(request, "Expense.CreateExpenseRequest");
            // Only exactly 200 counts as success; other 2xx codes, such as 201 or 204, also lead
            // to the throw below.
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                // The raw response text is kept in the exception, so the service's error body
                // reaches whoever handles it.
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }
        
         public async Task<ActionResultDto> ApproveAllExpenseRequests(ExpenseSearchDto search)
        {
            // The search filter is the only input sent, so which requests get approved depends on
            // how the service reads its fields.
            var result = await JsonClient.RequestAsync<ActionResultDto>(search, "Expense.ApproveAllExpenseRequests");
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }

        public async Task<ActionResultDto> UpdateExpenseRequest(ExpenseRequestDto request)
        {
            // The untyped wrapper comes back; the updated request itself is not returned.
            var result = await JsonClient.RequestAsync<ActionResultDto>(request, "Expense.UpdateExpenseRequest");
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }
 
        public async Task<ActionResultDto<List<ExpenseRequestDto>>> GetManagerExpenseRequests(ExpenseSearchDto search)
        {
            // The manager variant takes the same filter type as the user variant and differs only
            // in the operation name sent.
            var result = await JsonClient.RequestAsync<ActionResultDto<List<ExpenseRequestDto>>>(search, "Expense.GetManagerExpenseRequests");
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }
        
         public async Task<ActionResultDto<ExpenseSummaryDto>> GetExpenseSummary(ExpenseSearchDto search)
        {
            // The amounts in the returned summary are computed by the service for the given
            // filter, not in this client.
            var result = await JsonClient.RequestAsync<ActionResultDto<ExpenseSummaryDto>>(search, "Expense.GetExpenseSummary");
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }

        public async Task<ActionResultDto<List<ExpenseRequestDto>>> GetUserExpenseRequests(ExpenseSearchDto search)
        {
            var result = await JsonClient.RequestAsync<ActionResultDto<List<ExpenseRequestDto>>>(search, "Expense.GetUserExpenseRequests");
            if (result.HttpStatusCode == HttpStatusCode.OK)
            {
                return result.Data;
            }
            else
            {
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
            }
        }
    }
}
