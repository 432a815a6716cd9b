/*
 * Drives the employee's main screen: it opens the profile page and refreshes the shown profile
 * image when a profile image update is published elsewhere in the app.
 */
using System;
using MvvmCross.Commands;
using MelneTix.Core.ViewModels.Common;
using System.Windows.Input;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    public class EmployeeMainViewModel : BaseViewModel
    {
        MvxSubscriptionToken _profileUpdatedToken;
        MvxCommand _profileCommand;
        public EmployeeMainViewModel()
        {
            // The token is kept in a field because the messenger keeps a subscription only while
            // its token is referenced. On an update, the cached image for the current URL is
            // evicted and CurrentUser is raised again so that bound images reload. With no user or
            // no image URL, nothing happens.
            _profileUpdatedToken = Messenger.Subscribe<ProfileImageUpdatedMessage>((message) =>
            {
                if (CurrentUser != null)
                {
                    if (!string.IsNullOrEmpty(CurrentUser.ProfileImageUrl))
                    {
                        MelneTixHelper.RemoveImageFromCache(CurrentUser.ProfileImageUrl);
                        RaisePropertyChanged(() => CurrentUser);
                    }
                }
            });
        }

        public ICommand ProfileCommand
        {
            get
            {
                _profileCommand = _profileCommand ?? new MvxCommand(DoProfileCommand);
                return _profileCommand;
            }
        }

        async void DoProfileCommand()
        {
            await NavigationService.Navigate<MyProfileViewModel>();
        }

    }
}
