using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The form of a new vehicle, or of one being edited, with its buyer from the active buyers.
    /// </summary>
    [Activity(Label = "")]
    public class AddNewVehicleView : LoadOnceActivity<AddNewVehicleViewModel>
    {
        public AddNewVehicleView() : base(Resource.Layout.add_new_vehicle_view, vm => vm.LoadCommand)
        {
        }
    }
}
