/*
 * Shows a float amount as a label prefixed with "Rs.".
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

namespace MelneTix.Droid.Converters {
    public class FloatToStringRsValueConverter : MvxValueConverter<float,String> {
        protected override String Convert(float value, Type targetType, object parameter, CultureInfo culture) {

            // The pattern "0,##" gives a whole number with the current culture's group separators,
            // e.g. 1234.6 becomes "1,235" under en-US.
            var amount = String.Format("{0:0,##}",value);
            return "Rs."+amount;
        }
    }
}
