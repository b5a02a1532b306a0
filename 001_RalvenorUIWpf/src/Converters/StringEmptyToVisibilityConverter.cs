using System.Windows;

namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts a string to visibility.
    /// </summary>
    public class StringEmptyToVisibilityConverter : StringEmptyConverterBase<Visibility>
    {        
    }
}
