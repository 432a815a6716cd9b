/*
 * Formats a date for binding with the short date pattern "d" of the culture MvvmCross passes in,
 * so the layout follows that culture.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class DateTimeToStringValueConverter : MvxValueConverter<DateTime, string> {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo cultureInfo) {
            return value.ToString("d", cultureInfo);

        }
    }
}
