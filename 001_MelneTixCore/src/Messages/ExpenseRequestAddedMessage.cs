/*
 * MvvmCross messenger message carrying a newly created ExpenseRequestDto in NewRequest, alongside
 * the object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Expense.Dto;

namespace MelneTix.Core.Messages
{
    public class ExpenseRequestAddedMessage : MvxMessage
    {
        public ExpenseRequestAddedMessage(object sender, ExpenseRequestDto newRequest) : base(sender)
        {
            NewRequest = newRequest;
        }

        public ExpenseRequestDto NewRequest { get; }
    }
}
