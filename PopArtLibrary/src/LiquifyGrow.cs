/*
 * Bulges or pinches a displacement map inside a circular brush. Bulge builds a brush-sized patch
 * of source coordinates by sampling defmap at points pulled toward or pushed away from the brush
 * centre. It then hands that patch and its offset X, Y to Deform.UpdateMapAndDeform, which
 * produces the resulting image.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class LiquifyGrow : Filter
    {
        public override void Init()
        {
            effectType = EffectType.FilterBrushLiquifyGrow;
            info.Initialize(this.effectType, false, false, true,
                new IntParameter[] {
                new IntParameter(LanguageItem.lang_LiquifyMove,
                10, 0, 100,
                LanguageItem.lang_scale,
                "") },

                new BoolParameter[] {
                new BoolParameter(
                                   LanguageItem.lang_expand,
                                   true,
                                   LanguageItem.lang_expandlabel) }
                                   );
        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyGrow());
        }

        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.MoveFilter;
        }

        

        public LiquifyGrow()
        {
            this.Init();
        }

        /// <summary>
        /// defmap holds a source x and y for each image pixel. X and Y place the patch's top-left
        /// corner in that map and are raised to 0 if negative.
        /// </summary>
        public Bitmap Bulge(Bitmap srcImg, Bitmap orgImg, double[, ,] defmap, int X, int Y)
        {
            int W = srcImg.Width;
            int H = srcImg.Height;

            double[, ,] mapc = new double[W, H, 2];
            double xd, yd;

            double cx = W / 2.0;
            double cy = H / 2.0;

            // Uses the smaller half-dimension so the effect circle fits inside the patch.
            double r = Math.Min(cx, cy);
            // Bool1 keeps p positive, so q < 1 and points read from nearer the centre. With Int1 at 10
            // and Bool1 set, q is 0.9 at the centre and 0.975 at half radius.
            double p = info.Bool1 ? info.Int1 / 100.0 : -info.Int1 / 100.0;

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
                    double dr = MyMath.Pythagoras(dx, dy);
                    // s falls from 1 at the centre to 0 at radius r, and squaring it in q makes
                    // the change fade smoothly toward the rim. With Bool1 clear and Int1 at 10, q
                    // at the centre is 1.1, so points are read from farther out and the area
                    // shrinks.
                    double s = 1 - dr / r;

                    if (s > 0)
                    {
                        double q = 1 - p * s * s;
                        double[] c = Deform.ClampBilinear(X + cx + dx * q, Y + cy + dy * q, defmap, max_x, max_y);
                        xd = c[0];
                        yd = c[1];
                    }
                    else
                    {
                        // Outside the circle, the existing map value is copied unchanged.
                        xd = defmap[X + x, Y + y, 0];
                        yd = defmap[X + x, Y + y, 1];
                    }

                    // Keeps each coordinate inside defmap's index range.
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
