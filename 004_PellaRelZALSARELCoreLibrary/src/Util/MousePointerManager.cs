/*
 * Records the mouse cursor position on construction and moves the cursor through user32, later
 * returning it to that recorded spot.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    public struct MousePoint
    {
        public int X;
        public int Y;

        public static Point ToPoint(MousePoint point) => new Point(point.X, point.Y);
    }

    public class MousePointerManager
    {
        Point _mouse;

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out MousePoint lpPoint);

        public MousePointerManager()
        {
            GetCursorPos(out MousePoint point);
            this._mouse = MousePoint.ToPoint(point);
        }

        /// <summary>
        /// The getter returns the position saved at construction; the setter moves the cursor
        /// without updating it, so RestoreCursorPosition still returns to the original spot.
        /// </summary>
        public Point MousePointer
        {
            get => this._mouse;
            set
            {
                // checked throws OverflowException for coordinates outside the int range;
                // fractions are truncated.
                SetCursorPos(checked((int)value.X), checked((int)value.Y));
            }
        }

        public void RestoreCursorPosition()
        {
            SetCursorPos(checked((int)this._mouse.X), checked((int)this._mouse.Y));
        }
    }
}
