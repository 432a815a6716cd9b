/*
 * Screen for editing one vehicle: an activity that hands only its layout to LoadOnceActivity, with
 * no load command, unlike the list screens.
 */
using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// One vehicle, to edit.
    /// </summary>
    [Activity(Label = "")]
    public class VehicleDetailsView : LoadOnceActivity<VehicleDetailsViewModel>
    {
        public VehicleDetailsView() : base(Resource.Layout.vehicle_details_view)
        {
        }
    }
}
