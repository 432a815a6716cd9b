using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The sales entries, searched by vehicle or buyer, with a button to add one.
    /// </summary>
    [Activity(Label = "")]
    public class SalesView : SalesBaseView<SalesViewModel>
    {
        public SalesView() : base(Resource.Layout.sales_view, vm => vm.LoadCommand)
        {
        }
    }
}
