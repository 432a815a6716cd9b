/*
 * Counts of a team's leave, regularization and expense requests, returned together in one object.
 */
namespace MelneTix.Core.Attendance.Dto
{
    public class TeamRequestCountDto
    {
        public int LeavesCount { get; set; }
        public int RegularizationCount { get; set; }
        public int ExpensesCount { get; set; }
    }
}
