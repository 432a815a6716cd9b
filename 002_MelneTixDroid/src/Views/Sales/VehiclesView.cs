using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The vehicles, searched by registration number or buyer, with a button to add one.
    /// </summary>
    [Activity(Label = "")]
    public class VehiclesView : LoadOnceActivity<VehiclesViewModel>
    {
        public VehiclesView() : base(Resource.Layout.vehicles_view, vm => vm.LoadCommand)
        {
        }
    }
}
