using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Attendance section: the section title over its tabs of logs, summary, calendar and
    /// regularization requests.
    /// </summary>
    [Activity(Label = "")]
    public class AttendanceMainView : BaseActivity<AttendanceMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.attendance_main_view);
            GetRefs();
            FindViewById<Button>(Resource.Id.btnTabLogs).Click += (s, e) => ViewModel.NavigationService.Navigate<AttendanceLogsViewModel>();
            FindViewById<Button>(Resource.Id.btnTabSummary).Click += (s, e) => ViewModel.NavigationService.Navigate<AttendanceSummaryViewModel>();
            FindViewById<Button>(Resource.Id.btnTabCalendar).Click += (s, e) => ViewModel.NavigationService.Navigate<CalendarViewModel>();
            FindViewById<Button>(Resource.Id.btnTabRegularizations).Click += (s, e) => ViewModel.NavigationService.Navigate<RegularizationRequestViewModel>();
            // A re-created activity gets its tab back, so the first one is shown only on the first create.
            if (bundle == null)
            {
                ViewModel.NavigationService.Navigate<AttendanceLogsViewModel>();
            }
        }
    }
}
