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
    /// The attendance section's tab of the user's regularization requests; the adapter loads the
    /// next page at the last row and cancels a pending one.
    /// </summary>
    [MvxFragmentPresentation(typeof(AttendanceMainViewModel), Resource.Id.tabFrame)]
    public class RegularizationRequestView : LoadOnceFragment<RegularizationRequestViewModel>
    {
        public RegularizationRequestView() : base(Resource.Layout.regularization_request_view, vm => vm.LoadCommand, true)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvRequests).Adapter = new RegularizationRequestAdapter(BindingContext, ViewModel, Activity);
            return view;
        }
    }
}
