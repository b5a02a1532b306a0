/*
 * Shows a splash screen built from an SVG resource, with a progress bar and status text laid over
 * it. When a SplashViewModel becomes the data context, colours and margins are set, the view model
 * gets a redraw callback, and the SVG is loaded and sized. After the window loads, the view model
 * is told through Loaded. Each redraw refills the tagline texts, clears the status text and resets
 * the progress element before drawing. The first close is held back to play a close storyboard;
 * after that the view model is flagged and the window really closes.
 */
using ElriLia.ViewModel.ImageBased;
using SVGImage.SVG;
using SVGImage.SVG.Shapes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Ralvenor.UI.Wpf;

namespace ElriLia.UI.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        private SVGRender _render;
        /// <summary>
        /// Set by the first close request; it lets the second Close, issued when the storyboard
        /// completes, go through.
        /// </summary>
        private bool closeStoryBoardStarted;
        /// <summary>
        /// Guards the check-and-set of closeStoryBoardStarted.
        /// </summary>
        private object lockObj = new object();

        public SplashWindow()
        {
            InitializeComponent();

            Style = (Style)FindResource(typeof(Window));

            DataContextChanged += DataContextInitialized;
            Loaded += WindowLoaded;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.LoadCompanyResources();
            // Company resources are loaded before the view model learns that the window is loaded.
            var vm = DataContext as SplashViewModel;
            if (vm == null)
                return;

            vm.Loaded();
        }

        private void DataContextInitialized(object sender, DependencyPropertyChangedEventArgs e)
        {
            SplashViewModel vm = DataContext as SplashViewModel;
            if (vm == null)
                return;
            SetColors(vm);

            vm.RefreshImage = m => { RefreshImage(m); };
            LoadImage();
        }

        private void SetColors(SplashViewModel vm)
        {
            string foreground1;
            string foreground2;
            // Types 1 and 2 share one pair of colours, and any other type gets the other pair.
            // BrushConverter accepts both the #RRGGBB and #AARRGGBB forms.
            if (vm.IsType1 || vm.IsType2)
            {
                foreground1 = "#ff6900";
                foreground2 = "#FFf4f4f4";
            }
            else
            {
                foreground1 = "#FFff6900";
                foreground2 = "#FF314158";
            }

            // Both the bar and the status line are inset 36 units from each side. The bar sits 20
            // units above the text: 58 against 38 from the bottom.
            progress.Margin = new Thickness(36, 0, 36, 58);
            statusTextBlock.Margin = new Thickness(36, 0, 36, 38);
            progress.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(foreground1);
            statusTextBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(foreground2);
        }

        private void LoadImage()
        {
            SplashViewModel vm = DataContext as SplashViewModel;
            if (vm == null)
                return;

            _render = new SVGRender();

            System.IO.Stream stream = null;
            // The Uri constructor needs an absolute URI string, so ImageSource must not be
            // relative.
            StreamResourceInfo sri = Application.GetResourceStream(new Uri(vm.ImageSource));
            if (sri != null) stream = sri.Stream;

            if (stream != null)
            {
                _render.LoadDrawing(stream);

                // Only the product name is set here; the other texts are filled on every redraw in
                // RefreshImageSource.
                SetPropertyName("product-name", vm.ProgramName, _render.SVG.Elements);

                // The SVG must declare a viewBox, because reading .Value of a missing one throws.
                Height = _render.SVG.ViewBox.Value.Height;
                Width = _render.SVG.ViewBox.Value.Width;

                RefreshImage(vm);
            }
        }

        private void RefreshImage(ImageBasedViewModelBase vm)
        {
            if (_render == null) return;

            // InvokeAsync queues the work and returns at once, so a view model calling back from a
            // worker thread is not blocked while the drawing is built.
            svgImage.Dispatcher.InvokeAsync(() =>
            {
                // The cast expects the callback to pass a SplashViewModel; any other type throws
                // here on the UI thread.
                svgImage.SetImage(RefreshImageSource((SplashViewModel)vm));
                // The progress bar becomes visible with the first drawing and stays visible after
                // that.
                if (progress.Visibility != System.Windows.Visibility.Visible) progress.Visibility = System.Windows.Visibility.Visible;
            });
        }

        private System.Windows.Media.Drawing RefreshImageSource(SplashViewModel vm)
        {
            // The status text is cleared and the progress element's width is set to 0 on each
            // redraw, so every drawing starts from an empty bar.
            SetPropertyName("status", string.Empty, _render.SVG.Elements);
            SetPropertyName("tagline-string-1", vm.Tag1, _render.SVG.Elements);
            SetPropertyName("tagline-string-2", vm.Tag2, _render.SVG.Elements);
            SetPropertyName("tagline-string-3", vm.Tag3, _render.SVG.Elements);
            SetPropertyName("tagline-string-4", vm.Tag4, _render.SVG.Elements);
            SetPropertyName("progress-status", 0, _render.SVG.Elements);

            var drawing = _render.CreateDrawing(_render.SVG);

            return drawing;
        }

        private void SetPropertyName(string propName, object propValue, IList<Shape> shapes)
        {
            foreach (Shape shape in shapes)
            {
                if (shape.Id == propName)
                {
                    var textShape = shape as TextShape;
                    if (textShape != null)
                    {
                        textShape.Text = (string)propValue;
                    }
                    else
                    {
                        var rectShape = shape as RectangleShape;
                        if (rectShape != null)
                        {
                            rectShape.Width = Convert.ToDouble(propValue);
                        }
                    }
                }
                var group = shape as Group;
                if (group != null)
                {
                    SetPropertyName(propName, propValue, group.Elements);
                }
            }
        }

        /// <summary>
        /// Returns the first text or width found for the id, or null if none is found. It descends
        /// into a group only when that group itself bears the id.
        /// </summary>
        private object GetPropertyName(string propName, IList<Shape> shapes)
        {
            foreach (Shape shape in shapes)
            {
                if (shape.Id == propName)
                {
                    var textShape = shape as TextShape;
                    if (textShape != null)
                    {
                        return textShape.Text;
                    }
                    var rectShape = shape as RectangleShape;
                    if (rectShape != null)
                    {
                        return rectShape.Width;
                    }

                    var group = shape as Group;
                    if (group != null)
                    {
                        var prop = GetPropertyName(propName, group.Elements);
                        if (prop != null)
                        {
                            return prop;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// On the first close request, the storyboard starts and the close is cancelled. When the
        /// storyboard completes, Close runs again, and the flag makes this handler return without
        /// cancelling, so the window closes. If there is no storyboard resource, the first request
        /// closes the window at once.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (closeStoryBoardStarted)
            {
                return;
            }

            // The flag is checked again under the lock, so two requests that both pass the first
            // check cannot both start the storyboard.
            lock (lockObj)
            {
                if (closeStoryBoardStarted)
                {
                    return;
                }
                closeStoryBoardStarted = true;
            }

            object closingElement = TryFindResource("closeStoryboard");
            if (closingElement == null)
            {
                return;
            }

            Storyboard sb = closingElement as Storyboard;
            if (sb != null)
            {
                // The handler is attached before Begin so that the completion is not missed.
                sb.Completed += closeStoryBoard_Completed;
                sb.Begin();
                e.Cancel = true;
            }
        }

        void closeStoryBoard_Completed(object sender, EventArgs e)
        {
            SplashViewModel vm = DataContext as SplashViewModel;
            if (vm != null)
            {
                // The view model is flagged before Close, so the flag is already set by the time
                // the window goes away.
                vm.WindowClosed = true;
            }
            Close();
        }
    }
}
