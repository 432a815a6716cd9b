using Android.App;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Expense
{
    /// <summary>
    /// A new expense request, with a picture or file as its supporting document.
    /// </summary>
    [Activity(Label = "")]
    public class CreateExpenseRequestView : LoadOnceActivity<CreateExpenseRequestViewModel>
    {
        public CreateExpenseRequestView() : base(Resource.Layout.create_expense_request_view)
        {
        }
    }
}
