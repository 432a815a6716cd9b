/*
 * Payload-free messenger signal; only the sender object travels with it.
 */
using MvvmCross.Plugin.Messenger;

namespace MelneTix.Core.Messages
{
    public class RefreshHomeDataMessage : MvxMessage
    {
        public RefreshHomeDataMessage(object sender) : base(sender)
        {
        }
    }
}
