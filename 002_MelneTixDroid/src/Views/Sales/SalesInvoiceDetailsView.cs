using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One sales invoice, to mark as paid, open or delete.
    /// </summary>
    [Activity(Label = "")]
    public class SalesInvoiceDetailsView : LoadOnceActivity<SalesInvoiceDetailsViewModel>
    {
        public SalesInvoiceDetailsView() : base(Resource.Layout.sales_invoice_details_view)
        {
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
