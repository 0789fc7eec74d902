/*
 * Drags the contents of a displacement map in a fixed direction under a soft brush. Move samples
 * defmap at each patch point shifted back by the Int1, Int2 offset times a falloff weight. It
 * clamps the result and passes the patch to Deform.UpdateMapAndDeform.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class LiquifyMove : Filter
    {
        public override void Init()
        {
            effectType = EffectType.FilterBrushLiquifyMove;
            info.Initialize(this.effectType, false, false, true,
                new IntParameter[] {
                new IntParameter(LanguageItem.lang_LiquifyMove,
                0, -1000, 1000,
                LanguageItem.lang_Horizontal,
                ""),
                new IntParameter(LanguageItem.lang_LiquifyMove,
                0, -1000, 1000,
                LanguageItem.lang_Vertical,
                ""),
                new IntParameter(LanguageItem.lang_LiquifyMove,
                100, 0, 100,
                LanguageItem.lang_opacity,
                "") });
        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyMove());
        }

        

        public LiquifyMove()
        {
            this.Init();
        }

        public Bitmap Move(Bitmap srcImg, Bitmap orgImg, double[, ,] defmap, int X, int Y)
        {

            int W = srcImg.Width;
            int H = srcImg.Height;

            double[, ,] mapc = new double[W, H, 2];
            double xd, yd;

            double cx = W / 2.0;
            double cy = H / 2.0;
            double r = Math.Min(cx, cy);

            // These are the horizontal and vertical offsets in pixels, each between -1000 and
            // 1000, with 0 as the default.
            double p = info.Int1;
            double q = info.Int2;

            int max_x = defmap.GetLength(0);
            int max_y = defmap.GetLength(1);

            if (X < 0) X = 0;
            if (Y < 0) Y = 0;
            for (int x = 0; x < W; x++)
            {
                double dx = x - cx;
                double dx2 = dx * dx;
                for (int y = 0; y < H; y++)
                {
                    // The distance from the patch centre is rescaled so that 1 means half of r and
                    // 2 means r.
                    double dy = MyMath.Pythagoras(dx, (y - cy)) * 2 / r;
                    // The falloff is exp(-|d³|) scaled by Int3 as a fraction. At full Int3 it is 1
                    // at the centre, about 0.37 at d 1 and about 0.0003 at d 2, so the brush has
                    // no hard edge.
                    double s = Math.Exp(-Math.Abs(dy * dy * dy)) * info.Int3 / 100.0;
                    // Reading from behind the offset moves content forward. With Int1 20 and Int3
                    // 100, the centre shows what lay 20 pixels to its left.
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
