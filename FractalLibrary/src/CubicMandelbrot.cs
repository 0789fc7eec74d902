/*
 * Draws the cubic Mandelbrot set. Each sample point, offset by dx and dy, becomes c in z -> z^3 +
 * c, iterated from z = 0, and GetIndex returns a smoothed escape count. The constructor sets the
 * type tags and then runs Init to load the default view.
 */
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    public class CubicMandelbrot : FractalSet
    {
        public override void Init()
        {
            Iterations = 512;
            RealCenter = -0.000;
            ImgCenter = 0.000;
            Scale = 0.005;
            RealC = 0.0;
            ImgC = 0.0;
            H = 0.000;
        }

        public override IFilter Clone()
        {
            return new CubicMandelbrot();
        }
        protected override double GetIndex(double x, double dx, double y, double dy, ref double size)
        {
            return GetIndex(x + dx, y + dy, ref size);
        }

        private double GetIndex(double x, double y, ref double size)
        {
            double xtemp = 0.0;
            double ytemp = 0.0;
            double xtemp2 = 0.0;
            double ytemp2 = 0.0;

            int count = 0;
            double oldlen = 0d;
            double len = 0d;

            while ((count < this.maxIter) && (len < 4.0))
            {
                oldlen = len;

                xtemp2 = xtemp * xtemp;
                ytemp2 = ytemp * ytemp;
                // The imaginary part 3x^2y - y^3 is computed first; ytemp2 keeps the old y squared
                // and xtemp is still the old value, so the real part below still uses the previous
                // z.
                ytemp = 3 * xtemp2 * ytemp - ytemp * ytemp2 + y;
                xtemp = xtemp2 * xtemp - 3 * xtemp * ytemp2 + x;

                len = xtemp2 + ytemp2;

                count++;
            }
            size = len;
            // On escape oldlen < 4 <= len, so the fraction lies in (0, 1]: count 5, oldlen 3, len
            // 6 gives 5 - 2/3 = 4.33. Points that never escape return count unsmoothed.
            return (count < maxIter) ? count - (len - 4) / (len - oldlen) : count;
        }

        public CubicMandelbrot()
        {
            this.effectType = EffectType.CubicMandelbrot;
            fractalType = FractalType.CubicMandelbrot;
            Init();
        }
    }
}
