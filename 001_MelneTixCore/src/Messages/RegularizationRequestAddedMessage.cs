/*
 * Carries a new RegularizationRequestDto; RegularizationRequestViewModel inserts it at the top of
 * its list, or loads again when it is null.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Attendance.Dto;

namespace MelneTix.Core.Messages
{
    public class RegularizationRequestAddedMessage : MvxMessage
    {
        public RegularizationRequestAddedMessage(object sender, RegularizationRequestDto newRequest) : base(sender)
        {
            NewRequest = newRequest;
        }

        public RegularizationRequestDto NewRequest { get; }
    }
}
