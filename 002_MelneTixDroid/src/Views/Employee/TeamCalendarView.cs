using Android.App;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The team calendar: the cycle's events, and who of the team is on leave on the chosen date.
    /// </summary>
    [Activity(Label = "")]
    public class TeamCalendarView : LoadOnceActivity<TeamCalendarViewModel>
    {
        public TeamCalendarView() : base(Resource.Layout.team_calendar_view, vm => vm.LoadCommand)
        {
        }
    }
}
