/*
 * Pushes a displacement map a short distance in the direction radAngle, using the same soft
 * falloff as LiquifyMove, with strength taken from Int1. It returns the image rebuilt by
 * Deform.UpdateMapAndDeform.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class LiquifyPushLeft : Filter
    {
        public override void Init()
        {
            effectType = EffectType.FilterBrushLiquifyPushLeft;
            info.Initialize(this.effectType, false, false, true, 
                new IntParameter(LanguageItem.lang_LiquifyMove,
                20, 0, 100,
                LanguageItem.lang_opacity,
                ""));
        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyPushLeft());
        }

        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.MoveFilter;
        }

        /// <summary>
        /// This is the push direction in radians, read through cos and sin, and it must be set
        /// before Move is called.
        /// </summary>
        public double radAngle = 0.0;

        public LiquifyPushLeft()
        {
            this.Init();
        }

        public Bitmap Move(Bitmap srcImg, Bitmap orgImg, double[, ,] defmap, int X, int Y)
        {
            // A strength of zero returns a copy and leaves defmap untouched.
            if (info.Int1 == 0) return (Bitmap)srcImg.Clone();

            int W = srcImg.Width;
            int H = srcImg.Height;

            double[, ,] mapc = new double[W, H, 2];
            double xd, yd;

            double cx = W / 2.0;
            double cy = H / 2.0;

            double r = Math.Min(cx, cy);

            // An Int1 of 20 gives a 2-pixel push; at angle 0 that means p is 2 and q is 0, a
            // purely horizontal push.
            double w = info.Int1/10.0;

            double p = w * Math.Cos(radAngle);
            double q = w * Math.Sin(radAngle);

            int max_x = defmap.GetLength(0);
            int max_y = defmap.GetLength(1);

            if (X < 0) X = 0;
            if (Y < 0) Y = 0;
            for (int x = 0; x < W; x++)
            {
                double dx = x - cx;

                for (int y = 0; y < H; y++)
                {
                    double dy = MyMath.Pythagoras(dx, (y - cy)) * 2 / r;
                    // The falloff is 1 at the centre, about 0.37 at half of r and almost 0 at r,
                    // without the extra scaling factor that LiquifyMove applies.
                    double s = Math.Exp(-Math.Abs(dy * dy * dy));
                    double[] c = Deform.ClampBilinear(X + x - p * s, Y + y - q * s, defmap, max_x, max_y);
                    xd = c[0];
                    yd = c[1];
                    if (xd < 0) xd = 0;
                    if (yd < 0) yd = 0;
                    if (xd >= max_x) xd = max_x - 1;
                    if (yd >= max_y) yd = max_y - 1;
                    mapc[x, y, 0] = xd;
                    mapc[x, y, 1] = yd;
                }
            }
            return Deform.UpdateMapAndDeform(srcImg, orgImg, defmap, X, Y, mapc);
        }
    }
}
