using System;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Controls.Common;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.WeakSubscription;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The dashboard inside the employee home. It loads on its first resume and is visible to its
    /// view model (which runs the worked-time counter) only while resumed. The module grid is built
    /// from the loaded module permissions, and the team badge is asked for on every resume. The
    /// check-in or check-out button and the last entry follow each load and mark.
    /// </summary>
    [MvxFragmentPresentation(typeof(EmployeeMainViewModel), Resource.Id.homeFrame)]
    public class HomeView : MvxFragment<HomeViewModel>
    {
        bool _isFirstLoad = true;
        FrameLayout _flModules;
        Button _btnCheckIn, _btnCheckOut;
        TextView _txtWorkedTime, _txtLastCheckIn, _txtLastCheckOut;
        HomeModuleButtonsControl _modules;
        MvxNotifyPropertyChangedEventSubscription _token;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.home_view, null);
            _flModules = view.FindViewById<FrameLayout>(Resource.Id.flModules);
            _btnCheckIn = view.FindViewById<Button>(Resource.Id.btnCheckIn);
            _btnCheckOut = view.FindViewById<Button>(Resource.Id.btnCheckOut);
            _txtWorkedTime = view.FindViewById<TextView>(Resource.Id.txtWorkedTime);
            _txtLastCheckIn = view.FindViewById<TextView>(Resource.Id.txtLastCheckIn);
            _txtLastCheckOut = view.FindViewById<TextView>(Resource.Id.txtLastCheckOut);
            _btnCheckIn.Click += (s, e) => ViewModel.MarkAttendanceCommand.Execute(AttendanceType.CheckIn);
            _btnCheckOut.Click += (s, e) => ViewModel.MarkAttendanceCommand.Execute(AttendanceType.CheckOut);
            // The token is kept in a field so that the weak subscription stays alive.
            _token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);
            return view;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HomeViewModel.ModulePermissions))
            {
                _flModules.RemoveAllViews();
                _modules = new HomeModuleButtonsControl(Activity, ViewModel.ModulePermissions, ViewModel);
                _flModules.AddView(_modules);
            }
            // Only a manager's grid has the team button and its badge.
            if (_modules?.TeamButtonCount != null && (e.PropertyName == nameof(HomeViewModel.ModulePermissions) || e.PropertyName == nameof(HomeViewModel.RequestCount)))
            {
                _modules.TeamButtonCount.Text = ViewModel.RequestCount.ToString();
                _modules.TeamButtonCount.Visibility = ViewModel.RequestCount == 0 ? ViewStates.Gone : ViewStates.Visible;
            }
            // LastEntry changes with no notice of its own; HomeData is raised after each load and mark
            // (and on each resume, loaded or not).
            if (e.PropertyName == nameof(HomeViewModel.HomeData) && ViewModel.HomeData != null)
            {
                var entry = ViewModel.LastEntry;
                var checkedIn = entry != null && !entry.CheckOutTime.HasValue;
                _btnCheckIn.Visibility = checkedIn ? ViewStates.Gone : ViewStates.Visible;
                _btnCheckOut.Visibility = checkedIn ? ViewStates.Visible : ViewStates.Gone;
                _txtLastCheckIn.Text = entry?.CheckInTime?.ToLocalTime().ToString("dd MMM yyyy hh:mm tt");
                _txtLastCheckOut.Text = entry?.CheckOutTime?.ToLocalTime().ToString("dd MMM yyyy hh:mm tt");
            }
            // TotalTime is in seconds, and the timer moves it from a thread-pool thread.
            if (e.PropertyName == nameof(HomeViewModel.TotalTime))
            {
                Activity?.RunOnUiThread(() => _txtWorkedTime.Text = TimeSpan.FromSeconds(ViewModel.TotalTime).ToString(@"hh\:mm"));
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.IsVisible = true;
            ViewModel.GetRequestCommand.Execute(null);
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(false);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.IsVisible = false;
        }
    }
}
