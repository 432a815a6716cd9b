/*
 * Sends a password-reset request for the entered email address and reports the outcome. An empty
 * or malformed address is reported as a warning-type BackgroundActivityMessage instead of a
 * dialog. A valid address goes into a UserDto that carries only Email and is passed to
 * GeneratePasswordCode on the injected ISecurityDelegate. Success shows an alert that closes this
 * view; failures show the first server error or a generic connection message.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.JsonLocalization;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Login
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private IMvxTextProviderBuilder Builder { get; set; }
        /// <summary>
        /// These are injected through the constructor and used by DoSendEmailCommand, instead of
        /// being taken from the global resolver.
        /// </summary>
        private ISecurityDelegate SecurityDelegate { get; set; }
        private ICalnetroPrompt Prompt { get; set; }
        public ForgotPasswordViewModel(IMvxTextProviderBuilder builder,
            ISecurityDelegate securityDelegate,
            ICalnetroPrompt prompt)
        {
            // The title is a fixed English string rather than one read from TextSource.
            Title = "Forgot password";
            Builder = builder;
            SecurityDelegate = securityDelegate;
            Prompt = prompt;
        }
        private string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                _emailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }

        private MvxCommand _sendEmailCommand;
        public ICommand SendEmailCommand
        {
            get
            {
                _sendEmailCommand = _sendEmailCommand ?? new MvxCommand(DoSendEmailCommand);
                return _sendEmailCommand;
            }
        }

        public async void DoSendEmailCommand()
        {
            // Each validation failure publishes a warning with IsActive true and returns before
            // any request is sent.
            if (string.IsNullOrEmpty(EmailAddress))
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                { MessageType = MessageType.Warning, IsActive = true, Message = TextSource.GetText("msgEnterDetails") });
                return;
            }
            if (!MelneTixHelper.IsValidEmail(EmailAddress))
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                { MessageType = MessageType.Warning, IsActive = true, Message = TextSource.GetText("msgEmailInvalid") });
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = true, Message = TextSource.GetText("msgLoading") });
            try
            {
                UserDto user = new UserDto
                {
                    Email = EmailAddress
                };
                ActionResultDto result = await SecurityDelegate.GeneratePasswordCode(user);
                // A null result is treated the same as a connection failure.
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        // Closing the view is handed to the alert as its callback instead of
                        // running straight after the alert call.
                        Prompt.Alert(TextSource.GetText("msgResetLinkSent"), async () =>
                        {
                            await NavigationService.Close(this);
                        });
                    }
                    else
                    {
                        if (result.ErrorMessages?.Count > 0)
                        {
                            Prompt.Alert(result.ErrorMessages.First());
                        }
                        else
                        {
                            Prompt.Alert(TextSource.GetText("msgConnectionError"));
                        }
                    }
                }
                else
                {
                    Prompt.Alert(TextSource.GetText("msgConnectionError"));
                }
            }
            catch (WebException wex)
            {
                // Both branches pass the same message, so a connect failure and any other web
                // error look the same to the user.
                if (wex.Status == WebExceptionStatus.ConnectFailure)
                {
                    ExceptionHandler.HandleException(wex, TextSource.GetText("msgConnectionError"));
                }
                else
                    ExceptionHandler.HandleException(wex, TextSource.GetText("msgConnectionError"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            // Reached on every path after validation passes, so the loading indicator is cleared
            // after success, failure or a caught exception.
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = false });
        }
    }
}
