/*
 * Turns a handled exception into a user-facing error message and records it. A non-empty caller
 * message wins over the generic text, but a true NetworkIssue flag in the exception's Data
 * replaces either with the connection message. Unless the handler is silent, the text is published
 * as an error BackgroundActivityMessage and marked as shown. The exception is then tracked through
 * the current event handler and returned unchanged.
 */
using System;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Calnetro.Core.Network;

namespace MelneTix.Core.ExceptionHandling
{
    public class AlneliaExceptionHandler : ExceptionHandler
    {
        public override Exception Handle(Exception exception, string message)
        {
            string displayMessage = "";
            if (!string.IsNullOrEmpty(message))
            {
                displayMessage = message;
            }
            else
            {
                displayMessage = "Oops! Something went wrong.Please, try again.";
            }
            var networkIssue = (bool?)exception?.Data?["NetworkIssue"];
            if (networkIssue.HasValue && networkIssue.Value)
            {
                displayMessage = "Unable to connect to the Internet. Please check your connection and try again.";
            }

            if (IsSilent() == false)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = displayMessage, MessageType = MessageType.Error });
                SetShown();
            }

            CalnetroEventHandler.CurrentHandler.Track(exception);
            return exception;
        }
    }
}
