using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The attendance section's tab of the user's logs of the cycle; a tap on a log asks to
    /// regularize that day.
    /// </summary>
    [MvxFragmentPresentation(typeof(AttendanceMainViewModel), Resource.Id.tabFrame)]
    public class AttendanceLogsView : LoadOnceFragment<AttendanceLogsViewModel>
    {
        public AttendanceLogsView() : base(Resource.Layout.attendance_logs_view, vm => vm.LoadCommand, true)
        {
        }
    }
}
