using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The buyers, searched by name, contact person or phone, with a button to add one.
    /// </summary>
    [Activity(Label = "")]
    public class BuyersView : LoadOnceActivity<BuyersViewModel>
    {
        public BuyersView() : base(Resource.Layout.buyers_view, vm => vm.LoadCommand)
        {
        }
    }
}
