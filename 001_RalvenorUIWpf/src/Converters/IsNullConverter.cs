/*
 * Returns one of two settable bools depending on whether the bound value is null or an empty
 * string; it works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts if a value is null
    /// </summary>
    public class IsNullConverter : IValueConverter
    {        
        public IsNullConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only "" counts as empty, so a string of spaces gives ValueIfNotNull. Both results
            // are false until set.
            return (value == null || (value is string && string.IsNullOrEmpty(value as string))) ? ValueIfNull : ValueIfNotNull;
        }

        public bool ValueIfNull { get; set; }

        public bool ValueIfNotNull { get; set; }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
