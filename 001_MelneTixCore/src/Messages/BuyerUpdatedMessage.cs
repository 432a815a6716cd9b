/*
 * MvvmCross messenger message carrying a changed BuyerDto in Buyer, plus the publishing sender
 * object.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Sales.Dto;

namespace MelneTix.Core.Messages
{
    public class BuyerUpdatedMessage : MvxMessage
    {
        public BuyerUpdatedMessage(object sender, BuyerDto buyer) : base(sender)
        {
            Buyer = buyer;
        }

        public BuyerDto Buyer { get; }
    }
}
