/*
 * MvvmCross messenger message carrying the ExpenseRequestDto that was cancelled, in Request,
 * alongside the object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Expense.Dto;

namespace MelneTix.Core.Messages
{
    public class ExpenseRequestCancelledMessage : MvxMessage
    {
        public ExpenseRequestCancelledMessage(object sender, ExpenseRequestDto request) : base(sender)
        {
            Request = request;
        }

        public ExpenseRequestDto Request { get; }
    }
}
