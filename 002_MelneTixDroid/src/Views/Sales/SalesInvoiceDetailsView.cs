using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One sales invoice, to mark as paid, open or delete.
    /// </summary>
    [Activity(Label = "")]
    public class SalesInvoiceDetailsView : BaseActivity<SalesInvoiceDetailsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.sales_invoice_details_view);
            GetRefs();
        }

        /// <summary>
        /// Back goes through the view model, which returns to the sales list when the invoice was
        /// opened from a sale.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.BackCommand.Execute(null);
        }
    }
}
