/*
 * Radio button with one added dependency property, CornerRadius, whose default(CornerRadius) is
 * zero on every corner; the class has no logic and only stores the value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenor.UI.Wpf.Controls
{
    public class TabRadioButton : RadioButton
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TabRadioButton)
            , new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
