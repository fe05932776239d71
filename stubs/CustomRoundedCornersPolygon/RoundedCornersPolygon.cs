// Stand-in for the third-party WPF control CustomRoundedCornersPolygon.RoundedCornersPolygon
// (not served as a package). Own code, written from its callers in Galbetor's key layouts: a
// Shape that draws a polygon whose corners are rounded with arcs of radius ArcRoundness.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CustomRoundedCornersPolygon
{
    /// <summary>
    /// A polygon with rounded corners. Data holds the outline for use as a Path geometry.
    /// </summary>
    public class RoundedCornersPolygon : Shape
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
            "Points", typeof(PointCollection), typeof(RoundedCornersPolygon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcRoundnessProperty = DependencyProperty.Register(
            "ArcRoundness", typeof(double), typeof(RoundedCornersPolygon),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register(
            "IsClosed", typeof(bool), typeof(RoundedCornersPolygon),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The corner points, in drawing order.
        /// </summary>
        public PointCollection Points
        {
            get => (PointCollection)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        /// <summary>
        /// The corner radius. It is limited to half of the shorter edge at each corner.
        /// </summary>
        public double ArcRoundness
        {
            get => (double)GetValue(ArcRoundnessProperty);
            set => SetValue(ArcRoundnessProperty, value);
        }

        /// <summary>
        /// Whether the last point joins the first one (and that corner is rounded too).
        /// </summary>
        public bool IsClosed
        {
            get => (bool)GetValue(IsClosedProperty);
            set => SetValue(IsClosedProperty, value);
        }

        /// <summary>
        /// The outline geometry.
        /// </summary>
        public Geometry Data => BuildGeometry();

        protected override Geometry DefiningGeometry => BuildGeometry();

        private Geometry BuildGeometry()
        {
            var points = Points;
            var geometry = new PathGeometry();
            if (points == null || points.Count < 2)
            {
                return geometry;
            }
            int n = points.Count;
            var figure = new PathFigure { IsClosed = IsClosed, IsFilled = true };
            bool first = true;
            for (int k = 0; k < n; k++)
            {
                Point corner = points[k];
                bool endPoint = !IsClosed && (k == 0 || k == n - 1);
                if (endPoint || ArcRoundness <= 0)
                {
                    Add(figure, corner, ref first);
                    continue;
                }
                Point prev = points[(k - 1 + n) % n];
                Point next = points[(k + 1) % n];
                Vector toPrev = prev - corner;
                Vector toNext = next - corner;
                double r = Math.Min(ArcRoundness, Math.Min(toPrev.Length, toNext.Length) / 2);
                if (r <= 0)
                {
                    Add(figure, corner, ref first);
                    continue;
                }
                toPrev.Normalize();
                toNext.Normalize();
                Point arcStart = corner + toPrev * r;
                Point arcEnd = corner + toNext * r;
                // With y pointing down, a positive cross product is a clockwise turn on screen.
                double cross = Vector.CrossProduct(corner - prev, next - corner);
                Add(figure, arcStart, ref first);
                figure.Segments.Add(new ArcSegment(arcEnd, new Size(r, r), 0, false,
                    cross > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
            }
            geometry.Figures.Add(figure);
            return geometry;
        }

        private static void Add(PathFigure figure, Point point, ref bool first)
        {
            if (first)
            {
                figure.StartPoint = point;
                first = false;
            }
            else
            {
                figure.Segments.Add(new LineSegment(point, true));
            }
        }
    }
}
