using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Contractor
{
    /// <summary>
    /// The contractor's first screen: the list of contract workers.
    /// </summary>
    [Activity(Label = "")]
    public class ContractWorkersListView : BaseActivity<ContractWorkersListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.contract_workers_list_view);
            GetRefs();
            // The search text is bound first, then the list is filtered by it.
            FindViewById<EditText>(Resource.Id.txtSearch).AfterTextChanged += (s, e) => ViewModel.FilterUsers();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The cached list shows at once and the server list follows; loaded on first show.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(null);
            }
        }
    }
}
