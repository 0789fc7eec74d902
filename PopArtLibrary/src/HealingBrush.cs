/*
 * Blends each pixel toward a reference colour taken from the image's own statistics and then
 * raises its saturation. Both effects are strongest at the centre and fade to nothing at a radius
 * equal to the larger half-dimension. Apply reads six values from MyGraphics.Mean, edits a locked
 * clone in place and returns that clone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class HealingBrush : Filter
    {
        
        public override void Init()
        {
            effectType = EffectType.FilterBrushHealBrush;
            info.Initialize(this.effectType, false, false, true,
                new IntParameter(
                    LanguageItem.lang_brushsize,
                    50, 0, 100,
                    LanguageItem.lang_PX,
                    "")
                );

        }

        public override IFilter Clone()
        {
            return base.Clone(new HealingBrush());
        }


        public HealingBrush()
        {
            Init();
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // A brush size of zero skips all work and returns a plain copy.
            if (info.Int1 == 0) return (Bitmap)srcImg.Clone();

            // The first three values are compared with each pixel's channels, and the last three
            // are the colours the pixel is blended toward.
            double[] mean = MyGraphics.Mean(srcImg);
            double rm = mean[0]; double gm = mean[1]; double bm = mean[2];
            double sr = mean[3]; double sg = mean[4]; double sb = mean[5];

            Bitmap tmpImg = (Bitmap)srcImg.Clone();

            int W = tmpImg.Width;
            int H = tmpImg.Height;

            BitmapData bdi = Utility.LockBits(tmpImg, W, H);

            int offset = bdi.Stride - W * 4;

            byte* ptr = (byte*)bdi.Scan0.ToPointer();
            double cx = ((double)W / 2.0);
            double cy = ((double)H / 2.0);
            double r = Math.Max(cx, cy);

            for (int y = 0; y < H; y++)
            {
                double dy = y - cy;
                for (int x = 0; x < W; x++, ptr += 4)
                {
                    double dx = x - cx;
                    double dr = MyMath.Pythagoras(dx, dy);
                    double a = Math.Atan2(dy, dx);

                    // This is the radial weight: 1 at the centre, falling to 0 at distance r and
                    // beyond.
                    double p = Math.Max(0, 1 - dr / r);

                    
                    double sValue = Math.Sqrt(
                                     (Math.Abs(ptr[2] - rm)
                                    + Math.Abs(ptr[1] - gm)
                                    + Math.Abs(ptr[0] - bm)) / 3);
                    // If every channel is within 16 of its reference, the value is rooted a second
                    // time, which shrinks any value above 1 (4 becomes 2).
                    if (Math.Abs(ptr[2] - rm) > 16
                        || Math.Abs(ptr[1] - gm) > 16
                        || Math.Abs(ptr[0] - bm) > 16)
                    { }
                    else
                    {
                        sValue = Math.Sqrt(sValue);
                    }
                    // Dividing by 25 makes the default size of 50 double the weight, so p is 2 at
                    // the centre.
                    p = p*info.Int1 / 25.0;
                    double pp = p * sValue;
                    double pq = 1 + pp;
                    // Each channel becomes a weighted average of itself and its target, with
                    // weights 1 and pp: channel 100, target 200 and pp 1 give 150. The byte order
                    // is blue, green, red, matching the write-back below.
                    ptr[2] = (byte)((ptr[2] + sr * pp) / pq);
                    ptr[1] = (byte)((ptr[1] + sg * pp) / pq);
                    ptr[0] = (byte)((ptr[0] + sb * pp) / pq);

                    ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(ptr[2], ptr[1], ptr[0]);
                    // The saturation boost is small: a p of 2 multiplies saturation by 1.02.
                    hsb.S = hsb.S * (1 + 0.01 * p);
                    Color color = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb);
                    ptr[2] = color.R; ptr[1] = color.G; ptr[0] = color.B;
                }
                ptr += offset;
            }
            Utility.UnlockBits(tmpImg, bdi);
            return tmpImg;
        }
        
    }
}
