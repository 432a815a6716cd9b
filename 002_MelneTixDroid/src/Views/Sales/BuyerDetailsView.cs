using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One buyer, to edit, with links to the vehicles and the sales.
    /// </summary>
    [Activity(Label = "")]
    public class BuyerDetailsView : LoadOnceActivity<BuyerDetailsViewModel>
    {
        public BuyerDetailsView() : base(Resource.Layout.buyer_details_view)
        {
        }
    }
}
