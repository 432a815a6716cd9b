/*
 * Passes non-empty strings through and replaces null or empty ones with a fixed run of spaces; a
 * non-string value makes the cast throw.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class EmptyStringConverter : MvxValueConverter {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var str = (string)value;
            if(!string.IsNullOrEmpty(str)) {
                return str;
            }
            return "          ";
        }
    }
}
