using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MelneTix.Droid.Converters {
    /// <summary>
    /// True when a status is the one named by the parameter, e.g. a task's box is ticked when its
    /// Status is Completed, and a log's Regularize shows while its button is Visible.
    /// </summary>
    public class StatusIsConverter : MvxValueConverter {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return value?.ToString() == parameter?.ToString();
        }
    }
}
