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
    public class ContractWorkerFormView : LoadOnceActivity<ContractWorkerFormViewModel>
    {
        public ContractWorkerFormView() : base(Resource.Layout.contract_worker_form_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The view model takes the chosen gender as its text.
            FindViewById<Spinner>(Resource.Id.spnGender).ItemSelected += (s, e) => ViewModel.GenderSelectedCommand.Execute(ViewModel.Genders[e.Position]);
        }
    }
}
