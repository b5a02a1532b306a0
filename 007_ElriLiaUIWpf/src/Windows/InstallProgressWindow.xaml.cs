using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvenor.UI.Wpf;
using Ralvenor.UI.Common.ViewModels;
using ElriLia.ViewModel.Progress;

namespace ElriLia.UI.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for InstallProgressWindow.xaml
    /// </summary>
    public partial class InstallProgressWindow : Window
    {
        public InstallProgressWindow()
        {
            InitializeComponent();

            PreviewKeyDown += ResizableWindow_OnPreviewKeyDown;
            Loaded += InstallProgressWindow_Loaded;
        }

        private void InstallProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadCompanyResources();

            // The window manager starts the work before the window is shown; a run that has ended
            // by now closed its view model (1, 2 or 3) before the window could hear of it.
            if (DataContext is InstallProgressViewModel { DialogResult: not 0 })
                Close();
        }

        /// <summary>
        /// Only Enter is acted on, and the event is not marked handled.
        /// </summary>
        private void ResizableWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            switch (key)
            {
                case Key.Enter:
                    var vm = DataContext as ViewModelExt;
                    if (vm != null)
                    {
                        // RequestClose is awaited off the UI thread. Close is marshalled back
                        // through the Dispatcher because the window may only be touched on its own
                        // thread.
                        Task.Run(async () =>
                        {
                            if (await vm.RequestClose())
                            {
                                Dispatcher.Invoke(() => Close());
                            }
                        });
                    }
                    break;
            }
        }
    }
}
