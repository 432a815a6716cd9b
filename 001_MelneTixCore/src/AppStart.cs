/*
 * Picks the first screen at startup from the user stored under "CurrentUser" in the key data
 * service. With no stored user it opens login. With a stored user it puts that user into the app
 * session and loads the saved language's text if one exists. It then routes by role: the
 * contractor role goes to the workers list. The user and admin roles reach the employee main
 * screen only when the password was changed, a face was added and the status is active; otherwise
 * they go to login.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Login;
using Calnetro.Core.Core;
using Calnetro.Core.Session;

namespace MelneTix.Core
{
    public class AppStart : MvxAppStart
    {
        /// <summary>
        /// Resolved again on every access, not cached.
        /// </summary>
        public IKeyDataService KeyDataService
        {
            get
            {
                return Resolver.CurrentResolver.Resolve<IKeyDataService>();
            }
        }
        public AppStart(IMvxApplication application, IMvxNavigationService navigationService)
          : base(application, navigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            var contractorRoleId = Guid.Parse("0411faf9-f204-411c-b162-be595a042eeb");
            var userRoleId = Guid.Parse("7b5bd894-5582-465c-ae0c-2f1d519b083d");
            var userDto = KeyDataService.Find<UserDto>("CurrentUser");
            if (userDto != null)
            {
                // The session gets the same user object under the same key that it was stored
                // under.
                BaseAppSession.Current.Add("CurrentUser", userDto);
                var language = KeyDataService.Find<Calnetro.Core.Localization.Language>(BaseViewModel.SelectedLanguageKey);
                if (language != null)
                {
                    IMvxTextProviderBuilder textProviderBuilder = Resolver.CurrentResolver.Resolve<IMvxTextProviderBuilder>();

                    // A saved language is only applied when a stored user exists; without one this
                    // step is skipped.
                    textProviderBuilder.LoadResources(language.LangCode);

                }
                if (userDto.RoleId == RoleHelper.ContractorRoleId)
                {
                    return NavigationService.Navigate<ContractWorkersListViewModel>();
                }
                else if (userDto.RoleId == RoleHelper.UserRoleId || userDto.RoleId == RoleHelper.AdminRoleId)
                {
                    // Either missing setup step sends the user to login before the status is
                    // looked at.
                    if (!userDto.HasChangedPassword || !userDto.HasAddedFace)
                    {
                        return NavigationService.Navigate<LoginViewModel>();
                    }
                    else
                    {
                        if(userDto.Status == UserStatus.Active)
                        {
                            return NavigationService.Navigate<EmployeeMainViewModel>();
                        }
                        else
                        {
                            return NavigationService.Navigate<LoginViewModel>();
                        }
                    }
                }
            }
            // Reached with no stored user, or with a role that matches none of the RoleHelper ids
            // compared above.
            return NavigationService.Navigate<LoginViewModel>();
        }
    }
}
