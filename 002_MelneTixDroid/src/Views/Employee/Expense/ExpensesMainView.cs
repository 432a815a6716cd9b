using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// Expenses section: the summary and the user's requests as tabs, and the button to apply for
    /// an expense.
    /// </summary>
    [Activity(Label = "")]
    public class ExpensesMainView : BaseActivity<ExpensesMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.expenses_main_view);
            GetRefs();
            FindViewById<Button>(Resource.Id.btnTabSummary).Click += (s, e) => ViewModel.NavigationService.Navigate<ExpensesSummaryViewModel>();
            FindViewById<Button>(Resource.Id.btnTabRequests).Click += (s, e) => ViewModel.NavigationService.Navigate<ExpenseRequestsViewModel>();
            // A re-created activity gets its tab back, so the first one is shown only on the first create.
            if (bundle == null)
            {
                ViewModel.NavigationService.Navigate<ExpensesSummaryViewModel>();
            }
        }
    }
}
