/*
 * Radio button that carries two image path strings as dependency properties, one plain and one for
 * the disabled state, both defaulting to an empty string; the class itself never reads them.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenor.UI.Wpf.Converters;

namespace Ralvenor.UI.Wpf.Controls
{
    public class ImageRadioButton : RadioButton
    {
        public static readonly DependencyProperty ImageLinkProperty =
            DependencyProperty.Register("ImageLink", typeof(string), typeof(ImageRadioButton)
            , new PropertyMetadata(""));
        public string ImageLink
        {
            get { return (string)GetValue(ImageLinkProperty); }
            set { SetValue(ImageLinkProperty, value); }
        }


        /// <summary>
        /// Stored apart from ImageLink; nothing in this class switches between the two when
        /// IsEnabled changes.
        /// </summary>
        public static readonly DependencyProperty ImageLinkDisabledProperty =
            DependencyProperty.Register("ImageLinkDisabled", typeof(string), typeof(ImageRadioButton)
            , new PropertyMetadata(""));
        public string ImageLinkDisabled
        {
            get { return (string)GetValue(ImageLinkDisabledProperty); }
            set { SetValue(ImageLinkDisabledProperty, value); }
        }
    }
}
