using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Contractor
{
    /// <summary>
    /// The new contract worker's profile form, with a gender and a shift to choose.
    /// </summary>
    [Activity(Label = "")]
    public class ContractWorkerFormView : BaseActivity<ContractWorkerFormViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.contract_worker_form_view);
            GetRefs();
            // The view model takes the chosen gender as its text.
            FindViewById<Spinner>(Resource.Id.spnGender).ItemSelected += (s, e) => ViewModel.GenderSelectedCommand.Execute(ViewModel.Genders[e.Position]);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The shifts are loaded once, when the form first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(null);
            }
        }
    }
}
