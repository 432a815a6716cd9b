using MelneTix.Core.ViewModels.Employee.Expense;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// The summary tab: the amounts requested, pending, approved and rejected in the cycle.
    /// </summary>
    [MvxFragmentPresentation(typeof(ExpensesMainViewModel), Resource.Id.tabFrame)]
    public class ExpensesSummaryView : LoadOnceFragment<ExpensesSummaryViewModel>
    {
        public ExpensesSummaryView() : base(Resource.Layout.expenses_summary_view, vm => vm.LoadCommand)
        {
        }
    }
}
