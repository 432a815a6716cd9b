using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Marks a team member absent on the chosen day as a PL or LoP, with the balance of that type.
    /// </summary>
    [Activity(Label = "")]
    public class MarkAbsentView : BaseActivity<MarkAbsentViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.mark_absent_view);
            GetRefs();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The member's leave balance is loaded once, when the screen first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
