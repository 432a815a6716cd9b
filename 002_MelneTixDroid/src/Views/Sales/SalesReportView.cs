/*
 * Android activity for the sales report view model, inflating the sales_report_view layout and
 * handing its base the view model's LoadCommand.
 */
using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The sales figures between two dates.
    /// </summary>
    [Activity(Label = "")]
    public class SalesReportView : LoadOnceActivity<SalesReportViewModel>
    {
        public SalesReportView() : base(Resource.Layout.sales_report_view, vm => vm.LoadCommand)
        {
        }
    }
}
