using Android.App;
using MelneTix.Core.ViewModels.Employee.User;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The leave history of one team member, opened from the team's leave requests or the user's
    /// details.
    /// </summary>
    [Activity(Label = "")]
    public class UserLeavesHistoryView : LoadOnceActivity<UserLeavesHistoryViewModel>
    {
        public UserLeavesHistoryView() : base(Resource.Layout.user_leaves_history_view, vm => vm.LoadCommand)
        {
        }
    }
}
