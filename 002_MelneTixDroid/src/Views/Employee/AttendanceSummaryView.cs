using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The attendance section's tab of the user's summary: last and average times, and the
    /// regularizations left this month.
    /// </summary>
    [MvxFragmentPresentation(typeof(AttendanceMainViewModel), Resource.Id.tabFrame)]
    public class AttendanceSummaryView : LoadOnceFragment<AttendanceSummaryViewModel>
    {
        public AttendanceSummaryView() : base(Resource.Layout.attendance_summary_view, vm => vm.LoadCommand, true)
        {
        }
    }
}
