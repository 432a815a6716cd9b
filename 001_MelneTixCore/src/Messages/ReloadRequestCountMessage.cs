/*
 * Payload-free messenger signal; subscribers receive only the sender object.
 */
using MvvmCross.Plugin.Messenger;

namespace MelneTix.Core.Messages
{
    public class ReloadRequestCountMessage : MvxMessage
    {
        public ReloadRequestCountMessage(object sender) : base(sender)
        {
        }
    }
}
