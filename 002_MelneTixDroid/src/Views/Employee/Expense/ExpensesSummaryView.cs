using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Employee.Expense;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// The summary tab: the amounts requested, pending, approved and rejected in the cycle.
    /// </summary>
    [MvxFragmentPresentation(typeof(ExpensesMainViewModel), Resource.Id.tabFrame)]
    public class ExpensesSummaryView : MvxFragment<ExpensesSummaryViewModel>
    {
        bool _isFirstLoad = true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.expenses_summary_view, null);
        }

        public override void OnResume()
        {
            base.OnResume();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(null);
            }
        }
    }
}
