using Android.OS;
using Android.Views;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The attendance section's tab of the user's logs of the cycle; a tap on a log's Regularize
    /// asks to regularize that day.
    /// </summary>
    [MvxFragmentPresentation(typeof(AttendanceMainViewModel), Resource.Id.tabFrame)]
    public class AttendanceLogsView : LoadOnceFragment<AttendanceLogsViewModel>
    {
        public AttendanceLogsView() : base(Resource.Layout.attendance_logs_view, vm => vm.LoadCommand, true)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvLogs).Adapter = new RowCommandsAdapter(BindingContext, (Resource.Id.txtRegularize, ViewModel.RegularizeCommand));
            return view;
        }
    }
}
