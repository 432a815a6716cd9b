using System;
using System.Globalization;
using MelneTix.Core.DailyTask.Dto;
using MvvmCross.Converters;

namespace MelneTix.Droid.Converters {
    /// <summary>
    /// Ticks a task's box when the task is completed.
    /// </summary>
    public class TaskCompletedConverter : MvxValueConverter<DailyTaskStatus, bool> {
        protected override bool Convert(DailyTaskStatus value, Type targetType, object parameter, CultureInfo culture) {
            return value == DailyTaskStatus.Completed;
        }
    }
}
