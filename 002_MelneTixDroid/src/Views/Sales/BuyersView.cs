using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The buyers, searched by name, contact person or phone, with a button to add one.
    /// </summary>
    [Activity(Label = "")]
    public class BuyersView : SalesBaseView<BuyersViewModel>
    {
        public BuyersView() : base(Resource.Layout.buyers_view, vm => vm.LoadCommand)
        {
        }
    }
}
