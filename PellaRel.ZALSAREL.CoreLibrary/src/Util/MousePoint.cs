/*
 * Holds an integer X/Y pair and converts it to a WPF Point of doubles.
 */
using System.Security.Principal;
using System.Windows;

namespace PellaRel.ZALSAREL.CoreLibrary.Util;

public struct MousePoint
{
    public int X;
    public int Y;

    public static Point ToPoint(MousePoint point) => new((double)point.X, (double)point.Y);
}
