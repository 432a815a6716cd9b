/*
 * Drives the employee home screen: it loads the home data, tracks today's worked seconds with a
 * one-minute timer, and marks check-in and check-out. It also counts pending team requests for
 * managers and navigates to feature pages. DoLoadCommand and DoMarkAttendanceCommand both refresh
 * LastEntry and HomeData, then call UpdateTimer, which recomputes TotalTime from them and starts
 * or stops the timer. Messenger messages and the IsVisible setter trigger request-count reloads
 * and RefreshIfRequired, which reloads only when an hour has passed since the last successful
 * load. Face-recognition attendance goes through TakePicture and CaptureImageForFR before the
 * entry is sent, and DisposeImpl releases the subscriptions and the timer.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.FilePicker;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.Location;
using MelneTix.Core.Organization;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Core.ViewModels.Employee.Users;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Xamarin.Essentials;

namespace MelneTix.Core.ViewModels.Employee
{
    public class HomeViewModel : BaseViewModel
    {
        #region Member Fields

        /// <summary>
        /// Each command field is created on the first read of its matching property and then
        /// reused, so bindings get the same instance on every read.
        /// </summary>
        private MvxCommand _usersCommand;
        private MvxCommand _attendanceCommand;
        private MvxCommand _leavesCommand;
        private MvxCommand _expensesCommand;
        private MvxCommand _dailyTaskCommand;
        private MvxCommand _salesCommand;
        private MvxCommand _invoiceCommand;
        private MvxCommand _refreshTimerCommand;
        private MvxCommand _vehiclesCommand;
        private MvxCommand _buyersCommand;
        private MvxCommand _salesReportCommand;
        private MvxCommand _teamRequestsCommand;
        private MvxCommand _getRequestCommand;
        private MvxCommand<AttendanceType> _markAttendanceCommand;
        /// <summary>
        /// Its bool parameter becomes the isRetry argument of DoLoadCommand.
        /// </summary>
        private MvxCommand<bool> _loadCommand;

        /// <summary>
        /// Cleared after the first load that has a known user, so the login history is written once
        /// per instance.
        /// </summary>
        private bool IsFirstLoad { get; set; } = true;
        private MvxSubscriptionToken _getRequestToken;
        private MvxSubscriptionToken _refreshHomeDataToken;
        /// <summary>
        /// Updated only after a successful load. Because it starts at construction time,
        /// RefreshIfRequired does not reload until an hour after construction or after the last
        /// successful load.
        /// </summary>
        private DateTime LastRefreshTime { get; set; } = DateTime.Now;
        private EmployeeHomeDto _homeData;
        /// <summary>
        /// Worked seconds for today; between recomputations by UpdateTimer, the timer adds 60 every
        /// minute.
        /// </summary>
        private double _totalTime;
        private int _requestCount;
        private bool _showErrorLayout;
        /// <summary>
        /// Temporary buffer for a capture in TakePicture, cleared once the bytes are moved into
        /// Image.
        /// </summary>
        private byte[] _picture;
        private string _extension;
        private ImageDto _image;
        private List<OrganizationPermissionDto> _organizationPermissions;
        private List<UserPermissionDto> _userPermissions;
        private List<Guid> _modulePermissions;
        private bool _isRefreshing;
        private bool _isVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// The timer fires every 60000 ms and repeats because AutoReset is true, but it is not
        /// started here; UpdateTimer and DoRefreshTimerCommand start it. Adding a fixed 60 keeps
        /// the shown count moving between recomputations, which rebuild TotalTime from the real
        /// check-in time.
        /// </summary>
        public HomeViewModel(IAttendanceDelegate attendanceDelegate, ILocationService locationService)
        {
            AttendanceDelegate = attendanceDelegate;
            LocationService = locationService;
            Timer = new Timer(60000);
            Timer.AutoReset = true;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so TotalTime and its
            // change notification are set off the UI thread.
            Timer.Elapsed += (sender, e) =>
            {
                TotalTime = TotalTime + 60;
            };
            // The tokens are kept in fields because an MvvmCross subscription lasts only as long
            // as its token; DisposeImpl disposes them.
            _getRequestToken = Messenger.Subscribe<ReloadRequestCountMessage>((message) =>
            {
                DoGetRequestCommand();
            });
            _refreshHomeDataToken = Messenger.Subscribe<RefreshHomeDataMessage>((message) =>
            {
                RefreshIfRequired();
            });
        }

        #endregion
        #region Properties

        private IAttendanceDelegate AttendanceDelegate { get; set; }
        private ILocationService LocationService { get; set; }
        public Timer Timer { get; set; }

        public EmployeeHomeDto HomeData
        {
            get => _homeData;
            set
            {
                _homeData = value;
                RaisePropertyChanged(() => HomeData);
            }
        }
        public double TotalTime
        {
            get => _totalTime;
            set
            {
                _totalTime = value;
                RaisePropertyChanged(() => TotalTime);
            }
        }
        /// <summary>
        /// Plain property with no change notification, set from the load and attendance results.
        /// </summary>
        public bool HasPunchedInToday { get; set; }
        public int RequestCount
        {
            get => _requestCount;
            set
            {
                _requestCount = value;
                RaisePropertyChanged(() => RequestCount);
            }
        }
        public bool ShowErrorLayout
        {
            get => _showErrorLayout;
            set
            {
                _showErrorLayout = value;
                RaisePropertyChanged(() => ShowErrorLayout);
            }
        }
        /// <summary>
        /// Last attendance record from the server. A null CheckOutTime means the user is still
        /// checked in, which is what UpdateTimer uses to keep counting. Setting it raises no
        /// notification; the view learns of changes through the HomeData notification.
        /// </summary>
        public AttendanceEntryDto LastEntry { get; set; }

        /// <summary>
        /// Raises change notification only for non-null values, so clearing Picture after a capture
        /// does not notify the view.
        /// </summary>
        public byte[] Picture
        {
            get => _picture;
            set
            {
                _picture = value;
                if (_picture != null)
                {
                    RaisePropertyChanged(() => Picture);
                }
            }
        }

        public string Extension
        {
            get => _extension;
            set
            {
                _extension = value;
                RaisePropertyChanged(() => Extension);
            }
        }

        public ImageDto Image
        {
            get => _image;
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public List<OrganizationPermissionDto> OrganizationPermissions
        {
            get => _organizationPermissions;
            set
            {
                _organizationPermissions = value;
                RaisePropertyChanged(() => OrganizationPermissions);
            }
        }

        public List<UserPermissionDto> UserPermissions
        {
            get => _userPermissions;
            set
            {
                _userPermissions = value;
                RaisePropertyChanged(() => UserPermissions);
            }
        }

        public List<Guid> ModulePermissions
        {
            get => _modulePermissions;
            set
            {
                _modulePermissions = value;
                RaisePropertyChanged(() => ModulePermissions);
            }
        }
        /// <summary>
        /// Returns true only when a photo was taken and stored in Image. A denied permission, a
        /// cancelled picker, empty bytes or an exception return false and leave the previous Image
        /// in place.
        /// </summary>
        public async Task<bool> TakePicture()
        {
            var hasPermission = await PermissionHelper.CheckCameraPermissionAsync();

            if (!hasPermission)
            {
                await Prompt.AlertAsync("Please grant camera permission from privacy settings to take pictures for Contract Worker.", "", "OK");
                return false;
            }

            var result = await FilePicker.TakeImage(true, maxWidhtHeight: 1280);
            if (result != null)
            {
                Picture = result.Bytes;
                Extension = result.Extension;

                // A result without bytes counts as a failed capture; Extension is reset so a stale
                // value is not reused.
                if(Picture == null)
                {
                    result = null;
                    Extension = null;
                    return false;
                }


                try
                {
                    var fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Extension;
                    // The file name is the local time as 14 digits, from year to second, followed
                    // by the picker's extension.
                    Image = new ImageDto
                    {
                        Bytes = Picture,
                        FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Extension,
                        Extension = Extension

                    };
                    // Once Image holds the bytes, the temporary Picture and Extension are cleared;
                    // Image keeps the capture for CaptureImageForFR.
                    result = null;
                    Picture = null;
                    Extension = null;
                    return true;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
                }

            }
            return false;
        }

        /// <summary>
        /// Runs TakePicture and wraps the captured bytes, with the current user and organization
        /// ids as strings, for face verification. A null result means there is no usable image, and
        /// DoMarkAttendanceCommand then abandons the attendance.
        /// </summary>
        public async Task<VerifyUserRequestDto> CaptureImageForFR()
        {
            var isCaptured = await TakePicture();

            if (!isCaptured || Image == null)
            {
                return null;
            }

            return new VerifyUserRequestDto
            {
                Bytes = Image.Bytes,
                UserId = CurrentUserId.ToString(),
                OrganizationId = CurrentOrganizationId.ToString(),
            };
        }
        #endregion
        #region Attendance

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }
        /// <summary>
        /// Raises no change notification of its own. Setting it calls RefreshIfRequired, so
        /// becoming visible restarts the timer and may reload, and becoming hidden stops the timer.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                RefreshIfRequired();
            }
        }

        /// <summary>
        /// A new command is built on each read. It runs DoLoadCommand on a thread-pool task and
        /// does not wait for it.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                    IsRefreshing = false;

                });
            }
        }
        /// <summary>
        /// Passes isRetry as true, so a failed retry hands false to HandleException's notify
        /// argument.
        /// </summary>
        public ICommand RetryCommand
        {
            get
            {
                return new MvxCommand(() =>
                {

                    Task.Run(() =>
                    {
                        DoLoadCommand(true);
                    });
                });
            }
        }

        /// <summary>
        /// Only an FR-mode failure that carries a VerifyResult gets the invalid-image text. Every
        /// other failure, including FR with no VerifyResult, gets the connection-error text. For
        /// example, mode FR with a non-null VerifyResult yields msgInvalidImage, while mode None
        /// yields msgConnectionError.
        /// </summary>
        private string GetAttendanceErrorMessage(AttendanceResultDto data, AttendanceMode mode)
        {
            var errorMessage = TextSource.GetText("msgConnectionError");

            if (mode == AttendanceMode.FR)
            {
                var verifyResult = data.VerifyResult;
                if (verifyResult != null)
                {
                    errorMessage = TextSource.GetText("msgInvalidImage");
                }
                else
                {
                    errorMessage = TextSource.GetText("msgConnectionError");
                }
            }
            else
            {
                errorMessage = TextSource.GetText("msgConnectionError");
            }

            return errorMessage;
        }

        #endregion
        #region UIButton Commands
        public ICommand UsersCommand
        {
            get
            {
                _usersCommand = _usersCommand ?? new MvxCommand(DoUsersCommand);
                return _usersCommand;
            }
        }

        async void DoUsersCommand()
        {
            await NavigationService.Navigate<UserListViewModel>();
        }

        public ICommand AttendanceCommand
        {
            get
            {
                _attendanceCommand = _attendanceCommand ?? new MvxCommand(DoAttendanceCommand);
                return _attendanceCommand;
            }
        }

        async void DoAttendanceCommand()
        {
            await NavigationService.Navigate<AttendanceMainViewModel>();
        }

        public ICommand LeavesCommand
        {
            get
            {
                _leavesCommand = _leavesCommand ?? new MvxCommand(DoLeavesCommand);
                return _leavesCommand;
            }
        }

        async void DoLeavesCommand()
        {
            // A ManagerId of Guid.Empty means no manager is assigned, so an alert is shown and the
            // leave pages are not opened.
            if (CurrentUser.ManagerId == Guid.Empty)
            {
                Prompt.Alert("You cannot request for a leave as don't have a manager assigned to you");
                return;
            }
            await NavigationService.Navigate<LeavesMainViewModel>();

        }

        public ICommand ExpensesCommand
        {
            get
            {
                _expensesCommand = _expensesCommand ?? new MvxCommand(DoExpensesCommand);
                return _expensesCommand;
            }
        }

        async void DoExpensesCommand()
        {
            await NavigationService.Navigate<ExpensesMainViewModel>();
        }

        public ICommand DailyTaskCommand
        {
            get
            {
                _dailyTaskCommand = _dailyTaskCommand ?? new MvxCommand(DoDailyTaskCommand);
                return _dailyTaskCommand;
            }
        }

        async void DoDailyTaskCommand()
        {
            await NavigationService.Navigate<TasksViewModel>();
        }

        public ICommand SalesCommand
        {
            get
            {
                _salesCommand = _salesCommand ?? new MvxCommand(DoSalesCommand);
                return _salesCommand;
            }
        }

        async void DoSalesCommand()
        {
            await NavigationService.Navigate<SalesViewModel>();
        }

        public ICommand InvoiceCommand
        {
            get
            {
                _invoiceCommand = _invoiceCommand ?? new MvxCommand(DoInvoiceCommand);
                return _invoiceCommand;
            }
        }

        async void DoInvoiceCommand()
        {
            await NavigationService.Navigate<SalesInvoiceListViewModel>();
        }

        public ICommand RefreshTimerCommand
        {
            get
            {
                _refreshTimerCommand = _refreshTimerCommand ?? new MvxCommand(DoRefreshTimerCommand);
                return _refreshTimerCommand;
            }
        }

        public ICommand VehiclesCommand
        {
            get
            {
                _vehiclesCommand = _vehiclesCommand ?? new MvxCommand(DoVehiclesCommand);
                return _vehiclesCommand;
            }
        }

        async void DoVehiclesCommand()
        {
            await NavigationService.Navigate<VehiclesViewModel>();
        }

        public ICommand BuyersCommand
        {
            get
            {
                _buyersCommand = _buyersCommand ?? new MvxCommand(DoBuyersCommand);
                return _buyersCommand;
            }
        }

        async void DoBuyersCommand()
        {
            await NavigationService.Navigate<BuyersViewModel>();
        }

        public ICommand SalesReportCommand
        {
            get
            {
                _salesReportCommand = _salesReportCommand ?? new MvxCommand(DoSalesReportCommand);
                return _salesReportCommand;
            }
        }

        async void DoSalesReportCommand()
        {
            await NavigationService.Navigate<SalesReportViewModel>();
        }

        /// <summary>
        /// Sets TotalTime to the day's total plus the seconds since the last check-in, so repeated
        /// calls give the same count.
        /// </summary>
        void DoRefreshTimerCommand()
        {
            // Unlike UpdateTimer, this keys on AttendanceType being CheckIn rather than on a
            // missing check-out time, and it does not look at IsVisible. Example: a TotalDuration
            // of 3600 and a check-in 900 seconds ago give a TotalTime of 4500.
            if (LastEntry != null && LastEntry.AttendanceType == AttendanceType.CheckIn)
            {
                var seconds = (DateTime.UtcNow - LastEntry.CheckInTime.Value).TotalSeconds;
                TotalTime = HomeData.TotalDuration + seconds;
                Timer.Start();
            }
        }

        public ICommand TeamRequestsCommand
        {
            get
            {
                _teamRequestsCommand = _teamRequestsCommand ?? new MvxCommand(DoTeamRequestsCommand);
                return _teamRequestsCommand;
            }
        }

        async void DoTeamRequestsCommand()
        {
            await NavigationService.Navigate<TeamRequestsViewModel>();
        }
        #endregion
        #region Get Request

        public ICommand GetRequestCommand
        {
            get
            {
                _getRequestCommand = _getRequestCommand ?? new MvxCommand(DoGetRequestCommand);
                return _getRequestCommand;
            }
        }

        /// <summary>
        /// Runs the count on a thread-pool task so callers, including the messenger handler, return
        /// at once.
        /// </summary>
        public void DoGetRequestCommand()
        {
            Task.Run(() =>
            {
                GetRequestCount();
            });
        }

        /// <summary>
        /// Non-managers return early and leave RequestCount unchanged; an invalid result also keeps
        /// the old count.
        /// </summary>
        async void GetRequestCount()
        {
            if (!CurrentUser.IsManager)
            {
                return;
            }

            try
            {
                var search = new UserSearchDto
                {
                    UserId = CurrentUserId,
                    CycleId = CurrentCycleId
                };

                var countResult = await AttendanceDelegate.GetTeamRequestsCount(search);

                if (countResult.IsValid)
                {
                    // The badge total is the sum of the three pending kinds; for example, 2
                    // leaves, 1 regularization and 3 expenses give 6.
                    RequestCount = countResult.Data.LeavesCount + countResult.Data.RegularizationCount + countResult.Data.ExpensesCount;
                }
            }
            catch (Exception e)
            {
                // Exceptions are handled here because an async void method cannot pass them back
                // to its caller.
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), true);
            }

        }
        #endregion
        #region Timer
        /// <summary>
        /// UpdateTimer runs first so a hidden view has its timer stopped before the early return.
        /// When visible, HomeData is announced again so bound time values redraw. A full load runs
        /// only when at least an hour has passed since LastRefreshTime: a last load at 10:00 and a
        /// call at 11:00 reloads, while a call at 10:59 does not.
        /// </summary>
        public void RefreshIfRequired()
        {
            UpdateTimer();

            if (!IsVisible)
            {
                return;
            }

            RaisePropertyChanged(() => HomeData);

            var timeFrame = new TimeSpan(1, 00, 00);

            if (DateTime.Now - LastRefreshTime >= timeFrame)
            {
                DoLoadCommand();
            }
        }

        /// <summary>
        /// Rebuilds TotalTime in seconds from HomeData.TotalDuration and LastEntry instead of
        /// relying on the value the timer has accumulated. The timer is stopped first and restarted
        /// only when the view is visible and the last entry has no check-out time, so after this
        /// call it runs only while visible and checked in.
        /// </summary>
        public void UpdateTimer()
        {
            Timer.Stop();
            if (!IsVisible)
            {
                return;
            }
            var totalDuration = 0;

            // The day's total is taken as zero when there is no entry, or when the last entry is a
            // completed one whose UTC check-in date is before today, so yesterday's hours are not
            // carried into today. In every other case HomeData must be set, because its
            // TotalDuration is read.
            if (LastEntry == null || (LastEntry.CheckOutTime.HasValue && LastEntry.CheckInTime.Value.Date < DateTime.UtcNow.Date))
            {
                totalDuration = 0;
            }
            else
            {
                totalDuration = HomeData.TotalDuration;
            }

            // An open entry adds the live seconds since check-in; for example, a TotalDuration of
            // 3600 and a check-in 1800 seconds ago give 5400. The int cast drops fractions of a
            // second.
            if (LastEntry != null && !LastEntry.CheckOutTime.HasValue)
            {
                var seconds = (int)(DateTime.UtcNow - LastEntry.CheckInTime.Value).TotalSeconds;
                TotalTime = totalDuration + seconds;
            }
            else
            {
                TotalTime = totalDuration;
            }

            if (LastEntry != null && !LastEntry.CheckOutTime.HasValue)
            {
                Timer.Start();
            }
        }

        #endregion
        #region Mark Attendance
        public ICommand MarkAttendanceCommand
        {
            get
            {
                _markAttendanceCommand = _markAttendanceCommand ?? new MvxCommand<AttendanceType>(DoMarkAttendanceCommand);
                return _markAttendanceCommand;
            }
        }

        /// <summary>
        /// The location-services check and the optional face capture happen before the busy
        /// indicator is published, so cancelling either leaves no indicator to clear. After that
        /// point, every exit path, including a denied location permission, publishes IsActive as
        /// false.
        /// </summary>
        async void DoMarkAttendanceCommand(AttendanceType type)
        {
            if (CurrentOrganization.Permissions != null && CurrentOrganization.Permissions.UseLocationForAttendance)
            {
                if (!LocationService.IsLocationServicesEnabled)
                {
                    var message = TextSource.GetText("msgEnableLocation");
                    Prompt.Alert(message, () =>
                    {
                        LocationService.NavigateToSettingPage();
                    });
                    return;
                }
            }
            // CheckInTime is set to the current UTC time for both check-in and check-out; the
            // location fields are filled by type further down.
            var entry = new AttendanceEntryDto
            {
                User = CurrentUser,
                AttendanceMode = AttendanceMode.None,
                AttendanceType = type,
                CreatedBy = CurrentUser,
                CheckInTime = DateTime.UtcNow,
                OrganizationId = CurrentOrganizationId,
                CycleId = CurrentCycleId
            };

            if (type == AttendanceType.CheckOut)
            {
                // A check-out points at the open record through LastEntry.Id; when there is no
                // LastEntry, Guid.Empty is sent.
                entry.Id = LastEntry != null ? LastEntry.Id : Guid.Empty;
            }

            if (CurrentOrganization.Permissions != null && CurrentOrganization.Permissions.AllowFRBasedAttendance)
            {
                var request = await CaptureImageForFR();

                // A null request means no picture was taken, so the attendance is abandoned before
                // anything is sent.
                if (request == null)
                {
                    return;
                }

                entry.AttendanceMode = AttendanceMode.FR;
                entry.VerifyRequest = request;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                if (CurrentOrganization.Permissions != null && CurrentOrganization.Permissions.UseLocationForAttendance)
                {
                    var permission = await PermissionHelper.CheckLocationPermissionAsync();

                    if (!permission)
                    {
                        await Prompt.AlertAsync(TextSource.GetText("msgLocationPermissionDenied"), "", "OK");
                        Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
                        return;
                    }
                    var location = await LocationService.GetCurrentLocation();

                    // If no location comes back, the entry is sent without coordinates, address or
                    // distance.
                    if (location != null)
                    {
                        var address = await LocationService.GetAddress(location);

                        if (type == AttendanceType.CheckIn)
                        {
                            entry.CheckInLatitude = location.Latitude;
                            entry.CheckInLongitude = location.Longitude;
                            entry.CheckInAddress = address;
                        }
                        else
                        {
                            entry.CheckOutLatitude = location.Latitude;
                            entry.CheckOutLongitude = location.Longitude;
                            entry.CheckOutAddress = address;
                        }

                        if(OfficeLatitude != null && OfficeLongitude != null)
                        {
                            var officeLocation = new Xamarin.Essentials.Location((double)OfficeLatitude,(double)OfficeLongitude);
                            var currentLocation = new Xamarin.Essentials.Location(location.Latitude, location.Longitude);
                            // CalculateDistance returns kilometres, while DistanceFromOffice is
                            // stored in metres; for example, 0.25 km becomes 250. Without office
                            // coordinates the distance is recorded as 0.
                            var distanceInKm = Xamarin.Essentials.Location.CalculateDistance(officeLocation,currentLocation, DistanceUnits.Kilometers);
                            entry.DistanceFromOffice = distanceInKm * 1000;
                        }
                        else
                        {
                            entry.DistanceFromOffice = 0;
                        }
                    }
                }
                var markResult = await AttendanceDelegate.MarkAttendance(entry);
                if (markResult.IsValid)
                {
                    // The server's LastEntry and TotalDuration replace the local state.
                    // UpdateTimer then recomputes TotalTime from them, restarting the timer after
                    // a check-in and leaving it stopped after a check-out.
                    HasPunchedInToday = markResult.Data.HasPunchedInToday;
                    LastEntry = markResult.Data.LastEntry;
                    HomeData.TotalDuration = markResult.Data.TotalDuration;

                    await RaisePropertyChanged(() => HomeData);

                    UpdateTimer();
                    ShowErrorLayout = false;
                }
                else
                {
                    var attendanceErrorMessage = GetAttendanceErrorMessage(markResult.Data, entry.AttendanceMode);
                    await Prompt.AlertAsync(attendanceErrorMessage, "", "OK");
                    ShowErrorLayout = true;
                }
            }
            catch (Exception e)
            {
                // The serialized entry is attached to the exception data so the handler receives
                // the failed request.
                e.Data.Add("Request", JsonConvert.SerializeObject(entry));
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish<BackgroundActivityMessage>(new BackgroundActivityMessage(this) { IsActive = false });
        }

        #endregion

        #region Load Command Load

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Publishes the busy indicator, fetches the home data, then updates organization,
        /// permissions, user, cycle, LastEntry and the timer from it. Success clears the error
        /// layout and records LastRefreshTime. An invalid result or an exception shows the error
        /// layout and keeps the old LastRefreshTime, so RefreshIfRequired will try again.
        /// </summary>
        public async void DoLoadCommand(bool isRetry = false)
        {
            if (IsFirstLoad && CurrentUser != null && CurrentUser.Id != Guid.Empty)
            {
                // The login history is written on a thread-pool task that is not awaited, so the
                // load does not wait for it.
                Task.Run(() =>
                {
                    return CreateLoginHistory(CurrentUser.Id);
                });
                IsFirstLoad = false;
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            var search = new HomeSearchDto();

            try
            {
                search.UserId = CurrentUser.Id;
                search.OrganizationId = CurrentOrganizationId;
                search.FcmToken = FcmToken;

                var employeeResult = await AttendanceDelegate.GetEmployeeHomeData(search);

                if (employeeResult.IsValid)
                {
                    // The backing field is written instead of HomeData, so the single change
                    // notification raised at the end announces the fully updated state.
                    _homeData = employeeResult.Data;

                    if (HomeData != null && HomeData.Organization != null)
                    {
                        CurrentOrganization = HomeData.Organization;

                        Permissions = CurrentOrganization.Permissions;

                        if (HomeData.Permissions != null)
                        {
                            // The module ids shown on home are the ids of the permissions whose
                            // IsHome flag is set.
                            ModulePermissions = HomeData.Permissions.Where(x => x.IsHome).Select(x => x.Id).ToList();
                        }
                    }

                    if (HomeData != null && HomeData.User != null)
                    {
                        CurrentUser = HomeData.User;
                        CurrentCycleId = HomeData.User.CurrentCycleId;
                    }

                    HasPunchedInToday = employeeResult.Data.HasPunchedInToday;
                    LastEntry = _homeData.LastEntry;

                    UpdateTimer();

                    ShowErrorLayout = false;
                    LastRefreshTime = DateTime.Now;
                    await RaisePropertyChanged(() => HomeData);
                }
                else
                {
                    ShowErrorLayout = true;
                }
            }
            catch (Exception e)
            {
                e.Data.Add("Request", JsonConvert.SerializeObject(search));
                ShowErrorLayout = true;
                // A failed retry passes false as the notify flag, while a normal load passes true.
                var isNotify = !isRetry;
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), isNotify);
            }

            Messenger.Publish<BackgroundActivityMessage>(new BackgroundActivityMessage(this) { IsActive = false });

        }

        #endregion
        #region Dispose
        /// <summary>
        /// Disposing the tokens ends both messenger subscriptions so messages no longer reach this
        /// instance; the timer is then released before the base cleanup runs.
        /// </summary>
        public override void DisposeImpl()
        {
            _getRequestToken?.Dispose();
            _refreshHomeDataToken?.Dispose();
            Timer.Dispose();
            base.DisposeImpl();
        }
        #endregion
    }
}
