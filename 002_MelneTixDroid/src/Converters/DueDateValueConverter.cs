/*
 * Renders a due date as a parenthesised label after "Due on": day without a leading zero,
 * abbreviated month name in the binding culture, and four-digit year.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

namespace MelneTix.Droid.Converters{
    public class DueDateValueConverter : MvxValueConverter<DateTime, String> {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo cultureInfo) {
            var formatDate = value.ToString("d MMM yyyy", cultureInfo);
            return  "(Due on "+formatDate+")";

            }
    }
}
