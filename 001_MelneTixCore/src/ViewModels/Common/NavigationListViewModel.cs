/*
 * Backs a navigation menu. The constructor resolves the prompt service and builds a fixed list of
 * five entries, and NavigationOptions exposes that list for binding. NavigationSelectedCommand
 * receives the tapped entry and dispatches on its title text to a handler. A handler either
 * navigates through NavigationService to the profile or password-change screen, calls
 * ShowFeatureAvailableSoonMessage, logs out or does nothing. Each command object is built lazily
 * on first read and then reused, and disposal releases the subscription token before the base
 * cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Home.Dto;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Core.ViewModels.Employee;

namespace MelneTix.Core.ViewModels.Common
{
    public class NavigationListViewModel : BaseViewModel
    {
        #region PropertyChanged

        #region Member Variables
        /// <summary>
        /// DisposeImpl disposes this through a null-conditional call, so disposal is a no-op while
        /// it is unset.
        /// </summary>
        MvxSubscriptionToken _getHomeDataToken;

        /// <summary>
        /// The same instance is the fourth entry of _navigationOptions, so that entry can be found
        /// in the list by reference.
        /// </summary>
        NavigationListDto _changePassDto;

        List<NavigationListDto> _navigationOptions;

        /// <summary>
        /// The command backing fields stay null until their properties are first read.
        /// </summary>
        MvxCommand<NavigationListDto> _navigationSelectedCommand;

        MvxCommand _profileCommand;

        MvxCommand _faqCommand;

        MvxCommand _testimonialsCommand;

        MvxCommand _clientGoalCommand;

        MvxCommand _bodyMesurementsCommand;

        MvxCommand _changePasswordCommand;

        MvxCommand _helpCommand;
        #endregion
        public ICalnetroPrompt Prompt { get; set; }

        public NavigationListViewModel()
        {
            // Resolved once here, and DoHelpCommand relies on it being set.
            Prompt = Resolver.CurrentResolver.Resolve<ICalnetroPrompt>();
            _changePassDto = new NavigationListDto()
            {
                IconName = "change_password",
                TitleName = "Change Password",
                Desc = "Tap on this to change your password."
            };

            // The binding sees the entries in this order. Each TitleName must equal a string
            // tested in DoNavigationSelectedCommand, or tapping that entry does nothing.
            _navigationOptions = new List<NavigationListDto>(){
                new NavigationListDto()
                {
                    IconName = "profile",
                    TitleName = "Your Profile",
                    Desc = "Tap on this to view your profile."
                },
                new NavigationListDto()
                {
                    IconName = "faq",
                    TitleName = "FAQ",
                    Desc = "Tap on this to see the faqs."
                },
                new NavigationListDto()
                {
                    IconName = "testimonial",
                    TitleName = "Testimonial",
                    Desc = "Tap on this to add a testimonial."
                },
                _changePassDto,
                new NavigationListDto()
                {
                    IconName = "nav_logout",
                    TitleName = "Logout",
                    Desc = "Tap on this to logout from the app."
                }
            };
        }

        public void Init()
        {
        }

        public List<NavigationListDto> NavigationOptions
        {
            get { return _navigationOptions; }
            // Only replacing the whole list raises the change. Adding to or removing from the
            // current List<T> notifies no binding.
            set
            {
                _navigationOptions = value;
                RaisePropertyChanged(() => NavigationOptions);
            }
        }

        public ICommand NavigationSelectedCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                _navigationSelectedCommand = _navigationSelectedCommand ?? new MvxCommand<NavigationListDto>(DoNavigationSelectedCommand);
                return _navigationSelectedCommand;
            }
        }

        /// <summary>
        /// Dispatch uses exact, case-sensitive title text. The option and its TitleName must be
        /// non-null, and an unmatched title falls through with no action. For example, an entry
        /// titled "faq" matches nothing, while "FAQ" runs DoFaqCommand.
        /// </summary>
        void DoNavigationSelectedCommand(NavigationListDto option)
        {
            if (option.TitleName.Equals("Your Profile"))
            {
                DoProfileCommand();
            }
            else if (option.TitleName.Equals("FAQ"))
            {
                DoFaqCommand();
            }
            else if (option.TitleName.Equals("Testimonial"))
            {
                DoTestimonialsCommand();
            }
            else if (option.TitleName.Equals("Client Goal"))
            {
                DoClientGoalCommand();
            }
            else if (option.TitleName.Equals("Change Password"))
            {
                DoChangePasswordCommand();
            }
            else if (option.TitleName.Equals("Logout"))
            {
                DoLogoutCommand();
            }
            else if (option.TitleName.Equals("Body Measurements"))
            {
                DoBodyMesurementsCommand();
            }
        }

        public ICommand ProfileCommand
        {
            get
            {
                _profileCommand = _profileCommand ?? new MvxCommand(DoProfileCommand);
                return _profileCommand;
            }
        }

        /// <summary>
        /// This is async void, so the navigation is awaited here but callers cannot await it, and
        /// an exception from Navigate is not returned to them.
        /// </summary>
        public async void DoProfileCommand()
        {
            await NavigationService.Navigate<MyProfileViewModel>();
        }

        public ICommand FaqCommand
        {
            get
            {
                _faqCommand = _faqCommand ?? new MvxCommand(DoFaqCommand);
                return _faqCommand;
            }
        }

        public async void DoFaqCommand()
        {
            ShowFeatureAvailableSoonMessage();
        }

        public ICommand TestimonialsCommand
        {
            get
            {
                _testimonialsCommand = _testimonialsCommand ?? new MvxCommand(DoTestimonialsCommand);
                return _testimonialsCommand;
            }
        }

        public async void DoTestimonialsCommand()
        {
            ShowFeatureAvailableSoonMessage();
        }

        public ICommand ClientGoalCommand
        {
            get
            {
                _clientGoalCommand = _clientGoalCommand ?? new MvxCommand(DoClientGoalCommand);
                return _clientGoalCommand;
            }
        }

        public async void DoClientGoalCommand()
        {
            
        }

        public ICommand BodyMesurementsCommand
        {
            get
            {
                _bodyMesurementsCommand = _bodyMesurementsCommand ?? new MvxCommand(DoBodyMesurementsCommand);
                return _bodyMesurementsCommand;
            }
        }

        public async void DoBodyMesurementsCommand()
        {
            
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                _changePasswordCommand = _changePasswordCommand ?? new MvxCommand(DoChangePasswordCommand);
                return _changePasswordCommand;
            }
        }

        /// <summary>
        /// This works like DoProfileCommand but targets UpdatePasswordViewModel. It is reached both
        /// through ChangePasswordCommand and through the Change Password entry.
        /// </summary>
        public async void DoChangePasswordCommand()
        {
            await NavigationService.Navigate<UpdatePasswordViewModel>();
        }

        public ICommand HelpCommand
        {
            get
            {
                _helpCommand = _helpCommand ?? new MvxCommand(DoHelpCommand);
                return _helpCommand;
            }
        }

        /// <summary>
        /// Shows a one-button alert through Prompt, which the constructor resolves.
        /// </summary>
        public void DoHelpCommand()
        {
            Prompt.Alert("This feature is not available right now", null, "", "OK");
        }

        /// <summary>
        /// The token is released before base.DisposeImpl, so the messenger subscription ends ahead
        /// of the base cleanup.
        /// </summary>
        public override void DisposeImpl()
        {
            _getHomeDataToken?.Dispose();
            base.DisposeImpl();
        }
        #endregion
    }
}
