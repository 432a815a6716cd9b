/*
 * MvvmCross messenger message carrying a newly created LeaveRequestDto in NewRequest, alongside
 * the object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Attendance.Dto;

namespace MelneTix.Core.Messages
{
    public class LeaveRequestAddedMessage : MvxMessage
    {
        public LeaveRequestAddedMessage(object sender, LeaveRequestDto newRequest) : base(sender)
        {
            NewRequest = newRequest;
        }

        public LeaveRequestDto NewRequest { get; }
    }
}
