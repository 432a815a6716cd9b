/*
 * Base class for the app's MvvmCross view models. It resolves shared services and exposes
 * persisted app state as properties: the current user, organization, cycle, permissions, office
 * coordinates and push token. Most of these properties read or write the key data service on every
 * access. It also supplies the common logout, notification, home, back and app-version commands.
 * The constructor copies the stored user into the session, so later code can read it from either
 * place. The two generic subclasses split MvvmCross's Prepare into the base Prepare followed by an
 * abstract PrepareImpl that receives the navigation parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using static Calnetro.Core.Core.Resolver;
using Calnetro.Core.Localization;
using Calnetro.Core.Session;
using MvvmCross.ViewModels;
using Calnetro.Core.Network;
using Calnetro.Core.Messages;
using MvvmCross.Plugin.Messenger;
using Plugin.Connectivity;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Plugin.Connectivity.Abstractions;
using MelneTix.Core.Security.Contract.Dto;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Windows.Input;
using Calnetro.Core.CommonBusiness;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Core.ViewModels.Employee;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.DeviceInfo;
using Realms;
using MelneTix.Core.Organization;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.FilePicker;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using MelneTix.Core.CommonBusiness.DataObject;

namespace MelneTix.Core.ViewModels.Common
{
    public class BaseViewModel : MvxViewModel, IDisposable
    {
        /// <summary>
        /// Schema version for the Realm configuration that DoLogoutCommand opens and empties.
        /// </summary>
        public static ulong RealmSchemaVersion => 1;

        /// <summary>
        /// Every view model reads the same static BaseAppSession.Current, so entries added to the
        /// session by one view model are visible to all others.
        /// </summary>
        public virtual IAppSession Session => BaseAppSession.Current;

        /// <summary>
        /// These services are resolved again on each access rather than cached in fields.
        /// </summary>
        protected virtual IMvxMessenger Messenger => CurrentResolver.Resolve<IMvxMessenger>();
        private INetworkStatus NetworkStatus => CurrentResolver.Resolve<INetworkStatus>();
        /// <summary>
        /// A new binder is built on every read; GetText looks keys up in the general namespace and
        /// resource file named by the Calnetro constants.
        /// </summary>
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder(Calnetro.Core.Constants.Instance.GeneralNamespace, Calnetro.Core.Constants.Instance.ResourceFileName);
        public IKeyDataService KeyDataService => CurrentResolver.Resolve<IKeyDataService>();
        public bool IsAndroid => CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android;
        public MelneTix.Core.Security.Contract.ISecurityDelegate SecurityDelegate { get; set; }
        public ICalnetroPrompt Prompt { get; set; }
        public IFilePickerService FilePicker { get; set; }
        /// <summary>
        /// Assigned only in the constructor and used by the navigation commands and logout.
        /// </summary>
        public readonly IMvxNavigationService NavigationService;

        /// <summary>
        /// Keys for the key data service and the session; the static ones can be read without an
        /// instance, and changing a value leaves data saved under the old key unreachable.
        /// </summary>
        protected string CurrentUserKey = "CurrentUser";
        protected string ImageKey = "Image";
        public static string SelectedLanguageKey = "SelectedLanguage";
        public static string CurrentPositionKey = "CurrentPosition";
        public static string CWShiftsKey = "CWShifts";
        public static string ContractWorkersKey = "ContractWorkers";
        public static string OfficeLatitudeKey = "OfficeLatitude";
        public static string OfficeLongitudeKey = "OfficeLongitude";
        public static string MinWorkingTimeKey = "MinWorkingTime";
        protected string SelectedUserKey = "SelectedUser";
        protected string CurrentOrganizationIdKey = "CurrentOrganizationId";
        protected string CurrentOrganizationKey = "CurrentOrganization";
        public static string CurrentCycleIdKey = "CurrentCycleId";
        public static string PermissionsKey = "Permissions";
        public static string FcmTokenKey = "FcmToken";
        public bool IsFromNotification { get; set; }
        /// <summary>
        /// Static, so it is shared by every view model; DoCheckAppVersionCommand sets it to false
        /// before contacting the server, even when the check then returns early or fails.
        /// </summary>
        public static bool CheckAppVersion = true;

        /// <summary>
        /// Constructor order matters: services are resolved before the user is restored, and the
        /// stored user is copied into the session only when the session holds none.
        /// </summary>
        public BaseViewModel()
        {
            // The navigation service comes from the MvvmCross IoC provider, while the other
            // services come from CurrentResolver.
            NavigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            SecurityDelegate =CurrentResolver.Resolve<ISecurityDelegate>();
            Prompt = CurrentResolver.Resolve<ICalnetroPrompt>();
            FilePicker = CurrentResolver.Resolve<IFilePickerService>();

            // MvvmCross messenger subscriptions live only as long as their token is referenced, so
            // the token is kept in a field for the view model's lifetime.
            _networkStatustoken = Messenger.Subscribe<NetworkStatusChangedMessage>(message =>
            {
            });

            // DisposeImpl detaches this handler, so a subclass that overrides DisposeImpl must
            // call the base to keep the detach.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            // The stored user is copied in only when the session has none, so a user already in
            // the session is not replaced.
            if (Session.Get<UserDto>(CurrentUserKey) == null)
            {
                var user = KeyDataService.Find<UserDto>(CurrentUserKey);
                if (user != null)
                {
                    Session.Add(CurrentUserKey, user);
                }
            }
        }

        private MvxSubscriptionToken _networkStatustoken;
        private bool _isBusy;
        private bool _shouldForceUpdate = false;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }
        /// <summary>
        /// Static and read live from the connectivity plugin each time.
        /// </summary>
        public static bool IsOnline => CrossConnectivity.Current.IsConnected;
        public bool ShouldForceUpdate
        {
            get { return _shouldForceUpdate; }
            set
            {
                _shouldForceUpdate = value;
                RaisePropertyChanged(() => ShouldForceUpdate);
            }
        }
        /// <summary>
        /// The getter reads the key data service, not the session; the setter writes to both, so
        /// the two hold the same user right after a set.
        /// </summary>
        public UserDto CurrentUser
        {
            get
            {
                return KeyDataService.Find<UserDto>(CurrentUserKey);
            }
            set
            {
                KeyDataService.Save<UserDto>(CurrentUserKey, value);
                Session.Add(CurrentUserKey, value);
            }
        }
        /// <summary>
        /// Guid.Empty when no user is stored; each use of CurrentUser here queries the store again.
        /// </summary>
        public Guid CurrentUserId => CurrentUser == null ? Guid.Empty : CurrentUser.Id;
        public string FcmToken
        {
            get
            {
                return KeyDataService.Find<string>(FcmTokenKey);
            }
            set
            {
                KeyDataService.Save<string>(FcmTokenKey, value);
            }
        }

        public OrganizationDto CurrentOrganization
        {
            get
            {
                return KeyDataService.Find<OrganizationDto>(CurrentOrganizationKey);
            }
            set
            {
                KeyDataService.Save<OrganizationDto>(CurrentOrganizationKey, value);
            }
        }

        /// <summary>
        /// Guid.Empty when no organization is stored.
        /// </summary>
        public Guid CurrentOrganizationId
        {
            get
            {
                return CurrentOrganization != null ? CurrentOrganization.Id : Guid.Empty;
            }
        }

        public Guid CurrentCycleId
        {
            get
            {
                return KeyDataService.Find<Guid>(CurrentCycleIdKey);
            }
            set
            {
                KeyDataService.Save<Guid>(CurrentCycleIdKey, value);
            }
        }
        /// <summary>
        /// Among the store-backed properties, only this setter raises PropertyChanged, so bindings
        /// to the others are not told when those values change.
        /// </summary>
        public OrganizationPermissionDto Permissions
        {
            get
            {
                return KeyDataService.Find<OrganizationPermissionDto>(PermissionsKey);
            }
            set
            {
                KeyDataService.Save<OrganizationPermissionDto>(PermissionsKey, value);
                RaisePropertyChanged(() => Permissions);
            }
        }

        /// <summary>
        /// True only when the stored organization's id equals this fixed Guid; with no organization
        /// stored, CurrentOrganizationId is Guid.Empty and the result is false.
        /// </summary>
        public bool IsZENVORA => CurrentOrganizationId == Guid.Parse("1b20c1b8-b786-47b1-9baa-96d0bed90761");

        /// <summary>
        /// Nullable, so an office coordinate can be held as null rather than 0.
        /// </summary>
        public double? OfficeLatitude
        {
            get
            {
                return KeyDataService.Find<double?>(OfficeLatitudeKey);
            }
            set
            {
                KeyDataService.Save<double?>(OfficeLatitudeKey, value);
            }
        }

        public double? OfficeLongitude
        {
            get
            {
                return KeyDataService.Find<double?>(OfficeLongitudeKey);
            }
            set
            {
                KeyDataService.Save<double?>(OfficeLongitudeKey, value);
            }
        }
        public int MinWorkingTime
        {
            get
            {
                return KeyDataService.Find<int>(MinWorkingTimeKey);
            }
            set
            {
                KeyDataService.Save<int>(MinWorkingTimeKey, value);
            }
        }

        public string Title { get; set; }
        private MvxCommand _logoutCommand;
        /// <summary>
        /// The command is created on first read and then reused, so every binding gets the same
        /// instance; the other commands below follow the same pattern.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                _logoutCommand = _logoutCommand ??
                       new MvxCommand(DoLogoutCommand);
                return _logoutCommand;
            }
        }
        /// <summary>
        /// Nothing changes unless the user confirms. On confirmation, the session is cleared, the
        /// local Realm is emptied, the language and push token are kept, and the app moves to
        /// login.
        /// </summary>
        public async void DoLogoutCommand()
        {
            var getSureMessage = TextSource.GetText("msgSureLogout");
            var confirmReult = await CurrentResolver.Resolve<ICalnetroPrompt>().ConfirmAsync(getSureMessage, TextSource.GetText("msgConfirm"), TextSource.GetText("msgYes"), TextSource.GetText("msgNo"));
            if (confirmReult)
            {
                Session.Clear();
                // The token and a cloned language are captured before the Realm is emptied and
                // saved again after it, so they are still in the key data service after logout.
                var getToken = KeyDataService.Find<string>(FcmTokenKey);
                var getSelectedLanguage = MelneTixHelper.Clone(KeyDataService.Find<Language>(SelectedLanguageKey));

                var configUser = new RealmConfiguration() { SchemaVersion = RealmSchemaVersion };
                var currentRealm = Realm.GetInstance(configUser);
                // RemoveAll has to run inside a Write transaction; the instance is disposed once
                // the wipe is done.
                currentRealm.Write(() => { currentRealm.RemoveAll(); });
                currentRealm.Dispose();

                KeyDataService.Save<Language>(SelectedLanguageKey, getSelectedLanguage);
                // Only a non-empty token is written back and unregistered from the server.
                if (!string.IsNullOrEmpty(getToken))
                {
                    KeyDataService.Save<string>(FcmTokenKey, getToken);
                    // The unregister call is started on a worker thread; DeleteFcmToken reports
                    // its own errors.
                    await Task.Run(() => { DeleteFcmToken(getToken); });
                }
                
                // Navigation to login comes last, after the local data has been reset.
                await NavigationService.Navigate<LoginViewModel>();

            }
        }

        /// <summary>
        /// A failure of the server call goes to the exception handler with the connection-error
        /// text and a shown message; it is not passed to the caller.
        /// </summary>
        public async void DeleteFcmToken(string fcmToken)
        {
            try
            {
                var setFcmTokenDto = new FcmTokenDto() { FcmToken = fcmToken };
                await SecurityDelegate.DeleteFcmToken(setFcmTokenDto);

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), true);
            }
        }
        private MvxCommand _notificationCommand;
        public ICommand NotificationCommand
        {
            get
            {
                _notificationCommand = _notificationCommand ??
                       new MvxCommand(DoNotificationCommand);
                return _notificationCommand;
            }
        }
        public async void DoNotificationCommand()
        {
            await NavigationService.Navigate<NotificationViewModel>();
        }

        /// <summary>
        /// Virtual so subclasses can release their own resources; Dispose does nothing but call it.
        /// </summary>
        public virtual void DisposeImpl()
        {
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }
        public void Dispose()
        {
            DisposeImpl();
        }

        void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
        }


        private MvxCommand _backCommand;
        public virtual ICommand BackCommand
        {
            get
            {
                _backCommand = _backCommand ??
                       new MvxCommand(DoBackCommand);
                return _backCommand;
            }
        }

        private async void DoBackCommand()
        {
            await NavigationService.Close(this);
        }

        /// <summary>
        /// Returns null when location permission ends up not granted or geolocation is disabled.
        /// Otherwise it makes up to three attempts. The finally block raises retry after each one:
        /// failures at retry 0 and 1 continue, and the failure at retry 2 is rethrown to the
        /// caller.
        /// </summary>
        public async Task<Position> GetLocation()
        {
            var hasPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (hasPermission != PermissionStatus.Granted)
            {
                var permissionResult = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                // The request returns a map keyed by permission; only the Location status is taken
                // from it.
                hasPermission = permissionResult[Permission.Location];
            }
            if (hasPermission == PermissionStatus.Granted)
            {
                var locator = CrossGeolocator.Current;
                if (!locator.IsGeolocationEnabled)
                {
                    return null;
                }
                // The Geolocator plugin's desired accuracy, in meters.
                locator.DesiredAccuracy = 50;
                int retry = 0;
                while (true)
                {
                    try
                    {
                        // Each attempt waits at most 5 seconds for a fix.
                        return await locator.GetPositionAsync(TimeSpan.FromMilliseconds(5000));
                    }
                    catch (Exception ex)
                    {
                        if (retry >= 2)
                            throw ex;
                        else
                            continue;
                    }
                    finally
                    {
                        retry++;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns true only when the permission ends up granted. While it is denied, the user is
        /// asked again only while promptUntilYes is true. The loop stops at once when the platform
        /// says no rationale should be shown, which returns false. With promptUntilYes false, the
        /// user is asked at most once.
        /// </summary>
        public async Task<bool> RequestPermission(Permission permission, bool promptUntilYes = true)
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            if (status != PermissionStatus.Granted)
            {
                do
                {
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                    status = result[permission];
                    if (status != PermissionStatus.Granted)
                    {
                        var shouldShow = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission);
                        if (!shouldShow)
                        {
                            break;
                        }
                    }
                }
                while (status != PermissionStatus.Granted && promptUntilYes);
            }


            return status == PermissionStatus.Granted;

        }

        public async void ShowFeatureAvailableSoonMessage()
        {
            // A literal English string, not looked up through TextSource.
            var message = "This feature will be available soon"; // NOTRANS
            await Prompt.AlertAsync(message, "", TextSource.GetText("msgOk"));
        }

        private MvxCommand _homeCommand;
        public ICommand HomeCommand
        {
            get
            {
                _homeCommand = _homeCommand ??
                       new MvxCommand(DoHomeCommand);
                return _homeCommand;
            }
        }
        private async void DoHomeCommand()
        {
            await NavigationService.Navigate<EmployeeMainViewModel>();
        }


        /// <summary>
        /// Does nothing when offline. Otherwise it sends the user id with the device info; a server
        /// failure goes to the exception handler rather than to the caller.
        /// </summary>
        public async Task CreateLoginHistory(Guid userId)
        {
            if (!IsOnline)
            {
                return;
            }
            try
            {
                LoginDto dto = new LoginDto();
                dto.User = new UserDto() { Id = userId };
                dto.DeviceInfo =  MelneTixHelper.GetDeviceInfo();

                await SecurityDelegate.CreateLoginHistory(dto);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), true);
            }
        }

        private MvxCommand _checkAppVersionCommand;
        public ICommand CheckAppVersionCommand
        {
            get
            {
                _checkAppVersionCommand = _checkAppVersionCommand ??
                       new MvxCommand(DoCheckAppVersionCommand);

                return _checkAppVersionCommand;
            }
        }
        /// <summary>
        /// Stops without navigating when device info is null, when the response is null, has no
        /// data or is invalid, or when it reports the app is up to date. Otherwise it stores the
        /// version data in the session under "AppVersion" and opens UpdateAppViewModel with the
        /// same data. The clearStack bundle value is "true" when the update is forced and "false"
        /// otherwise.
        /// </summary>
        private async void DoCheckAppVersionCommand()
        {
            CheckAppVersion = false;
            try
            {
                AlneliaDeviceInfoDto deviceInfo = MelneTixHelper.GetDeviceInfo();
                if (deviceInfo is null)
                    return;
                var updates = await SecurityDelegate.CheckAppVersion(deviceInfo);

                if (updates != null && updates.Data != null && updates.IsValid)
                {
                    if (updates.Data.IsUpdateToDate){
                        return;
                    }
                    ShouldForceUpdate = updates.Data.ShouldForceUpdate;
                    Session.Add("AppVersion", updates.Data);

                    string shouldClearStack;
                    if (ShouldForceUpdate) shouldClearStack = "true";
                    else shouldClearStack = "false";

                    var paramDict = new Dictionary<string, object>
                        {
                            {"AppVersion", updates.Data }
                        };
                    var parameters = new MvxBundle(new Dictionary<string, string>
                            {
                                { "clearStack", shouldClearStack }
                            });
                    await NavigationService.Navigate<UpdateAppViewModel, Dictionary<string, object>>(paramDict, parameters);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), true);
            }
        }
    }
    /// <summary>
    /// The interface and abstract method use the concrete Dictionary&lt;string, object&gt;, whatever
    /// TParameter is. Subclasses always receive a string-to-object map.
    /// </summary>
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<Dictionary<string, object>>
    {
        /// <summary>
        /// Receives the dictionary passed at navigation, after the base Prepare has run.
        /// </summary>
        protected abstract void PrepareImpl(Dictionary<string, object> parameters);
        /// <summary>
        /// Implements IMvxViewModel&lt;Dictionary&lt;string, object&gt;&gt;.Prepare, running the
        /// parameterless MvxViewModel preparation before the subclass handles its parameters.
        /// </summary>
        public void Prepare(Dictionary<string, object> parameters)
        {
            base.Prepare();
            this.PrepareImpl(parameters);
        }

        public override Task Initialize()
        {
            return base.Initialize();
        }
    }

    /// <summary>
    /// Variant for view models that receive a TParameter and return a TResult; MvvmCross uses
    /// CloseCompletionSource to hand the result back to the caller that navigated here.
    /// </summary>
    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModel, IMvxViewModel<TParameter, TResult>
    {
        protected abstract void PrepareImpl(TParameter parameters);

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// When the view is finishing and the result task is still pending, the task is cancelled
        /// so that a caller awaiting the result is released.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }
        /// <summary>
        /// The base Prepare runs before PrepareImpl, as in the single-parameter variant.
        /// </summary>
        public void Prepare(TParameter parameter)
        {
            base.Prepare();
            this.PrepareImpl(parameter);
        }

        public override Task Initialize()
        {
            return base.Initialize();
        }
    }
}
