/*
 * Binds an int to a text field in both directions, showing 0 as an empty field and reading blank
 * text back as 0.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class IntToStringConverter : MvxValueConverter<int, String> {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture) {
            return value == 0 ? "" : value.ToString();
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture) {
            // Other text goes to Int32.Parse, which throws on non-numeric or out-of-range input.
            return string.IsNullOrWhiteSpace(value) ? 0 : Int32.Parse(value);
        }
    }
}
