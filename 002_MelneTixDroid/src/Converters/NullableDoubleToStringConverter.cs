/*
 * Binds a nullable double to text so that null and unreadable input both stay null rather than
 * becoming zero.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

namespace MelneTix.Droid.Converters {
    public class NullableDoubleToStringConverter : MvxValueConverter<double?, string> {
        protected override string Convert(double? value, Type targetType, object parameter, CultureInfo culture) {
            if(value == null) {
                return null;
            }

            // The underlying double is formatted with the current culture.
            return value.ToString();
        }

        protected override double? ConvertBack(string value, Type targetType, object parameter, CultureInfo culture) {
            // TryParse fails on null, blank or non-numeric text, so all of these clear the value
            // instead of throwing.
            if(!double.TryParse(value, out var result)) {
                return null;
            }

            return result;
        }
    }
}
