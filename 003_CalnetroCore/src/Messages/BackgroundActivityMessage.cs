using MvvmCross.Plugin.Messenger;

namespace Calnetro.Core.Messages
{
    /// <summary>
    /// Asks the platform to show or hide the busy overlay, or to show a message of a kind.
    /// IsActive true and false come in pairs.
    /// </summary>
    public class BackgroundActivityMessage : MvxMessage
    {
        public BackgroundActivityMessage(object sender) : base(sender)
        {
        }

        public bool IsActive { get; set; }

        public string Message { get; set; }

        public MessageType MessageType { get; set; }

        public MaskType MaskType { get; set; }
    }

    public enum MessageType
    {
        None,
        Dialog,
        Success,
        Toast,
        Error,
        Info,
        Notify,
        OK,
        ToastMessage,
        ToastSuccess,
        Warning
    }

    /// <summary>
    /// What the overlay does to the screen behind it.
    /// </summary>
    public enum MaskType
    {
        None = 1,
        Clear,
        Black
    }
}
