using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// A new sales entry: the vehicle and material from their lists, the driver, photos and an OTP.
    /// </summary>
    [Activity(Label = "")]
    public class AddNewSalesView : LoadOnceActivity<AddNewSalesViewModel>
    {
        public AddNewSalesView() : base(Resource.Layout.add_new_sales_view, vm => vm.LoadCommand)
        {
        }
    }
}
