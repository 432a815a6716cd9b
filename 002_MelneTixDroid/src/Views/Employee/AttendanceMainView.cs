/*
 * The attendance section's activity shows its layout through LoadOnceActivity and runs no load
 * command. On create it wires four tab buttons, and each one navigates to a tab's view model,
 * which is presented in the tab frame.
 */
using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Attendance section: the section title over its tabs of logs, summary, calendar and
    /// regularization requests.
    /// </summary>
    [Activity(Label = "")]
    public class AttendanceMainView : LoadOnceActivity<AttendanceMainViewModel>
    {
        public AttendanceMainView() : base(Resource.Layout.attendance_main_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The order matters: ShowTabs opens the first entry, the logs tab, on a fresh create.
            ShowTabs(bundle,
                (Resource.Id.btnTabLogs, () => ViewModel.NavigationService.Navigate<AttendanceLogsViewModel>()),
                (Resource.Id.btnTabSummary, () => ViewModel.NavigationService.Navigate<AttendanceSummaryViewModel>()),
                (Resource.Id.btnTabCalendar, () => ViewModel.NavigationService.Navigate<CalendarViewModel>()),
                (Resource.Id.btnTabRegularizations, () => ViewModel.NavigationService.Navigate<RegularizationRequestViewModel>()));
        }
    }
}
