/*
 * Sets the screen title from the localized msgAttendance text when constructed and holds no other
 * state.
 */
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Employee
{
    public class AttendanceMainViewModel : BaseViewModel
    {
        public AttendanceMainViewModel()
        {
            Title = TextSource.GetText("msgAttendance");
        }
    }
}
