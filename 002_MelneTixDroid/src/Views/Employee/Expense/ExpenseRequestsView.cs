using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Employee.Adapters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// The requests tab: the user's expense requests, page by page, each to cancel while pending; a
    /// tap on a row opens its attachment.
    /// </summary>
    [MvxFragmentPresentation(typeof(ExpensesMainViewModel), Resource.Id.tabFrame)]
    public class ExpenseRequestsView : MvxFragment<ExpenseRequestsViewModel>
    {
        bool _isFirstLoad = true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.expense_requests_view, null);
            view.FindViewById<MvxRecyclerView>(Resource.Id.rvRequests).Adapter = new ExpenseRequestsAdapter(BindingContext, ViewModel, Activity);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
