// Stand-in for the desktop framework's System.Windows.Point (WindowsBase): a screen point with
// double coordinates, as the core library's MousePointerManager keeps the cursor position.
namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
