// Stand-in for the DotNetProjects.SVGImage package (not served here), with only the members the
// about and splash windows use: it reads an SVG's view box and its g, text and rect elements, so
// that texts and widths can be set by element id, and draws those rectangles and texts. It is not
// an SVG renderer: other elements, styles and transforms are not drawn.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using SVGImage.SVG.Shapes;

namespace SVGImage.SVG
{
    public class SVG
    {
        internal SVG(XElement root)
        {
            var viewBox = (string)root.Attribute("viewBox");
            if (viewBox != null)
            {
                var v = viewBox.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                ViewBox = new Rect(v[0], v[1], v[2], v[3]);
            }
            Elements = Shape.Read(root);
        }

        public Rect? ViewBox { get; }

        public IList<Shape> Elements { get; }
    }

    public class SVGRender
    {
        public SVG SVG { get; private set; }

        public DrawingGroup LoadDrawing(Stream stream)
        {
            SVG = new SVG(XDocument.Load(stream).Root);
            return CreateDrawing(SVG);
        }

        public DrawingGroup CreateDrawing(SVG svg)
        {
            var drawing = new DrawingGroup();
            foreach (var shape in svg.Elements)
                shape.Draw(drawing);
            return drawing;
        }
    }

    public class SVGImage : ContentControl
    {
        public void SetImage(Drawing drawing)
        {
            Content = new Image { Source = new DrawingImage(drawing) };
        }
    }
}

namespace SVGImage.SVG.Shapes
{
    public abstract class Shape
    {
        internal Shape(XElement element)
        {
            Id = (string)element.Attribute("id");
            X = Number(element, "x");
            Y = Number(element, "y");
            Fill = (string)element.Attribute("fill") ?? "Black";
        }

        public string Id { get; set; }

        internal double X { get; }

        internal double Y { get; }

        internal string Fill { get; }

        internal Brush FillBrush => Fill == "none" ? Brushes.Transparent : (Brush)new BrushConverter().ConvertFromInvariantString(Fill);

        internal abstract void Draw(DrawingGroup drawing);

        internal static double Number(XElement element, string name)
            => double.TryParse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;

        internal static IList<Shape> Read(XElement parent)
        {
            var shapes = new List<Shape>();
            foreach (var e in parent.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "g": shapes.Add(new Group(e)); break;
                    case "text": shapes.Add(new TextShape(e)); break;
                    case "rect": shapes.Add(new RectangleShape(e)); break;
                }
            }
            return shapes;
        }
    }

    public class Group : Shape
    {
        internal Group(XElement element) : base(element)
        {
            Elements = Read(element);
        }

        public IList<Shape> Elements { get; }

        internal override void Draw(DrawingGroup drawing)
        {
            foreach (var shape in Elements)
                shape.Draw(drawing);
        }
    }

    public class RectangleShape : Shape
    {
        internal RectangleShape(XElement element) : base(element)
        {
            Width = Number(element, "width");
            Height = Number(element, "height");
        }

        public double Width { get; set; }

        internal double Height { get; }

        internal override void Draw(DrawingGroup drawing)
        {
            drawing.Children.Add(new GeometryDrawing(FillBrush, null, new RectangleGeometry(new Rect(X, Y, Width, Height))));
        }
    }

    public class TextShape : Shape
    {
        internal TextShape(XElement element) : base(element)
        {
            Text = element.Value;
            var size = Number(element, "font-size");
            FontSize = size > 0 ? size : 12;
        }

        public string Text { get; set; }

        internal double FontSize { get; }

        internal override void Draw(DrawingGroup drawing)
        {
            // The font is always Segoe UI in this stub and a font-family attribute is ignored,
            // whereas SVG renderers apply font-family.
            var text = new FormattedText(Text ?? string.Empty, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), FontSize, FillBrush, 1.0);
            // y is the text's baseline in SVG.
            drawing.Children.Add(new GeometryDrawing(FillBrush, null, text.BuildGeometry(new Point(X, Y - text.Baseline))));
        }
    }
}
