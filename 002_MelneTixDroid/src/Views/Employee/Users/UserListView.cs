/*
 * Lists staff users, with three buttons that each set the view model's status filter; the layout
 * and load command are handed to the base activity.
 */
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
    public class UserListView : LoadOnceActivity<UserListViewModel>
    {
        public UserListView() : base(Resource.Layout.user_list_view, vm => vm.LoadCommand, true)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The buttons only assign StatusFilter, so any update of the list is left to how the
            // view model handles that property.
            FindViewById<Button>(Resource.Id.btnFilterAll).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.All;
            FindViewById<Button>(Resource.Id.btnFilterActive).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.Active;
            FindViewById<Button>(Resource.Id.btnFilterInactive).Click += (s, e) => ViewModel.StatusFilter = UserStatusFilter.Inactive;
        }
    }
}
