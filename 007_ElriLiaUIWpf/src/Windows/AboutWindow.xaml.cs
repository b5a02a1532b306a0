/*
 * Runs an About dialog drawn from an SVG resource. Once an AboutViewModel becomes the data
 * context, the SVG is loaded and its named text elements are filled from the view model. The
 * window is then sized to the image's view box and the drawing is rendered, and the view model
 * gets a callback so it can ask for a redraw later. Clicks and mouse moves are tested against
 * fixed rectangles in window coordinates. A hit closes the window or opens a web or mail target
 * through the shell; a click anywhere else drags the window.
 */
using ElriLia.ViewModel.ImageBased;
using MileRex.Model.Shared;
using SVGImage.SVG;
using SVGImage.SVG.Shapes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using NLog;
using Ralvenor.UI.Wpf;

namespace ElriLia.UI.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the parsed SVG between the first load and later redraws; while it is null,
        /// RefreshImage does nothing.
        /// </summary>
        private SVGRender _render;
        /// <summary>
        /// The cursor in effect when the view model arrived, restored by OnMouseMove when the
        /// pointer leaves every hot area.
        /// </summary>
        private Cursor _cursor;
        /// <summary>
        /// The mail target for the support area, set in LoadImage; it stays null if no image stream
        /// was found.
        /// </summary>
        private string _supportEmail;

        public AboutWindow()
        {
            InitializeComponent();

            // Applies the style registered under the Window type key, because an implicit Window
            // style is not picked up by a derived window class on its own.
            Style = (Style)FindResource(typeof(Window));

            DataContextChanged += DataContextInitialized;
            Loaded += AboutWindow_Loaded;
        }

        private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadCompanyResources();
        }

        private void DataContextInitialized(object sender, DependencyPropertyChangedEventArgs e)
        {
            AboutViewModel vm = DataContext as AboutViewModel;
            if (vm == null)
                return;

            // Lets the view model trigger a redraw later; the lambda captures this window.
            vm.RefreshImage = m => { RefreshImage(m); };
            LoadImage();

            _cursor = Cursor;
        }

        private void LoadImage()
        {
            AboutViewModel vm = DataContext as AboutViewModel;
            if (vm == null)
                return;

            _render = new SVGRender();
            Stream stream = null;
            // The Uri constructor needs an absolute URI string, so ImageSource must not be
            // relative.
            StreamResourceInfo sri = Application.GetResourceStream(new Uri(vm.ImageSource));
            if (sri != null) stream = sri.Stream;

            if (stream != null)
            {
                _render.LoadDrawing(stream);

                // Each call fills every SVG element with that id, so all texts are in place before
                // the first drawing is created.
                SetPropertyName("product-name", vm.ProgramName, _render.SVG.Elements);
                SetPropertyName("product-version", vm.ProgramVersion, _render.SVG.Elements);
                SetPropertyName("copyright", vm.Copyright, _render.SVG.Elements);

                SetPropertyName("commerce-dept", vm.SalesDeptHeader, _render.SVG.Elements);
                SetPropertyName("support", vm.SupportHeader2, _render.SVG.Elements);
                SetPropertyName("info-service", vm.InfoServiceHeader, _render.SVG.Elements);
                SetPropertyName("updates", vm.UpdatesHeader, _render.SVG.Elements);

                // A fixed fallback is used when the view model gives no address, so the check
                // below always passes.
                _supportEmail = !string.IsNullOrWhiteSpace(vm.SupportEmail) ? vm.SupportEmail : "support@vendor.example";

                if (!string.IsNullOrWhiteSpace(_supportEmail))
                {
                    SetPropertyName("link-support", _supportEmail, _render.SVG.Elements);
                }
                SetPropertyName("link-commerce-dept", "sales@vendor.example", _render.SVG.Elements);
                SetPropertyName("link-info-service", "www.vendor.example", _render.SVG.Elements);
                SetPropertyName("link-updates", "ftp.vendor.example", _render.SVG.Elements);

                SetPropertyName("elrilia-version", vm.ElriLiaVersion, _render.SVG.Elements);

                // The SVG must declare a viewBox, because reading .Value of a missing one throws.
                // The maxima below stop the window from being enlarged past the image size.
                Height = _render.SVG.ViewBox.Value.Height;
                Width = _render.SVG.ViewBox.Value.Width;

                MaxHeight = Height;
                MaxWidth = Width;

                RefreshImage(vm);
            }
        }

        private void RefreshImage(ImageBasedViewModelBase vm)
        {
            if (_render == null) return;

            // Invoke blocks the caller until the UI thread has built and set the drawing, so this
            // can be called from a worker thread.
            svgImage.Dispatcher.Invoke(() =>
            {
                svgImage.SetImage(RefreshImageSource());
            });
        }

        private System.Windows.Media.Drawing RefreshImageSource()
        {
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
        /// Returns the first matching text or rectangle width found at this level. It descends into
        /// a group only when that group itself has the requested id, and returns null when nothing
        /// matches.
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

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            // The rectangles do not overlap, so at most one action runs per click.
            if (IsExit(point))
            {
                this.Close();
            }
            else if (IsSite(point))
            {
                // UseShellExecute lets the shell open the address with its registered handler;
                // without it, Process.Start would try to run the address as an executable.
                Process.Start(new ProcessStartInfo(CommonInfo.DefaultSite) { UseShellExecute = true });
            }
            else if (IsUpdates(point))
            {
                Process.Start(new ProcessStartInfo(CommonInfo.UpdatesFtp) { UseShellExecute = true });
            }
            else if (IsInfo(point))
            {
                string sales = "sales@vendor.example";
                Process.Start(new ProcessStartInfo("mailto:" + sales) { UseShellExecute = true });
            }
            else if (IsSupport(point))
            {
                Process.Start(new ProcessStartInfo("mailto:" + _supportEmail) { UseShellExecute = true });
            }
            else
            {
                // A press outside every hot area starts a window drag. DragMove needs the left
                // button to be down, which holds inside this handler.
                this.DragMove();
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            switch (key)
            {
                case Key.Enter:
                case Key.Escape:
                    // Enter and Escape both close the dialog; other keys pass through unhandled.
                    this.Close();
                    return;

            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            // Shows a hand over any clickable area and restores the saved cursor everywhere else.
            if (IsSite(point) || IsInfo(point) || IsSupport(point) || IsExit(point) || IsUpdates(point))
            {
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }
            else
            {
                this.Cursor = _cursor;
            }
        }

        private bool IsExit(Point point)
        {
            // The bounds are exclusive window coordinates: (250, 220) is inside, while any point
            // with X = 193 or Y = 236 is outside.
            return point.X > 193 && point.X < 319 && point.Y > 208 && point.Y < 236;
        }

        private bool IsSite(Point point)
        {
            return point.X > 172 && point.X < 236 && point.Y > 156 && point.Y < 169;
        }

        private bool IsUpdates(Point point)
        {
            return point.X > 182 && point.X < 236 && point.Y > 174 && point.Y < 187;
        }

        private bool IsInfo(Point point)
        {
            return point.X > 412 && point.X < 482 && point.Y > 156 && point.Y < 169;
        }

        private bool IsSupport(Point point)
        {
            return point.X > 410 && point.X < 482 && point.Y > 174 && point.Y < 187;
        }

        /// <summary>
        /// True only when the data context is an image-based view model with IsType3 set; false for
        /// any other data context, including null.
        /// </summary>
        private bool IsType3()
        {
            var vm = DataContext as ImageBasedViewModelBase;
            return (vm != null ? vm.IsType3 : false);
        }
    }
}
