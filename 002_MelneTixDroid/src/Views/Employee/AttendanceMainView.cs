using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Attendance section; it shows the section title.
    /// </summary>
    [Activity(Label = "")]
    public class AttendanceMainView : BaseActivity<AttendanceMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.attendance_main_view);
            GetRefs();
        }
    }
}
