using Android.App;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Contractor
{
    /// <summary>
    /// A contract worker's details, to submit; Back returns to the workers list.
    /// </summary>
    [Activity(Label = "")]
    public class ReviewContractWorkerView : LoadOnceActivity<ReviewContractWorkerViewModel>
    {
        public ReviewContractWorkerView() : base(Resource.Layout.review_contract_worker_view)
        {
        }

        /// <summary>
        /// Back goes through the view model, which shows the workers list.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.BackCommand.Execute(null);
        }
    }
}
