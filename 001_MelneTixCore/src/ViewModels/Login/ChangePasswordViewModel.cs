/*
 * Lets the signed-in user set a new password and then sends them to their next screen.
 * DoUpdatePasswordCommand checks both entries, hashes the password with the resolved
 * ICryptoProvider and sends only that hash with CurrentUserId. On success CurrentUser is replaced
 * with the returned record, and navigation depends on its RoleId and on whether the organization
 * uses face recognition.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Calnetro.Core.Security;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Core.ViewModels.Employee;

namespace MelneTix.Core.ViewModels.Login
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        public ChangePasswordViewModel() 
        {
            Title = TextSource.GetText("msgChangePassword");
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        private MvxCommand _updatePasswordCommand;
        public ICommand UpdatePasswordCommand
        {
            get
            {
                _updatePasswordCommand = _updatePasswordCommand ?? new MvxCommand(DoUpdatePasswordCommand);
                return _updatePasswordCommand;
            }
        }

        public async void DoUpdatePasswordCommand()
        {
            // Validation alerts return before the busy indicator is raised, so nothing needs to be
            // cleared.
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
            {
                Prompt.Alert(TextSource.GetText("msgPasswordBlank"), null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }
            // InvariantCulture comparison is case-sensitive, so "Abc" and "abc" fail as a
            // mismatch.
            if (!Password.Equals(ConfirmPassword, StringComparison.InvariantCulture))
            {
                Prompt.Alert(TextSource.GetText("msgPasswordDontMatch"), null, TextSource.GetText("msgValidationError"), "OK");
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = true });
            try
            {
                ICryptoProvider provider = Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<ICryptoProvider>();
                // Only the hash goes into the request; the plain text stays in Password.
                string passwordHash = provider.ComputeHash(Password);

                UserDto user = new UserDto
                {
                    Id = CurrentUserId,
                    PasswordHash = passwordHash
                };

                ActionResultDto<UserDto> result = await SecurityDelegate.UpdatePassword(user);
                if (result.IsValid)
                {
                    CurrentUser = result.Data;

                    // isFace is true when either video or image recognition is enabled. Null
                    // permissions leave it false.
                    bool isFace = false;
                    if (CurrentOrganization.Permissions != null)
                    {
                        isFace = CurrentOrganization.Permissions.UseVideoForFR || CurrentOrganization.Permissions.UseImageForFR;
                    }

                    // The contractor role and any unrecognised role both go to the contract
                    // workers list. User and admin roles go to face capture only when face
                    // recognition is on and the returned user has not added a face.
                    if (CurrentUser.RoleId == RoleHelper.ContractorRoleId)
                    {
                        await NavigationService.Navigate<ContractWorkersListViewModel>();
                    } 
                    else if (CurrentUser.RoleId == RoleHelper.UserRoleId || CurrentUser.RoleId == RoleHelper.AdminRoleId)
                    {
                        if (isFace && !CurrentUser.HasAddedFace)
                        {
                            await NavigationService.Navigate<AddUserFaceViewModel>();
                        } 
                        else
                        {
                            await NavigationService.Navigate<EmployeeMainViewModel>();
                        }
                    } 
                    else 
                    {
                        await NavigationService.Navigate<ContractWorkersListViewModel>();
                    }
                }
                else
                {
                    // Shows the first server error message if there is one, otherwise the generic
                    // connection message.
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
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            // Reached after success, after a failed result and after a caught exception, so the
            // indicator is always cleared, including after navigation.
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = false });
        }
    }
}
