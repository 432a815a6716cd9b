/*
 * Payload-free messenger signal, published after a profile save that included a new picture.
 */
using MvvmCross.Plugin.Messenger;

namespace MelneTix.Core.Messages
{
    public class ProfileImageUpdatedMessage : MvxMessage
    {
        public ProfileImageUpdatedMessage(object sender) : base(sender)
        {
        }
    }
}
