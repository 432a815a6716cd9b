using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The sales entries, searched by vehicle or buyer, with a button to add one.
    /// </summary>
    [Activity(Label = "")]
    public class SalesView : LoadOnceActivity<SalesViewModel>
    {
        public SalesView() : base(Resource.Layout.sales_view, vm => vm.LoadCommand)
        {
        }
    }
}
