using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The invoices, searched by vehicle, buyer or invoice number.
    /// </summary>
    [Activity(Label = "")]
    public class SalesInvoiceListView : LoadOnceActivity<SalesInvoiceListViewModel>
    {
        public SalesInvoiceListView() : base(Resource.Layout.sales_invoice_list_view, vm => vm.LoadCommand)
        {
        }
    }
}
