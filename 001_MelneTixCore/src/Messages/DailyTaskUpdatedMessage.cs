/*
 * MvvmCross messenger message carrying an updated DailyTaskDto in DailyTask, alongside the object
 * that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.DailyTask.Dto;

namespace MelneTix.Core.Messages
{
    public class DailyTaskUpdatedMessage : MvxMessage
    {
        public DailyTaskUpdatedMessage(object sender, DailyTaskDto dailyTask) : base(sender)
        {
            DailyTask = dailyTask;
        }

        public DailyTaskDto DailyTask { get; }
    }
}
