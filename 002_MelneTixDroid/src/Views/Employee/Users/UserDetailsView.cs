using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee.Users;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Users
{
    /// <summary>
    /// One staff user to add, edit or delete, with a link to the user's leave history.
    /// </summary>
    [Activity(Label = "")]
    public class UserDetailsView : LoadOnceActivity<UserDetailsViewModel>
    {
        public UserDetailsView() : base(Resource.Layout.user_details_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The leave history is of the user this screen shows.
            FindViewById<Button>(Resource.Id.btnLeavesHistory).Click += (s, e) => ViewModel.SelectedUserLeavesCommand.Execute(ViewModel.User);
        }
    }
}
