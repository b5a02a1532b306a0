/*
 * Turns a bound Window into its native window handle for one-way bindings; anything else yields
 * IntPtr.Zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts a window to a handle IntPtr
    /// </summary>
    public class WindowToHandleConverter : IValueConverter
    {
        public WindowToHandleConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Window whose native window has not been created yet also yields IntPtr.Zero, since
            // WindowInteropHelper.Handle does not create one.
            return (value == null || !(value is Window)) ? IntPtr.Zero : new WindowInteropHelper(value as Window).Handle;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            throw new InvalidOperationException("WindowToHandleConverter can only be used OneWay.");
        }
    }
}
