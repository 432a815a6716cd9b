using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// Expenses section, from which an expense request is applied for.
    /// </summary>
    [Activity(Label = "")]
    public class ExpensesMainView : BaseActivity<ExpensesMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.expenses_main_view);
            GetRefs();
        }
    }
}
