/*
 * Code-behind for a dialog window: it applies the default Window style from resources, loads extra
 * resources once the window is loaded, and drags the window on a left-button press.
 */
using System.Windows;
using System.Windows.Input;

namespace Ralvenor.UI.Wpf;

public partial class MessageBoxV2Window : Window
{
    public MessageBoxV2Window() : base()
    {
        InitializeComponent();
        Style = (Style)FindResource(typeof(Window));
        Loaded += MessageBoxV2Window_Loaded;
    }

    private void MessageBoxV2Window_Loaded(object sender, RoutedEventArgs e)
    {
        WindowExtension.LoadCompanyResources(this);
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }
}
