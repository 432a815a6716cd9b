/*
 * MvvmCross messenger message carrying the LeaveRequestDto that was cancelled, in Request,
 * alongside the object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Attendance.Dto;

namespace MelneTix.Core.Messages
{
    public class LeaveRequestCancelledMessage : MvxMessage
    {
        public LeaveRequestCancelledMessage(object sender, LeaveRequestDto request) : base(sender)
        {
            Request = request;
        }

        public LeaveRequestDto Request { get; }
    }
}
