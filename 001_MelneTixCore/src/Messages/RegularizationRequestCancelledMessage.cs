/*
 * Carries the date of a regularization request just cancelled; RegularizationRequestViewModel
 * publishes it with the request's Date.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace MelneTix.Core.Messages
{
    public class RegularizationRequestCancelledMessage : MvxMessage
    {
        public RegularizationRequestCancelledMessage(object sender, DateTime cancelledDate) : base(sender)
        {
            CancelledDate = cancelledDate;
        }

        public DateTime CancelledDate { get; }
    }
}
