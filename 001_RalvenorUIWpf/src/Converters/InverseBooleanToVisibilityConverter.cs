using System.Windows;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts true to Collapsed and false to Visible, for elements hidden by a flag.
    /// </summary>
    public sealed class InverseBooleanToVisibilityConverter : BooleanConverterBase<Visibility>
    {
        public InverseBooleanToVisibilityConverter()
            : base(Visibility.Collapsed, Visibility.Visible)
        {
        }
    }
}
