/*
 * Runs the sign-in screen. It takes a username, a password and a display language, authenticates
 * through ISecurityDelegate, and sends the user to the next screen based on role and setup state.
 * The chosen language is loaded into the text provider and saved in IKeyDataService, so the
 * constructor can restore it on the next start. A successful login stores the user in Session and
 * fills the base view model's CurrentUser, CurrentCycleId and organization settings, which other
 * view models read later. Progress and refused logins are reported through
 * BackgroundActivityMessage publications; only the empty-field check uses a prompt.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.JsonLocalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Calnetro.Core.Localization;
using Calnetro.Core.Security;
using Calnetro.Core.Messages;
using MvvmCross.Plugin.Messenger;
using Calnetro.Core.CommonBusiness;
using System;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Core;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Organization;
using MelneTix.Core.ViewModels.Common;


namespace MelneTix.Core.ViewModels.Login
{
    public class LoginViewModel : BaseViewModel
    {
        #region Attributes

        private UserDto _newUser = new UserDto();

        private int _signInTapCount = 0;
        private string _username;
        private string _password;
        private Language _language;
        private List<Language> _languages;

        private MvxCommand _loginCommand;

        private MvxCommand _forgotPasswordCommand;

        #endregion

        #region Properties

        private IMvxTextProviderBuilder Builder { get; set; }
        private IMvxMessenger Messenger { get; set; }
        private ISecurityDelegate SecurityDelegate { get; set; }
        private ICalnetroPrompt Prompt { get; set; }
        private IKeyDataService KeyDataService { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Builder and KeyDataService must be assigned before Language is set below, because that
        /// setter calls ChangeLanguage, which uses both.
        /// </summary>
        public LoginViewModel(IMvxTextProviderBuilder builder,
                                IMvxMessenger messenger,
                                ISecurityDelegate securityDelegate,
                                ILanguageProvider langProvider,
                                ICalnetroPrompt prompt,
                                IKeyDataService keyDataService)
        {

            Builder = builder;
            Messenger = messenger;
            SecurityDelegate = securityDelegate;
            KeyDataService = keyDataService;

            // The first entry is the fallback when no language has been saved.
            Languages = new List<Language>() { new Language() { LangCode = "", LangName = "English" },
                                                     new Language() { LangCode = "hi-IN", LangName = "हिंदी" }
            };

            // Reads back the value that ChangeLanguage stored under SelectedLanguageKey.
            Language selectedLanguage = KeyDataService.Find<Language>(BaseViewModel.SelectedLanguageKey);
            if (selectedLanguage != null)
            {
                // _language is still null here, so this first assignment passes the setter's
                // change check and loads that language's resources.
                Language = selectedLanguage;
            }
            else { Language = Languages.First(); }
            Prompt = prompt;
        }

        #endregion

        #region UserProperties

        public UserDto NewUser
        {
            get { return _newUser; }
            set
            {
                _newUser = value;
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        public Language Language
        {
            get { return _language; }
            set
            {
                // Setting the same value again does nothing, so the resources are not reloaded and
                // the store is not rewritten.
                if (_language != value)
                {
                    _language = value;
                    RaisePropertyChanged(() => Language);
                    ChangeLanguage();
                }
            }
        }
        public List<Language> Languages
        {
            get { return _languages; }
            set
            {
                _languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                _loginCommand = _loginCommand ?? new MvxCommand(DoLoginCommand);
                return _loginCommand;
            }
        }

        /// <summary>
        /// Checks the fields, shows the authorizing indicator, and calls SecurityDelegate.Login
        /// with the username, the password and FcmToken. On success it saves the session state
        /// before navigating.
        /// </summary>
        public async void DoLoginCommand()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                // Empty input is reported before any indicator is shown or any server call is
                // made.
                await Prompt.AlertAsync(TextSource.GetText("msgUserPassEmpty"), "", "OK");
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
                Message = TextSource.GetText("pglogon_authorize")
            });
            try
            { 
            var crypto = Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<ICryptoProvider>();

                LoginResultDto ret = await SecurityDelegate.Login(Username, Password, FcmToken);
                if (ret.IsAuthorized)
                {
                    // The user is put both into Session under CurrentUserKey and into CurrentUser
                    // before any navigation, so the next screen can read it.
                    Session.Add(CurrentUserKey, ret.User);
                    CurrentUser = ret.User;
                    OrganizationPermissionDto organizationPermission = new OrganizationPermissionDto();
                    bool useFace = false;
                    if (ret.User != null)
                    {
                        // The CurrentCycleId set here is what AttendanceLogsViewModel sends with
                        // its log search.
                        CurrentCycleId = ret.User.CurrentCycleId;
                    }
                    // Without an organization, these base values keep whatever they held before
                    // and useFace stays false.
                    if (ret.Organization != null)
                    {
                        CurrentOrganization = ret.Organization;
                        MinWorkingTime = CurrentOrganization.MinWorkingTime;
                        OfficeLatitude = CurrentOrganization.Latitude;
                        OfficeLongitude = CurrentOrganization.Longitude;                        
                        if (CurrentOrganization.Permissions != null)
                        {
                            organizationPermission = CurrentOrganization.Permissions;
                            // Face capture is needed when either the video flag or the image flag
                            // is set.
                            useFace = organizationPermission.UseVideoForFR || organizationPermission.UseImageForFR;
                        }
                    }

                    //if Contractor
                    if (ret.User.RoleId == RoleHelper.ContractorRoleId)
                    {
                        await NavigationService.Navigate<Contractor.ContractWorkersListViewModel>();
                    }
                    else if (ret.User.RoleId == RoleHelper.UserRoleId || ret.User.RoleId == RoleHelper.AdminRoleId)
                    {
                        // Example: a user who has changed the password but has not added a face,
                        // in an organization with UseImageForFR set, goes to AddUserFaceViewModel.
                        // With no Permissions object, useFace is false and the same user goes
                        // straight to EmployeeMainViewModel. A user who has not changed the
                        // password goes to ChangePasswordViewModel first, whatever the face state.
                        if (CurrentUser.HasChangedPassword && CurrentUser.HasAddedFace)
                        {
                            await NavigationService.Navigate<Employee.EmployeeMainViewModel>();
                        }
                        else if (!CurrentUser.HasChangedPassword)
                        {
                            await NavigationService.Navigate<ChangePasswordViewModel>();
                        }
                        else if (useFace)
                        {
                            await NavigationService.Navigate<AddUserFaceViewModel>();
                        }
                        else {
                            await NavigationService.Navigate<Employee.EmployeeMainViewModel>();
                        }
                    }
                    else
                    {
                        // Any role other than contractor, user or admin also goes to the contract
                        // workers list.
                        await NavigationService.Navigate<Contractor.ContractWorkersListViewModel>();
                    }
                }
                else
                {
                    // A refused login shows the wrong-login text as an Error activity message and
                    // stays on this screen.
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        IsActive = true,
                        Message = TextSource.GetText("msgWrongLoginInformation"),
                        MessageType = MessageType.Error
                    });
                }
                }
                catch (System.Net.WebException ex)
                {
                    if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)
                    {
                        ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
                    }
                    else {
                        ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
                }

            // Published after each outcome of the try, including after navigation and after the
            // error message above.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }

        /// <summary>
        /// Loads the text resources for the language code and saves the choice for the next start.
        /// It then raises the TextSource change so bound texts refresh in the new language.
        /// </summary>
        private async void ChangeLanguage()
        {
            Builder.LoadResources(_language.LangCode);
            KeyDataService.Save(SelectedLanguageKey, _language);
            await RaisePropertyChanged(() => TextSource);
        }

        public ICommand ForgotPasswordCommand
        {
            get
            {
                _forgotPasswordCommand = _forgotPasswordCommand ?? new MvxCommand(DoForgotPasswordCommand);
                return _forgotPasswordCommand;
            }
        }
        /// <summary>
        /// Opens ForgotPasswordViewModel with no parameters.
        /// </summary>
        private async void DoForgotPasswordCommand()
        {
            await NavigationService.Navigate<ForgotPasswordViewModel>();
        }

        #endregion
    }
}
