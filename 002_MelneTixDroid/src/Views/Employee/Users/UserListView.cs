using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee.Users;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.Users
{
    /// <summary>
    /// The organization's staff users, filtered by status and searched by name.
    /// </summary>
    [Activity(Label = "")]
    public class UserListView : BaseActivity<UserListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.user_list_view);
            GetRefs();
            FindViewById<Button>(Resource.Id.btnFilterAll).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.All;
            FindViewById<Button>(Resource.Id.btnFilterActive).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.Active;
            FindViewById<Button>(Resource.Id.btnFilterInactive).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.Inactive;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The users are loaded once, when the screen first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
