// Minimal shims for the WPF names the linked keyboard files use (the test runs on plain
// net10.0), plus the K500 client members Protocol.Profile reads.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows
{
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum Visibility { Visible, Hidden, Collapsed }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }
}

namespace System.Windows.Media
{
    public class PointCollection : List<System.Windows.Point>
    {
    }

    public class Geometry
    {
    }
}

namespace CustomRoundedCornersPolygon
{
    public class RoundedCornersPolygon
    {
        public PointCollection Points { get; set; }
        public double ArcRoundness { get; set; }
        public bool IsClosed { get; set; }
        public Geometry Data => new Geometry();
    }
}

namespace Galbetor.Module.K500
{
    public class DeviceClient : Galbetor.Tests.Mice.MouseClientShim { }
}
