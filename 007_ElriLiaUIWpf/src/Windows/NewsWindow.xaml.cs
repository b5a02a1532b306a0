/*
 * Hosts the news content in a resizable window and applies the application's Window style, looked
 * up by type key.
 */
using Ralvenor.UI.Wpf;
using System.Windows;
using NLog;

namespace ElriLia.UI.Wpf.Windows
{
    /// <summary>
    /// Логика взаимодействия для NewsWindow.xaml
    /// </summary>
    public partial class NewsWindow : ResizableWindow
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public NewsWindow()
        {
            InitializeComponent();

            Style = (Style)FindResource(typeof(Window));
        }

    }
}
