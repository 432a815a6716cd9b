using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One vehicle, to edit.
    /// </summary>
    [Activity(Label = "")]
    public class VehicleDetailsView : SalesBaseView<VehicleDetailsViewModel>
    {
        public VehicleDetailsView() : base(Resource.Layout.vehicle_details_view)
        {
        }
    }
}
