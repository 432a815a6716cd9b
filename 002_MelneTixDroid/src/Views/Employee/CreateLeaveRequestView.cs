using Android.App;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Leave request form; the optional holidays to choose from are loaded on the first resume.
    /// </summary>
    [Activity(Label = "")]
    public class CreateLeaveRequestView : LoadOnceActivity<CreateLeaveRequestViewModel>
    {
        public CreateLeaveRequestView() : base(Resource.Layout.create_leave_request_view, vm => vm.LoadCommand)
        {
        }
    }
}
