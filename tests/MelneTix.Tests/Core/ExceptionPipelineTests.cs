/*
 * Configures the app's exception policy on a fresh container with a real messenger hub, raises
 * three exceptions through the handler, and checks which of them reach the user as a
 * BackgroundActivityMessage and that all three are tracked, in order.
 */
using System;
using System.Collections.Generic;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace MelneTix.Tests.Core
{
    public class ExceptionPipelineTests
    {
        [Fact]
        public void TheAppsPolicyShowsTheMessageUnlessSilentAndTracksEveryException()
        {
            var ioc = TestSupport.NewContainer();
            var messenger = new MvxMessengerHub();
            ioc.RegisterSingleton<IMvxMessenger>(messenger);
            var shown = new List<BackgroundActivityMessage>();
            var token = messenger.Subscribe<BackgroundActivityMessage>(shown.Add);
            // Reset comes before Configure so the policy is built anew for this test and not kept
            // from an earlier one.
            ExceptionPolicy.Reset();
            MelneTix.Core.ExceptionHandling.Configuration.Configure();

            ExceptionHandler.HandleException(new InvalidOperationException("first"), "Could not load");
            // The false argument makes this one silent, which is why only two messages are counted
            // below.
            ExceptionHandler.HandleException(new InvalidOperationException("second"), "Not shown", false);
            var offline = new Exception("third");
            offline.Data["NetworkIssue"] = true;
            offline.HandleException("Could not save");

            Assert.Equal(2, shown.Count);
            Assert.Equal("Could not load", shown[0].Message);
            Assert.Equal(MessageType.Error, shown[0].MessageType);
            Assert.StartsWith("Unable to connect to the Internet", shown[1].Message);
            Assert.Equal(new[] { "first", "second", "third" }, TestSupport.Tracked);
            token.Dispose();
        }
    }
}
