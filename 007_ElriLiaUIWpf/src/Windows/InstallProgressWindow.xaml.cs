using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvenor.UI.Wpf;
using Ralvenor.UI.Common.ViewModels;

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
