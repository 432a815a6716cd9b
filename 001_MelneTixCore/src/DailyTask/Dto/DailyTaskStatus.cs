/*
 * States of a daily task; Added, value 0, is the default.
 */
namespace MelneTix.Core.DailyTask.Dto
{
    public enum DailyTaskStatus
    {
        Added,
        Completed,
        Deleted
    }
}
