/*
 * MvvmCross messenger message carrying a newly added BuyerDto in NewBuyer, plus the publishing
 * sender.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Sales.Dto;

namespace MelneTix.Core.Messages
{
    public class BuyerAddedMessage : MvxMessage
    {
        public BuyerAddedMessage(object sender, BuyerDto newBuyer) : base(sender)
        {
            NewBuyer = newBuyer;
        }

        public BuyerDto NewBuyer { get; }
    }
}
