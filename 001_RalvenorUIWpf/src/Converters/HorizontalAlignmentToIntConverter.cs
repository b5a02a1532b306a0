/*
 * Maps an int to a HorizontalAlignment and back to an int.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralvenor.UI.Wpf.Converters
{
    public class HorizontalAlignmentToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast needs a boxed int; 0, 1 and 2 give Left, Center and Right, and any other
            // number, such as 3 or -1, gives Stretch.
            switch((int)value)
            {
                case 0: return HorizontalAlignment.Left;
                case 1: return HorizontalAlignment.Center;
                case 2: return HorizontalAlignment.Right;
                default: return HorizontalAlignment.Stretch;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value;
        }
    }
}
