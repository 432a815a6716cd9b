/*
 * A tab of the attendance section shows its layout and runs LoadCommand once, on its first resume.
 * It also gives the events list an UpcomingEventAdapter.
 */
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
    /// The attendance section's tab of the company calendar's upcoming holidays and events.
    /// </summary>
    [MvxFragmentPresentation(typeof(AttendanceMainViewModel), Resource.Id.tabFrame)]
    public class CalendarView : LoadOnceFragment<CalendarViewModel>
    {
        /// <summary>
        /// No parameter is given here, so LoadCommand runs with null, unlike the logs and summary
        /// tabs, which pass true.
        /// </summary>
        public CalendarView() : base(Resource.Layout.calendar_view, vm => vm.LoadCommand)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Set after the base binding inflate, so the binding context and the view model are
            // already in place.
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvEvents).Adapter = new UpcomingEventAdapter(BindingContext, ViewModel, Activity);
            return view;
        }
    }
}
