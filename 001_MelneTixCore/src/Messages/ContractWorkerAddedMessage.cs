/*
 * MvvmCross messenger message carrying a newly added worker's UserDto in NewUser, together with
 * the publishing sender.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Messages
{
    public class ContractWorkerAddedMessage : MvxMessage
    {
        public ContractWorkerAddedMessage(object sender, UserDto newUser) : base(sender)
        {
            NewUser = newUser;
        }

        public UserDto NewUser { get; }
    }
}
