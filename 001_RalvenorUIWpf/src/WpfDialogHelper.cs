using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using MileRex.Model.Shared.WinApi;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Wpf;

/// <summary>
/// Shows a view model in its window as a modal dialog: the window takes the view model as its
/// DataContext and its view data (title, size, buttons), and closes when the view model closes.
/// </summary>
public class WpfDialogHelper<T> where T : ViewModelExt
{
    private readonly T _viewModel;
    private readonly Window _window;
    private readonly ViewModelExt _owner;
    private readonly Window _parentWindow;
    private readonly IntPtr _ownerHandle;

    public WpfDialogHelper(T viewModel, Window window, ViewModelExt owner)
    {
        _viewModel = viewModel;
        _window = window;
        _owner = owner;
    }

    public WpfDialogHelper(T viewModel, Window window, Window parentWindow, IntPtr ownerHandle)
    {
        _viewModel = viewModel;
        _window = window;
        _parentWindow = parentWindow;
        _ownerHandle = ownerHandle;
    }

    /// <summary>
    /// Shows the window on its own thread (the call is passed there from any other thread) and
    /// returns the view model once the window has closed.
    /// </summary>
    public T ShowDialog()
    {
        if (!_window.Dispatcher.CheckAccess())
        {
            _window.Dispatcher.Invoke(ShowDialog);
            return _viewModel;
        }

        ViewData viewData = _viewModel.ViewData;
        _window.DataContext = _viewModel;
        _window.Title = _viewModel.Title;
        if (!double.IsNaN(viewData.Width))
            _window.Width = viewData.Width;
        if (!double.IsNaN(viewData.Height))
            _window.Height = viewData.Height;
        _window.SizeToContent = viewData.SizeToContent ? SizeToContent.WidthAndHeight
            : viewData.SizeToContentHeight ? SizeToContent.Height : SizeToContent.Manual;
        _window.ResizeMode = viewData.CanResize ? ResizeMode.CanResize
            : viewData.HasMinimizeButton ? ResizeMode.CanMinimize : ResizeMode.NoResize;

        IntPtr ownerHandle = _ownerHandle;
        if (_owner != null)
            WpfDialogHelperBase.ShownHandles.TryGetValue(_owner, out ownerHandle);
        if (_parentWindow != null)
            _window.Owner = _parentWindow;
        else if (ownerHandle != IntPtr.Zero)
            new WindowInteropHelper(_window).Owner = ownerHandle;
        if (_window.WindowStartupLocation == WindowStartupLocation.Manual)
            _window.WindowStartupLocation = _parentWindow != null || ownerHandle != IntPtr.Zero
                ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

        _window.SourceInitialized += Window_SourceInitialized;
        _window.PreviewKeyDown += Window_PreviewKeyDown;
        viewData.PropertyChanged += ViewData_PropertyChanged;
        _viewModel.Closed += ViewModel_Closed;
        try
        {
            // A close that came before the subscription ends the dialog without showing it.
            if (!_viewModel.IsClosed)
                _window.ShowDialog();
        }
        finally
        {
            _viewModel.Closed -= ViewModel_Closed;
            viewData.PropertyChanged -= ViewData_PropertyChanged;
            WpfDialogHelperBase.ShownHandles.TryRemove(_viewModel, out _);
        }

        return _viewModel;
    }

    /// <summary>
    /// Takes the caption buttons and the icon off the window as the view data says.
    /// </summary>
    private void Window_SourceInitialized(object sender, EventArgs e)
    {
        IntPtr handle = new WindowInteropHelper(_window).Handle;
        WpfDialogHelperBase.ShownHandles[_viewModel] = handle;

        ViewData viewData = _viewModel.ViewData;
        int style = User32.GetWindowLong(handle, User32.GWL_STYLE);
        if (!viewData.HasCloseButton)
            style &= ~User32.WS_SYSMENU;
        if (!viewData.HasMinimizeButton)
            style &= ~User32.WS_MINIMIZEBOX;
        if (!viewData.HasMaximizeButton)
            style &= ~User32.WS_MAXIMIZEBOX;
        User32.SetWindowLong(handle, User32.GWL_STYLE, style);
        if (!viewData.HasIcon)
            User32.SetWindowLong(handle, User32.GWL_EXSTYLE, User32.GetWindowLong(handle, User32.GWL_EXSTYLE) | User32.WS_EX_DLGMODALFRAME);
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape || !_viewModel.ViewData.CloseByEscape)
            return;

        // The view model may refuse; the window closes only when it agrees.
        Task.Run(async () =>
        {
            if (await _viewModel.RequestClose())
                _window.Dispatcher.Invoke(_window.Close);
        });
    }

    private void ViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _window.Dispatcher.BeginInvoke(() => _window.Title = _viewModel.Title);
    }

    /// <summary>
    /// The view model may close from any thread; the window is closed on its own.
    /// </summary>
    private void ViewModel_Closed(object sender, EventArgs e)
    {
        _window.Dispatcher.BeginInvoke(_window.Close);
    }
}
