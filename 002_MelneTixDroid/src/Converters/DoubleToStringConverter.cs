/*
 * Binds a double to an editable text field and back, with zero shown as an empty field.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class DoubleToStringConverter : MvxValueConverter<double, String> {
        protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture) {
            // Zero and blank text map onto each other, so a field left blank reads back as 0.
            return value == 0 ? "" : value.ToString();
        }

        protected override double ConvertBack(string value, Type targetType, object parameter, CultureInfo culture) {
            // Non-blank text goes to Double.Parse with the current culture, which throws on text
            // it cannot read.
            return string.IsNullOrWhiteSpace(value) ? 0 : Double.Parse(value);
        }
    }
}
