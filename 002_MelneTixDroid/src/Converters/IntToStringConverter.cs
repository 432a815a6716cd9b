using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class IntToStringConverter : MvxValueConverter<int, String> {
        /// <summary>
        /// Zero shows as an empty field, and an empty or whitespace entry binds back as zero.
        /// </summary>
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture) {
            var result = value == 0 ? "" : value.ToString();
            return result;
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture) {
            // Text that is not an integer makes Int32.Parse throw.
            var result = string.IsNullOrWhiteSpace(value) ? 0 : Int32.Parse(value);
            return result;
        }
    }
}
