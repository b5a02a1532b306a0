/*
 * Shows a news item as HTML in an embedded browser and keeps navigation inside the view model.
 * When a news file view model becomes the data context, the file's text is loaded into the
 * browser. Any later navigation to another address is cancelled and handed to the view model
 * instead. A few browser keys are swallowed before the browser sees them.
 */
using ElriLia.ViewModel.News;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ElriLia.UI.Wpf.Views;

/// <summary>
/// Interaction logic for NewsHtmlView.xaml
/// </summary>
public partial class NewsHtmlView : UserControl
{
    public NewsHtmlView()
    {
        InitializeComponent();

        DataContextChanged += DataContextInitialized;

        browser.PreviewKeyDown += BrowserOnPreviewKeyDown;
    }

    private void BrowserOnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so this
        // recovers the key actually pressed.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;

        switch (key)
        {
            case Key.F5:
                e.Handled = true;
                break;
            case Key.L:
            case Key.N:
            case Key.O:
                {
                    // Only the left Ctrl key is tested, so Ctrl+L, N or O typed with the right
                    // Ctrl key still reach the browser.
                    if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
                    {
                        e.Handled = true;
                    }
                    break;
                }
            case Key.P:
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
                    {
                        e.Handled = false;
                    }
                    break;
                }

        }
    }

    private void DataContextInitialized(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is INewsFileViewModel vm)) return;
            browser.NavigateToString(File.ReadAllText(vm.FileName));
        }

    private void browser_LoadCompleted(object sender, NavigationEventArgs e)
    {
        }

    private void browser_Navigating(object sender, NavigatingCancelEventArgs e)
    {
            if (DataContext is not INewsFileViewModel vm) return;

            if (e.Uri != null && !e.Uri.AbsoluteUri.Equals(vm.FileName, StringComparison.OrdinalIgnoreCase))
            {
                //prevents the 'redirect' to occur!
                e.Cancel = true;
                vm.ShowDocument(e.Uri.IsFile ? e.Uri.LocalPath : e.Uri.AbsoluteUri);
            }
        }
}
