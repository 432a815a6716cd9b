/*
 * MvvmCross messenger message carrying a newly recorded SalesEntryDto in NewSales, alongside the
 * object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Sales.Dto;

namespace MelneTix.Core.Messages
{
    public class SalesAddedMessage : MvxMessage
    {
        public SalesAddedMessage(object sender, SalesEntryDto newSales) : base(sender)
        {
            NewSales = newSales;
        }

        public SalesEntryDto NewSales { get; }
    }
}
