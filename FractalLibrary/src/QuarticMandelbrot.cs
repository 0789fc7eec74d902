/*
 * Draws the quartic Mandelbrot set by iterating z -> z^4 + c from z = 0, with c the offset sample
 * point. GetIndex returns a smoothed escape count, and Init holds the default view that the
 * constructor loads.
 */
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    public class QuarticMandelbrot : FractalSet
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
            return new QuarticMandelbrot();
        }

        public QuarticMandelbrot()
        {
            effectType = EffectType.QuarticMandelbrot;
            fractalType = FractalType.QuarticMandelbrot;
            Init();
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
            double yx = 0.0;

            int count = 0;
            double oldlen = 0d;
            double len = 0d;

            while ((count < this.maxIter) && (len < 4.0))
            {
                oldlen = len;

                xtemp2 = xtemp * xtemp;
                ytemp2 = ytemp * ytemp;
                // x^2, y^2 and xy are saved before xtemp changes, so the imaginary part 4x^3y -
                // 4xy^3 below still uses the old z.
                yx = xtemp * ytemp;
                // Real part of z^4: x^4 - 6x^2y^2 + y^4.
                xtemp = xtemp2 * xtemp2 - 6 * xtemp2 * ytemp2 + ytemp2 * ytemp2 + x;
                ytemp = 4 * xtemp2 * yx - 4 * yx * ytemp2 + y;

                len = xtemp2 + ytemp2;

                count++;
            }
            size = len;
            // The fraction places the crossing of 4 between the last two passes: count 3, oldlen
            // 1, len 9 gives 3 - 5/8 = 2.375.
            return (count < maxIter) ? count - (len - 4) / (len - oldlen) : count;
        }
    }
}
