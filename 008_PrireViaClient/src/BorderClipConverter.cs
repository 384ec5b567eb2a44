/*
 * Multi-value converter that turns an element's width, height and CornerRadius into a
 * rounded-rectangle geometry, suitable as a clip that follows a border's rounded corners. The
 * figure starts just after the top-left radius and walks clockwise, alternating a straight edge
 * with a quarter-circle arc for each corner.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PrireVia.Client
{
    public class BorderClipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects exactly width, height and CornerRadius, in that order; any other count or
            // type falls through to UnsetValue so the binding uses its fallback.
            if (values.Length == 3)
            {
                if (values[0] is double actualWidth && values[1] is double actualHeight &&
                    values[2] is CornerRadius cr)
                {

                    // A zero-size element, such as one not yet laid out, gets an empty geometry
                    // instead of a figure with degenerate arcs.
                    if (actualWidth < double.Epsilon || actualHeight < double.Epsilon)
                        return Geometry.Empty;
                    // Example with width 100, height 40 and radius 8: start (8,0), line to (92,0),
                    // arc to (100,8), line to (100,32), arc to (92,40), line to (8,40), arc to
                    // (0,32), line to (0,8), and arc back to (8,0).
                    PathGeometry clipGeometry = new PathGeometry
                    {
                        Figures = new PathFigureCollection
                    {
                            new PathFigure(
                                new Point(cr.TopLeft, 0),
                                new PathSegment[]
                                {
                                    new LineSegment(new Point(actualWidth - cr.TopRight, 0), false),
                                    new ArcSegment(new Point(actualWidth, cr.TopRight), new Size(cr.TopRight, cr.TopRight), 90, false, SweepDirection.Clockwise, false),
                                    new LineSegment(new Point(actualWidth, actualHeight - cr.BottomRight), false),
                                    new ArcSegment(new Point(actualWidth - cr.BottomRight, actualHeight), new Size(cr.BottomRight, cr.BottomRight), 90, false, SweepDirection.Clockwise, false),
                                    new LineSegment(new Point(cr.BottomLeft,actualHeight), false),
                                    new ArcSegment(new Point(0,actualHeight - cr.BottomLeft), new Size(cr.BottomLeft, cr.BottomLeft), 90, false, SweepDirection.Clockwise, false),
                                    new LineSegment(new Point(0,cr.TopLeft), false),
                                    new ArcSegment(new Point(cr.TopLeft,0), new Size(cr.TopLeft, cr.TopLeft), 90, false, SweepDirection.Clockwise, false)
                                }, false),
                    }
                    };
                    // Freezing makes the geometry read-only, which lets WPF share it without
                    // tracking changes.
                    clipGeometry.Freeze();
                    return clipGeometry;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; nothing maps a geometry back to sizes.
            throw new NotSupportedException();
        }
    }
}
