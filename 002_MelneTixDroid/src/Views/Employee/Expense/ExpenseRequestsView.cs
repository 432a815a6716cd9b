using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// The requests tab: the user's expense requests, page by page, each to cancel while pending; a
    /// tap on a row opens its attachment.
    /// </summary>
    [MvxFragmentPresentation(typeof(ExpensesMainViewModel), Resource.Id.tabFrame)]
    public class ExpenseRequestsView : LoadOnceFragment<ExpenseRequestsViewModel>
    {
        public ExpenseRequestsView() : base(Resource.Layout.expense_requests_view, vm => vm.LoadCommand, true)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvRequests).Adapter = new ExpenseRequestsAdapter(BindingContext, ViewModel, Activity);
            return view;
        }
    }
}
