using Android.App;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// The form of a new buyer, or of one being edited.
    /// </summary>
    [Activity(Label = "")]
    public class AddNewBuyerView : LoadOnceActivity<AddNewBuyerViewModel>
    {
        public AddNewBuyerView() : base(Resource.Layout.add_new_buyer_view, vm => vm.LoadCommand)
        {
        }
    }
}
