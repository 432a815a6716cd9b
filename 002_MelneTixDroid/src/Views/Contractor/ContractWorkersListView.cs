using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Contractor
{
    /// <summary>
    /// The contractor's first screen: the list of contract workers. The cached list shows at once
    /// and the server list follows.
    /// </summary>
    [Activity(Label = "")]
    public class ContractWorkersListView : LoadOnceActivity<ContractWorkersListViewModel>
    {
        public ContractWorkersListView() : base(Resource.Layout.contract_workers_list_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The search text is bound first, then the list is filtered by it.
            FindViewById<EditText>(Resource.Id.txtSearch).AfterTextChanged += (s, e) => ViewModel.FilterUsers();
        }
    }
}
