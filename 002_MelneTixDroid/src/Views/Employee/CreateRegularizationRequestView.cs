using Android.App;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Asks to regularize a logged day: its date, the check-in and check-out times and a reason.
    /// </summary>
    [Activity(Label = "")]
    public class CreateRegularizationRequestView : LoadOnceActivity<CreateRegularizationRequestViewModel>
    {
        public CreateRegularizationRequestView() : base(Resource.Layout.create_regularization_request_view)
        {
        }
    }
}
