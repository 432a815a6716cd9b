// Stand-in for MvvmCross value converters (not served here): only the members MelneTix calls.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public static class MvxBindingConstant
    {
        // Returned when a converter has no value to give; a binding then leaves its target unchanged.
        public static readonly object UnsetValue = new object();
    }

    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }
    }

    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exceptions from the typed Convert pass through here, and ConvertBack stops only
            // NotSupportedException. MvvmCross's converter turns any exception into UnsetValue.
            return value is TFrom || value == null && default(TFrom) == null
                ? Convert((TFrom)value, targetType, parameter, culture)
                : MvxBindingConstant.UnsetValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TTo || value == null && default(TTo) == null))
            {
                return MvxBindingConstant.UnsetValue;
            }
            try
            {
                return ConvertBack((TTo)value, targetType, parameter, culture);
            }
            catch (NotSupportedException)
            {
                return MvxBindingConstant.UnsetValue;
            }
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
