/*
 * MvvmCross messenger message carrying a SalesInvoiceDto whose status changed, in SalesInvoice,
 * alongside the object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Sales.Dto;

namespace MelneTix.Core.Messages
{
    public class SalesInvoiceStatusUpdatedMessage : MvxMessage
    {
        public SalesInvoiceStatusUpdatedMessage(object sender, SalesInvoiceDto salesInvoice) : base(sender)
        {
            SalesInvoice = salesInvoice;
        }

        public SalesInvoiceDto SalesInvoice { get; }
    }
}
