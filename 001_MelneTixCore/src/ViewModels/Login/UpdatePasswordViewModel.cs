/*
 * Lets the signed-in user change the password. DoUpdatePasswordCommand first checks the three
 * fields locally, including a hash comparison of the entered current password with CurrentUser's
 * stored hash. It then sends the user with the new hash through SecurityDelegate.UpdatePassword.
 * On success the updated user is kept as CurrentUser and the app moves to the employee main
 * screen; server errors and exceptions are shown as alerts.
 */
using MvvmCross.Commands;
using MelneTix.Core.Security.Contract;
using System;
using System.Linq;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Calnetro.Core.Security;
using static Calnetro.Core.Core.Resolver;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.Security.Contract.Dto;


namespace MelneTix.Core.ViewModels.Login
{
    public class UpdatePasswordViewModel : BaseViewModel
    {
        #region Attributes
        
        private string  _currentPassword;
        private string _password;
        private string _confirmPassword;        

        private MvxCommand _updatePasswordCommand;
        #endregion

        /// <summary>
        /// The title is read from localized text once, when the view model is built.
        /// </summary>
        public UpdatePasswordViewModel()
        {
            Title = TextSource.GetText("msgChangePassword");
        }


        public string CurrentPassword
        {
            get { return _currentPassword; }
            set {
                _currentPassword = value;
                RaisePropertyChanged(() => CurrentPassword);
            }
        }
        public string NewPassword
        {
            get { return _password; }
            set {
                _password = value;
                RaisePropertyChanged(() => NewPassword);
            }
        }
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set {
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }


        public ICommand UpdatePasswordCommand
        {
            get
            {
                _updatePasswordCommand = _updatePasswordCommand ?? new MvxCommand(DoUpdatePasswordCommand);
                return _updatePasswordCommand;
            }
        }

        /// <summary>
        /// Each local check returns early with an alert before the busy indicator is shown, so a
        /// failed check needs no cleanup.
        /// </summary>
        public async void DoUpdatePasswordCommand()
        {
            var crypto = CurrentResolver.Resolve<ICryptoProvider>();
            if (string.IsNullOrEmpty(CurrentPassword) || string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword))
            {
                Prompt.Alert(TextSource.GetText("msgPasswordBlank"), null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }


            // Both hashes are lowercased first, so the comparison ignores letter case in the hash
            // strings.
            var currentPasswordHash = crypto.ComputeHash(CurrentPassword).ToLower();
            if (!currentPasswordHash.Equals(CurrentUser.PasswordHash.ToLower()))
            {
                Prompt.Alert("Current password is incorrect", null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }
            if (string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword))
            {
                Prompt.Alert(TextSource.GetText("msgPasswordBlank"), null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }

            // The invariant comparison is case-sensitive, so "Secret" and "secret" are reported as
            // not matching.
            if (!NewPassword.Equals(ConfirmPassword, StringComparison.InvariantCulture))
            {
                Prompt.Alert(TextSource.GetText("msgPasswordDontMatch"), null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true
            });
            try
            {
                
                // Once the check above has passed, ConfirmPassword holds the same text as
                // NewPassword.
                var passwordHash = crypto.ComputeHash(ConfirmPassword);
                // CurrentUser reads a fresh copy from the store, so the new hash is stored only
                // when the server accepts the update.
                UserDto user = CurrentUser;
                user.PasswordHash = passwordHash;
                ActionResultDto<UserDto> ret = await SecurityDelegate.UpdatePassword(user);
                if (ret.IsValid)
                {
                    // Only an update the server accepted is saved back to CurrentUser.
                    CurrentUser = user;
                    // The alert is awaited, so the move to EmployeeMainViewModel happens after the
                    // user dismisses it.
                    await Prompt.AlertAsync("Password changed successfully", "", "OK");
                    await NavigationService.Navigate<Employee.EmployeeMainViewModel> ();
                }
                else
                {
                    // Only the first server message is shown; when there is none, the generic
                    // connection error text is used.
                    if (ret.ErrorMessages?.Count > 0)
                    {
                        Prompt.Alert(ret.ErrorMessages.First(), null, "", "OK");
                    }
                    else {
                        Prompt.Alert(TextSource.GetText("msgConnectionError"), null, "", "OK");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from hashing or from the server call are reported as a connection
                // error, and no navigation happens.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // Published on each path that got past the local checks, including after navigation.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }

    }
}
