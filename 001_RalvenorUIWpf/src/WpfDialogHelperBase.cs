using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Wpf;

public static class WpfDialogHelperBase
{
    /// <summary>
    /// Window handles of the view models shown now, so a dialog can be owned by the window of
    /// another view model, whatever thread that window runs on.
    /// </summary>
    internal static readonly ConcurrentDictionary<ViewModelExt, IntPtr> ShownHandles = new();

    /// <summary>
    /// Builds the window and its view model on a UI thread, shows the window as a dialog owned by
    /// ownerHwnd and returns the view model once the window has closed. Called from a thread that
    /// is not STA (a pool thread), it runs on a thread of its own and blocks until the window closes.
    /// </summary>
    public static TVm RunUsingDispatcher<TWindow, TVm>(Func<TWindow> createWindow, Func<TVm> createViewModel, IntPtr ownerHwnd = default)
        where TWindow : Window
        where TVm : ViewModelExt
    {
        TVm vm = null;
        RunOnUiThread(() =>
        {
            vm = createViewModel();
            new WpfDialogHelper<TVm>(vm, createWindow(), null, ownerHwnd).ShowDialog();
        });
        return vm;
    }

    internal static void RunOnUiThread(Action action)
    {
        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
        {
            action();
            return;
        }

        ExceptionDispatchInfo error = null;
        var thread = new Thread(() =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                error = ExceptionDispatchInfo.Capture(e);
            }
            finally
            {
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        thread.Join();
        error?.Throw();
    }
}
