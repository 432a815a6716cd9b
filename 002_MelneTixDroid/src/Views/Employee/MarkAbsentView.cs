using Android.App;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Marks a team member absent on the chosen day as a PL or LoP, with the balance of that type.
    /// </summary>
    [Activity(Label = "")]
    public class MarkAbsentView : LoadOnceActivity<MarkAbsentViewModel>
    {
        public MarkAbsentView() : base(Resource.Layout.mark_absent_view, vm => vm.LoadCommand, true)
        {
        }
    }
}
