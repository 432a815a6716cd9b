using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One sales entry, to generate or view its invoice, edit it or delete it.
    /// </summary>
    [Activity(Label = "")]
    public class SalesDetailsView : LoadOnceActivity<SalesDetailsViewModel>
    {
        public SalesDetailsView() : base(Resource.Layout.sales_details_view)
        {
        }
    }
}
