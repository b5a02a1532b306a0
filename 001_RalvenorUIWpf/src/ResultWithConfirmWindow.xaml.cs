/*
 * Shows a result dialog that uses the style defined for Window. On Enter or Alt+Enter it asks a
 * ViewModelExt data context through RequestClose before closing, and a left-button press drags it.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Wpf
{
    /// <summary>
    /// Logique d'interaction pour ResultWithConfirmWindow.xaml
    /// </summary>
    public partial class ResultWithConfirmWindow
    {
        public ResultWithConfirmWindow()
        {
            InitializeComponent();
            // The style is looked up by the Window type key, so the default window style also
            // applies to this subclass; FindResource throws when no such resource exists.
            Style = (Style)FindResource(typeof(Window));
            PreviewKeyDown += ResizableWindow_OnPreviewKeyDown;
        }

        private void ResizableWindow_OnPreviewKeyDown(object? sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Enter && DataContext is ViewModelExt vm)
            {
                Task.Run(async () =>
                {
                    if (await vm.RequestClose())
                    {
                        Dispatcher.Invoke(Close);
                    }
                });
            }
        }
        
        private void OnMouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
            => DragMove();
    }
}
