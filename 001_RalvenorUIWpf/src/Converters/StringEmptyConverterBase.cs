/*
 * Picks one of two T values by whether the bound value is a non-blank string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralvenor.UI.Wpf.Converters
{
    public class StringEmptyConverterBase<T> : IValueConverter
    {
        /// <summary>
        /// Leaves both results at default(T) until the properties are set.
        /// </summary>
        public StringEmptyConverterBase()
        {
        }

        public StringEmptyConverterBase(T valueIfEmpty, T valueIfNotEmpty)
        {
            this.ValueIfEmpty = valueIfEmpty;
            this.ValueIfNotEmpty = valueIfNotEmpty;
        }

        public T ValueIfEmpty { get; set; }

        public T ValueIfNotEmpty { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            // Any non-string, including null or an int, counts as empty, as does whitespace, so "
            // " gives ValueIfEmpty and " a " gives ValueIfNotEmpty.
            return (!(value is String) || string.IsNullOrWhiteSpace((string)value)) ? ValueIfEmpty : ValueIfNotEmpty;
        }


        public virtual object ConvertBack(object value, Type targetType, object parameter,
                                          CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
