/*
 * Draws the Newton fractal for f(z) = z^3 - 1. Starting from the sample point, z steps back by a
 * times f(z)/f'(z) until |f(z)|^2 drops to the threshold or maxIter is reached. The smoothed step
 * count is the index, and Init sets a default of 100 iterations.
 */
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    public class Newton : FractalSet
    {

        public override void Init()
        {
            Iterations = 100;
            RealCenter = -0.000;
            ImgCenter = 0.000;
            Scale = 0.005;
            RealC = 0.0;
            ImgC = 0.0;
            H = 0.000;
        }

        public override IFilter Clone()
        {
            return new Newton();
        }

        public Newton()
        {
            effectType = EffectType.Newton;
            fractalType = FractalType.Newton;
            Init();
        }
        protected override double GetIndex(double x, double dx, double y, double dy, ref double size)
        {
            return GetIndex(x + dx, y + dy, ref size);
        }
        private double GetIndex(double x, double y, ref double size)
        {
            // a is the step factor. It is passed through Utility.Clamp with bounds 0.5 and 1.0 and
            // stored back before use.
            a = Utility.Clamp(a, 0.5, 1.0);

            double zx = x;
            double zy = y;
            int itr = 0;

            // set the initial next and prev of x to 1 so error is big
            double next = 1.0f;
            double prev = 1.0f;

            // converge threshold
            double converge = 0.000001;
            while (itr < this.maxIter && next > converge)
            {
                // save next as prev;
                prev = next;

                // f(z) = z^3 - 1
                double xx = zx * zx;
                double yy = zy * zy;

                double zxn = xx * zx - 3 * zx * yy - 1;
                double zyn = 3 * xx * zy - zy * yy;

                next = zxn * zxn + zyn * zyn;

                // f'(z) = 3 * z^2
                double fpx = 3 * (xx - yy);
                double fpy = 3 * (2 * zy * zx);

                double dist = fpx * fpx + fpy * fpy;
                double qx = 1;
                double qy = 1;
                // f'(z) is zero only at z = 0. There the quotient keeps its default (1, 1), so z
                // is moved off that point instead of dividing by zero.
                if (dist != 0)
                {
                    // f/f' is computed as f times the conjugate of f', divided by |f'|^2.
                    qx = (zxn * fpx + zyn * fpy) / dist;
                    qy = (zyn * fpx - zxn * fpy) / dist;
                }

                zx -= a * qx;
                zy -= a * qy;

                itr++;
            }
            // size reports maxIter here rather than a magnitude.
            size = this.maxIter;
            if (itr < maxIter)
            {
                // On convergence prev > converge >= next, so z lies in [0, 1): itr 6, prev 1e-5
                // and next 1e-7 give z of about 0.09 and an index of about 5.91.
                double z = (next - converge) / (next - prev);
                return itr - z;
            }
            return itr;
        }
    }
}
