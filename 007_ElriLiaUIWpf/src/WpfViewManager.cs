using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ElriLia.UI.Wpf.Windows;
using ElriLia.ViewModel.ImageBased;
using ElriLia.ViewModel.News;
using ElriLia.ViewModel.Progress;
using MileRex.UI;
using MileRex.ViewModels;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;
using Ralvenor.UI.Wpf;

namespace ElriLia.UI.Wpf
{
    /// <summary>
    /// Shows each view model of the window manager in its own window, as a modal dialog. Called on
    /// a UI thread, the dialog runs there; called from a pool thread, it runs on a UI thread of its
    /// own. Either way the call returns once the window has closed.
    /// </summary>
    public class WpfViewManager : IViewManager
    {
        /// <summary>
        /// The window of each view model type.
        /// </summary>
        private static readonly Dictionary<Type, Func<Window>> Windows = new Dictionary<Type, Func<Window>>
        {
            { typeof(InstallProgressViewModel), () => new InstallProgressWindow() },
            { typeof(SplashViewModel), () => new SplashWindow() },
            { typeof(AboutViewModel), () => new AboutWindow() },
            { typeof(NewsViewModel), () => new NewsWindow() },
            { typeof(MainViewModel), () => new MainWindow() },
        };

        public Task<TResult> ShowModalAsync<TResult>(ViewModelExt<TResult> viewModel)
        {
            return Task.FromResult(Show(viewModel).DialogResult);
        }

        public Task ShowModalAsync(ViewModelExt viewModel)
        {
            Show(viewModel);
            return Task.CompletedTask;
        }

        private static T Show<T>(T viewModel) where T : ViewModelExt
        {
            return WpfDialogHelperBase.RunUsingDispatcher(Windows[viewModel.GetType()], () => viewModel);
        }
    }
}
