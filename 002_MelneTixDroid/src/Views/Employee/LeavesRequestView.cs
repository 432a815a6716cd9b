using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The user's own leave requests tab; the adapter cancels a pending one and asks for the next
    /// page at the last row.
    /// </summary>
    [MvxFragmentPresentation(typeof(LeavesMainViewModel), Resource.Id.tabFrame)]
    public class LeavesRequestView : LoadOnceFragment<LeavesRequestViewModel>
    {
        public LeavesRequestView() : base(Resource.Layout.leaves_request_view, vm => vm.LoadCommand, true)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvLeaveRequests).Adapter = new LeavesRequestAdapter(BindingContext, ViewModel, Activity);
            return view;
        }
    }
}
