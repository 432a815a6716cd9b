using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// Expenses section: the summary and the user's requests as tabs, and the button to apply for
    /// an expense.
    /// </summary>
    [Activity(Label = "")]
    public class ExpensesMainView : LoadOnceActivity<ExpensesMainViewModel>
    {
        public ExpensesMainView() : base(Resource.Layout.expenses_main_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ShowTabs(bundle,
                (Resource.Id.btnTabSummary, () => ViewModel.NavigationService.Navigate<ExpensesSummaryViewModel>()),
                (Resource.Id.btnTabRequests, () => ViewModel.NavigationService.Navigate<ExpenseRequestsViewModel>()));
        }
    }
}
