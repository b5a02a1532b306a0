/*
 * Hosts the main setup window for a MainViewModel and connects window events to it. Once loaded,
 * the window hands its native handle to the view model and subscribes to the view model's close
 * request. Closing is one-way. A user close is cancelled and sent to the view model's Exit on a
 * worker thread. The window actually closes only after the view model raises OnRequestClose, which
 * sets _closeRequested first.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;
using MileRex.UI.Views;
using MileRex.ViewModels.SupportRequest;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Wpf;
using MileRex.Model.Shared.UIInteraction;
using Key = System.Windows.Input.Key;

namespace MileRex.UI {
    // ReSharper disable once RedundantExtendsListEntry
    public partial class MainWindow : System.Windows.Window {
        /// <summary>
        /// Set only by the OnRequestClose handler, so Window_Closing can tell a view-model close
        /// from a user close.
        /// </summary>
        bool _closeRequested;

        public MainWindow() {
            InitializeComponent();
            // WPF implicit styles match the exact type, so the Window style must be applied to
            // this derived class by hand.
            Style = (System.Windows.Style)FindResource(typeof(System.Windows.Window));

            // Under Wine, the width is raised by one and restored after load, which forces a fresh
            // layout pass.
            if (PlatformsHelper.IsRunningUnderWine()) { // do a hack per https://github.com/mono/mono/issues/16883
                Loaded += (_, _) => {
                    double ww = Width;

                    Width = Width + 1; // and then back

                    Width = ww;
                };
            }

            Loaded += MainWindow_Loaded;

            PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            switch (key) {
                // F1 opens help only while the help button is visible.
                case Key.F1 when DataContext is MainViewModel { HideHelpButton: false } vm:
                    vm.ShowHelp();
                    break;

                case Key.Escape:
                    if (DataContext is MainViewModel vm2 && vm2.IsSpecialTask) {
                        // Exit runs on the thread pool so the UI thread is not blocked.
                        Task.Run(() => vm2.Exit());
                    }
                    break;
            }
        }

        void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.LoadCompanyResources();

            MainViewModel? vm = DataContext as MainViewModel;

            this.Activate();
            this.Focus();

            if (vm != null) {
                vm.Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

                vm.OnRequestClose += (s, e1) => {
                    _closeRequested = true;
                    // The event may come from a worker thread, so Close is run through the
                    // dispatcher.
                    Dispatcher.Invoke(() => { Close(); });
                };
            }
        }

        void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }

        protected override void OnContentRendered(EventArgs e) {
            base.OnContentRendered(e);
            Topmost = false;
        }

        /// <summary>
        /// Together with OnContentRendered, this brings the window to the front on first show
        /// without keeping it above other windows.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            Topmost = true;
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!_closeRequested) {
                MainViewModel? vm = DataContext as MainViewModel;
                if (vm != null) {
                    e.Cancel = true;
                    Task.Run(() => vm.Exit());
                }
            }
        }
    }
}
