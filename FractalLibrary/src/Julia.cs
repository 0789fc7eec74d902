/*
 * Draws Julia sets for z -> z^2 + c, where z starts at the offset sample point and c comes from
 * realC and imgC. JuliaPreset records a constant c together with a matching Scale. Init copies the
 * preset chosen by curIndex into the view settings, and GetIndex returns a smoothed escape count.
 */
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    public class JuliaPreset
    {
        public double RealC;
        public double ImgC;
        public double Scale;
        public JuliaPreset(double r, double i, double s)
        {
            this.RealC = r;
            this.ImgC = i;
            this.Scale = s;
        }
    }

    public class Julia : FractalSet
    {
        /// <summary>
        /// There are nineteen presets, so curIndex must stay within 0..18; Init indexes this array
        /// directly and throws outside that range.
        /// </summary>
        static public JuliaPreset[] Presets = new JuliaPreset[]
        {
            new JuliaPreset(-0.4,0.6,0.005),
            new JuliaPreset(-0.75,0.1,0.005),
            new JuliaPreset(-0.76,0.079,0.005),
            new JuliaPreset(0.0,0.641,0.005),
            new JuliaPreset(0.377,0.135,0.005),
            new JuliaPreset(0.257,0.001,0.005),
            new JuliaPreset(-1.7696,0.002991,0.0005),
            new JuliaPreset(-1.9668, 0.000006,0.00002),
            new JuliaPreset(-1.75,0.011,0.0005),
            new JuliaPreset(-1.25,0.028,0.005),
            new JuliaPreset(-1.236,0.096,0.005),
            new JuliaPreset(-1.16,0.25,0.005),
            new JuliaPreset(-0.75,0.02468,0.005),
            new JuliaPreset(-0.474,0.538,0.005),
            new JuliaPreset(-0.1607,1.037,0.005),
            new JuliaPreset(-0.1,0.65,0.005),
            new JuliaPreset(0.41,0.34,0.005),
            new JuliaPreset(0.4415, 0.3718, 0.005),
            new JuliaPreset(-1.9420, 0.00016, 0.000125)
        };

        /// <summary>
        /// Selects the preset that Init loads. It is already 0 when the constructor calls Init, so
        /// a new Julia starts on the first preset.
        /// </summary>
        public int curIndex = 0;

        public Julia()
        {
            effectType = EffectType.Mandelbrot;
            fractalType = FractalType.Julia;
            Init();
        }

        public override void Init()
        {
            Iterations = 512;
            RealCenter = 0.00;
            ImgCenter = 0.00;
            Scale = Presets[curIndex].Scale;
            RealC = Presets[curIndex].RealC;
            ImgC = Presets[curIndex].ImgC;
            H = 0.00;
        }

        public override IFilter Clone()
        {
            // The copy comes from the constructor, so it starts on preset 0 and takes no values
            // from this instance.
            return new Julia();
        }
        protected override double GetIndex(double x, double dx, double y, double dy, ref double size)
        {
            return GetIndex(x + dx, y + dy, ref size);
        }

        private double GetIndex(double x, double y, ref double size)
        {
            double xtemp = x * x;
            double ytemp = y * y;

            int count = 0;
            double oldlen = 0d;
            double len = 0d;

            while ((count < this.maxIter) && (len < 4.0))
            {
                oldlen = len;

                xtemp = x * x;
                ytemp = y * y;
                // y is overwritten first, but xtemp and ytemp already hold the old squares, so the
                // real part below still uses the previous z.
                y = 2 * x * y + this.imgC;
                x = xtemp - ytemp + this.realC;

                len = xtemp + ytemp;

                count++;
            }
            size = len;
            // This equals count - (len - 4) / (len - oldlen): count 7, oldlen 2, len 10 gives 6 +
            // 2/8 = 6.25.
            return (count < maxIter) ? count - 1 + (4.0 - oldlen) / (len - oldlen) : count;
        }
    }
}
