/*
 * Messenger message carrying only its sender; its type alone signals the change.
 */
using MvvmCross.Plugin.Messenger;

namespace Calnetro.Core.Messages
{
    public class NetworkStatusChangedMessage : MvxMessage
    {
        public NetworkStatusChangedMessage(object sender) : base(sender)
        {
        }
    }
}
