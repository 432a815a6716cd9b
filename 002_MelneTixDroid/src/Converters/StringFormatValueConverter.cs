/*
 * Applies the binding parameter as a .NET format string to the bound value and leaves the value
 * untouched when no parameter is given.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class StringFormatValueConverter:MvxValueConverter{
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture){
            if(value==null)
                return null;


            if(parameter==null)
                return value;

            // The parameter becomes a composite format item, so "N2" turns into "{0:N2}"; braces
            // inside the parameter make string.Format throw.
            var formatPattern="{0:"+parameter+"}";
            return string.Format(formatPattern,value);
        }
    }
}
