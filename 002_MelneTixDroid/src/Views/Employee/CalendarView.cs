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
    public class CalendarView : TabFragment<CalendarViewModel>
    {
        protected override int LayoutId => Resource.Layout.calendar_view;

        protected override void GetRefs(View view)
        {
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvEvents).Adapter = new UpcomingEventAdapter(BindingContext, ViewModel, Activity);
        }

        protected override void Load() => ViewModel.LoadCommand.Execute(null);
    }
}
