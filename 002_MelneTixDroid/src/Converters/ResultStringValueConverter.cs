/*
 * Shows a double as a percentage with two decimals in invariant formatting, e.g. 7.5 as "7.50 %";
 * the value is not multiplied by 100.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters{
    public class ResultStringValueConverter : MvxValueConverter<double, String>{
        protected override string Convert(double value, Type targetType, object parameter, CultureInfo cultureInfo){
            return string.Format(CultureInfo.InvariantCulture,"{0:###0.00} %",value);
        }
    }
}
