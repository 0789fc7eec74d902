/*
 * Twists a displacement map inside a circular brush. Rotate turns each point within radius r about
 * the brush centre by an angle that is largest at the centre and zero at the rim, then samples
 * defmap there. Points outside the circle are copied unchanged, and the patch is passed to
 * Deform.UpdateMapAndDeform.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class LiquifyRotate : Filter
    {

        public override void Init()
        {
            effectType = EffectType.FilterBrushLiquifyRotate;
            info.Initialize(this.effectType, false, false, true, 
                new IntParameter[] {
                new IntParameter(LanguageItem.lang_rotate,
                10, 0, 100,
                LanguageItem.lang_power,
                "") },
                new BoolParameter[] {
                new BoolParameter(
                                   LanguageItem.lang_clockwise,
                                   true,
                                   LanguageItem.lang_clockwiselabel) });

        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyRotate());
        }

        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.MoveFilter;
        }
        public LiquifyRotate()
        {

            this.Init();
        }


        public Bitmap Rotate(Bitmap srcImg, Bitmap orgImg, double[, ,] defmap, int X, int Y)
        {
            int W = srcImg.Width;
            int H = srcImg.Height;

            double[, ,] mapc = new double[W, H, 2];
            double xd, yd;

            double cx = W / 2.0;
            double cy = H / 2.0;

            double r = Math.Min(cx, cy);
            // Converts Int1 from degrees to radians and flips its sign when Bool1 is set, so Bool1
            // chooses the turning direction. An Int1 of 10 gives about 0.175 radians.
            double p = (info.Bool1 ? -info.Int1 : info.Int1) * 2.0 * Math.PI / 360.0 / 1.0;

            int max_x = defmap.GetLength(0);
            int max_y = defmap.GetLength(1);

            if (X < 0) X = 0;
            if (Y < 0) Y = 0;
            for (int x = 0; x < W; x++)
            {
                double dx = x - cx;
                
                for (int y = 0; y < H; y++)
                {
                    double dy = y - cy;
                    // Converting the point to polar form lets its angle be offset while its
                    // distance stays fixed.
                    double dr = MyMath.Pythagoras(dx, dy);
                    double a = Math.Atan2(dy, dx);
                    double s = 1 - dr / r;

                    if (s > 0)
                    {
                        // The twist scales with s squared: the full p at the centre, a quarter of
                        // it at half radius, and none at the rim.
                        double b = p * s * s;
                        double[] c = Deform.ClampBilinear(X + cx + dr * Math.Cos(a + b), Y + cy + dr * Math.Sin(a + b), defmap, max_x, max_y);
                        xd = c[0];
                        yd = c[1];
                    }
                    else
                    {
                        xd = defmap[X + x, Y + y, 0];
                        yd = defmap[X + x, Y + y, 1];
                    }

                    // Clamps each coordinate to defmap's index range.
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
