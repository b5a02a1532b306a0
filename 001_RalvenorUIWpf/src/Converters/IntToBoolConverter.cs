/*
 * Maps a value reading as integer 1 to true, and a bool back to 1 or 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts values of type int to bool and vice-versa.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int intResult = 0;
            // Parsing the ToString text lets strings and numbers both work: "01" and 1 give true,
            // while "2" and null give false.
            return (value != null) && (int.TryParse(value.ToString(), out intResult)) && (intResult == 1);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int intResult = (value is bool && ((bool)value)) ? 1 : 0;
            return intResult;
        }
    }
}
