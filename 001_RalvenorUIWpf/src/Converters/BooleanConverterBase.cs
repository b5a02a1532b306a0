using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Turns a bool into one of two values, and one of those values back into the bool.
    /// </summary>
    public class BooleanConverterBase<T> : IValueConverter
    {
        public BooleanConverterBase(T trueValue, T falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public T TrueValue { get; }

        public T FalseValue { get; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not true, null included, gives FalseValue.
            return value is bool b && b ? TrueValue : FalseValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
