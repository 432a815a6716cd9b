using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The ticket, material, supplier and weights of a sales entry.
    /// </summary>
    [Activity(Label = "")]
    public class EditSalesView : LoadOnceActivity<EditSalesViewModel>
    {
        public EditSalesView() : base(Resource.Layout.edit_sales_view, vm => vm.LoadCommand)
        {
        }
    }
}
