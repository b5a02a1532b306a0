/*
 * Code-behind for the message box window: it applies the default Window style, loads extra
 * resources once the window is loaded, drags the window on a left-button press, and turns Escape
 * into a close request to the view model.
 */
using Ralvenor.UI.Common.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Ralvenor.UI.Wpf;

public partial class MessageBoxWindow : Window
{
    public MessageBoxWindow() : base()
    {
        InitializeComponent();
        Style = (Style)FindResource(typeof(Window));
        Loaded += MessageBoxWindow_Loaded;
    }

    private void MessageBoxWindow_Loaded(object sender, RoutedEventArgs e)
    {
        WindowExtension.LoadCompanyResources(this);
    }

    private void ResizableWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Если будет нажата клавиша Alt, то можно попробовать индентифицировать другую клавишу с помощью SystemKey
        Key key = e.Key == Key.System ? e.SystemKey : e.Key;
        switch (key)
        {
            case Key.Escape:
                if (DataContext is ViewModelExt vm)
                {
                    async Task act()
                    {
                        // The view model decides on a pool thread. Only a true answer closes the
                        // window, and Dispatcher.Invoke brings Close back to the UI thread that
                        // owns the window.
                        var r = await vm.RequestClose();

                        if (r == true)
                        {
                            Dispatcher.Invoke(() => Close());
                        }
                    }

                    Task.Run(act);
                }

                break;
        }
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }
}
