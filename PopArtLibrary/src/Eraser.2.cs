/*
 * Erases pixels by lowering their alpha channel under a brush footprint, leaving RGB untouched and
 * never raising alpha. The one-argument Apply returns an unchanged copy. The two-argument Apply
 * edits srcImg in place and does nothing unless start is set. A one-pixel brush goes through
 * Utility.GetPixel/SetPixel. Larger brushes lock the bitmap and walk a square of side wd, taking
 * alpha from the brush-factor image, a circular falloff or a square falloff. In Magic mode only
 * pixels within tolerance of color on every RGB channel are erased.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using RenleZa;
    
namespace PopArtLibrary
{
    public class Eraser : BasicBrush
    {
        public override void Init()
        {
        }

        public override IFilter Clone()
        {
            // Builds a new eraser from the current property values and the same brushFactors array
            // reference.
            return new Eraser(effectType, BrushTip, Hardness, Tolerance, StartColor, FillSize, brushFactors);
        }

        public Eraser(EffectType effectType, BrushTipType b, int h, int t, Color c, 
            Rectangle fillSize, int[,] brushFactors) : base(b, h, t, c, brushFactors)   
        {
            Init();
            this.effectType = effectType;
            FillSize = fillSize;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return (Bitmap)srcImg.Clone();
        }

        public override unsafe void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            if (!start) return;
            int wd = size.Width, x0=size.X, y0=size.Y;
            double d;
            Color pixel;
            // One-pixel brush: alpha becomes the smaller of the current alpha and
            // hardness*255/100, so hardness 40 gives min(A, 102).
            if (wd == 1)
            {
                pixel = Utility.GetPixel(srcImg, x0, y0);
                // Magic mode leaves pixels outside the per-channel window alone; with color R 100
                // and tolerance 10, only R in 90..110 passes.
                if (effectType == EffectType.Magic &&
                    !(pixel.R >= color.R - tolerance && pixel.R <= color.R + tolerance &&
                    pixel.G >= color.G - tolerance && pixel.G <= color.G + tolerance &&
                    pixel.B >= color.B - tolerance && pixel.B <= color.B + tolerance))
                    return;
                Utility.SetPixel(srcImg, x0, y0, Color.FromArgb(
                    Math.Min((int)pixel.A, (int)(((double)hardness * 255) / 100)), 
                    (int)pixel.R, (int)pixel.G,(int)pixel.B));
                return;
            }
            // determine true size of erase area
            if (brushTip == BrushTipType.Circle) ++wd;
            double r = wd / 2.0, r2 = r*r;
            // When the factor image is twice the brush width, the area doubles and is centred on
            // size.X/size.Y: width 20 gives wd 40 and x0 = X - 10.
            if (brushTip == BrushTipType.ImageFlip && brushFactors != null && brushFactors.GetLength(0) == 2 * size.Width)
            {
                x0 = size.X - size.Width / 2;
                y0 = size.Y - size.Height / 2;
                wd = 2*size.Width;
            }
            // Pixels are four bytes in B, G, R, A order, so p+3 is alpha and p+2 is red.
            BitmapData bmData = Utility.LockBits(srcImg,ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
            byte* scan0 = (byte*)bmData.Scan0.ToPointer();
            for (int y = 0; y < wd; y++)
            {
                // Rows and columns outside the image are skipped, so the brush may hang over any
                // edge.
                if (y0 + y < 0 || y0 + y >= srcImg.Height) continue;
                double dy2 = (y - r) * (y - r);
                for (int x = 0; x < wd; x++)
                    if (x0 + x >= 0 && x0 + x < srcImg.Width)
                    {
                        byte* p = (byte*)scan0 + bmData.Stride * (y0 + y) + (x0+x) * 4;
                        // Pixels that are already fully transparent are left as they are.
                        if (*(p + 3) == 0) continue;
                        if (effectType == EffectType.Magic)
                        {
                            if (!(*(p + 2) >= color.R - tolerance && *(p + 2) <= color.R + tolerance &&
                               *(p + 1) >= color.G - tolerance && *(p + 1) <= color.G + tolerance &&
                               *(p + 0) >= color.B - tolerance && *(p + 0) <= color.B + tolerance))
                                continue;
                        }
                        if (brushTip == BrushTipType.ImageFlip && brushFactors != null)
                        {
                            if (x >= 0 && x < brushFactors.GetLength(0) && y >= 0 && y < brushFactors.GetLength(1) && brushFactors[x, y] > 0)
                            {
                                // The factor scales the erase: hardness 50 and factor 200 give
                                // alpha 255 - 100 = 155, written only if lower than the current
                                // alpha.
                                byte alpha = (byte)(255 - hardness * brushFactors[x, y] / 100);
                                if (alpha < *(p + 3))
                                    *(p + 3) = alpha;
                            }
                        }
                        else if (brushTip == BrushTipType.Circle || brushFactors == null)
                        {
                            // This branch also serves a square tip with no factor array. d is the
                            // squared distance from the centre (r, r), and only pixels strictly
                            // inside the circle change.
                            d = (x - r) * (x - r) + dy2;
                            if (d < r2)
                            {
                                byte alpha = 1;
                                // Inside squared radius d2, alpha drops to 1. Beyond it, alpha
                                // ramps linearly in squared distance up to 255 at the rim. With r2
                                // 30.25 and hardness 50, d2 is 15 and a pixel at d 22.6 gets about
                                // 127.
                                int d2 = (int)(r2 * hardness / 100.0);
                                if (d >= (double)d2)
                                    alpha = (byte)Math.Max(1, 255.0 * (d - d2) / ((double)r2 - d2));
                                if (alpha < *(p + 3))
                                    *(p + 3) = alpha;
                            }
                        }
                        else
                        {
                            // Square tip with factors: hardness 100 sets every visible pixel of
                            // the square to alpha 1. Otherwise alpha grows with the larger axis
                            // distance from the centre, so r 5, hardness 60 and distance 5 give
                            // 102.
                            if (hardness == 100)
                                *(p + 3) = 1;
                            else
                            {
                                byte alpha = (byte)(Math.Max(Math.Abs(x-r),Math.Abs(y-r)) * 255.0 * (100-hardness) / 100 / r);
                                if (alpha < *(p + 3))
                                    *(p + 3) = alpha;
                            }
                        }
                    }
            }                
            // Unlocking commits the alpha changes to srcImg.
            Utility.UnlockBits(srcImg, bmData);
        }
    }
}
