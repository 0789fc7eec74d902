/*
 * A point of two doubles and the gradient shapes. Bilinear and EHORIZONTAL are aliases of BiLinear
 * and Horizontal, so each pair compares equal.
 */
using System.Windows.Forms;

namespace RenleZa
{
    public struct FloatPoint
    {
        public double X;
        public double Y;
    }
    public enum GradientType
    {
        Linear,
        BiLinear,
        Radial,
        Square,
        Polygon,
        Horizontal,
        Axial,
        Continuous,
        NONE,
        Bilinear = BiLinear,
        EHORIZONTAL = Horizontal
    }
}
