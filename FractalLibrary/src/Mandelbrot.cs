/*
 * Draws the classic Mandelbrot set by iterating z -> z^2 + c from z = 0, with c the sample point
 * plus its dx, dy offset. Init sets the default view centred at -0.6, and the constructor applies
 * it.
 */
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    public class Mandelbrot : FractalSet
    {
        public override void Init()
        {
            Iterations = 512;
            RealCenter = -0.6;
            ImgCenter = 0.000;
            Scale = 0.005;
            RealC = 0.0;
            ImgC = 0.0;
            H = 0.000;
        }

        public override IFilter Clone()
        {
            return new Mandelbrot();
        }

        public Mandelbrot()
        {
            effectType = EffectType.Mandelbrot;
            fractalType = FractalType.Mandelbrot;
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

            int count = 0;
            double oldlen = 0d;
            double len = 0d;

            // len is |z|^2 from before this pass's update, so the bailout at 4 (radius 2) is seen
            // one pass after z crosses it.
            while ((count < this.maxIter) && (len < 4.0))
            {
                oldlen = len;

                xtemp2 = xtemp * xtemp;
                ytemp2 = ytemp * ytemp;
                ytemp = 2 * ytemp * xtemp + y;
                xtemp = xtemp2 - ytemp2 + x;

                len = xtemp2 + ytemp2;

                count++;
            }
            size = len;
            // Same smoothing as the other escape-time sets: count 10, oldlen 2, len 8 gives 10 -
            // 4/6 = 9.33.
            return (count < maxIter) ? count - (len-4.0) / (len - oldlen) : count;
        }
    }
}
