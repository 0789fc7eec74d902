/*
 * Erases by lowering the alpha of pixels under the brush in place, never raising it. Each new
 * opacity is used only when it is below the pixel's current alpha. In ColorEraser mode a pixel is
 * touched only when every channel lies within tolerance of the chosen colour. A one-pixel brush
 * takes a direct path; wider brushes lock the bitmap and shape the result by circle, square or
 * image tip.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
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
            return new Eraser(effectType, BrushTip, Hardness, Tolerance, StartColor, FillSize, brushFactors);
        }

        public Eraser(EffectType effectType, BrushTipType b, int h, int t, Color c, Rectangle fillSize, int[,] brushFactors)
            : base(b, h, t, c, brushFactors)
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
            if (!start)
                return;
            if (size.Width == 1)
            {
                // Single-pixel brush: alpha is capped at hardness×255/100, so hardness 40 leaves
                // at most 102.
                Color c = Utility.GetPixel(srcImg, size.X, size.Y);
                if (base.effectType == EffectType.ColorEraser &&
                    (c.R < color.R - tolerance || c.R > color.R + tolerance ||
                    c.G < color.G - tolerance || c.G > color.G + tolerance ||
                    c.B < color.B - tolerance || c.B > color.B + tolerance))
                    return;
                Utility.SetPixel(srcImg, size.X, size.Y, Color.FromArgb(Math.Min((int)c.A, hardness * 255 / 100), (int)c.R, (int)c.G, (int)c.B));
                return;
            }
            int sw = size.Width;
            int rx = size.X;
            int ry = size.Y;
            // Circles get one extra pixel of span so the rim is included.
            if (brushTip == BrushTipType.Circle)
                sw++;
            double rw = sw / 2.0;
            double radiuswidth2 = rw * rw;
            if (brushTip == BrushTipType.Image && brushFactors != null)
            {
                // A brushFactors grid twice the brush width centres the area on size.X/size.Y with
                // span 2×width.
                if (brushFactors.GetLength(0) == 2 * size.Width)
                {
                    rx = size.X - size.Width / 2;
                    ry = size.Y - size.Height / 2;
                    sw = 2 * size.Width;
                }
            }
            BitmapData img_data = Utility.LockBits(srcImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte* p = (byte*)img_data.Scan0.ToPointer();
            for (int y = 0; y < sw; y++)
            {
                if (ry + y < 0 || ry + y >= srcImg.Height)
                    continue;

                double dy = y - rw;
                dy *= dy;
                for (int x = 0; x < sw; x++)
                {
                    if (rx + x < 0 || rx + x >= srcImg.Width)
                        continue;
                    byte* bp = p + img_data.Stride * (ry + y) + (rx + x) * 4;
                    // Pixels that are already transparent are left alone.
                    if (bp[3] == 0)
                        continue;
                    if (base.effectType == EffectType.ColorEraser &&
                        (bp[2] < color.R - tolerance || bp[2] > color.R + tolerance ||
                        bp[1] < color.G - tolerance || bp[1] > color.G + tolerance ||
                        bp[0] < color.B - tolerance || bp[0] > color.B + tolerance))
                        continue;
                    if (brushTip == BrushTipType.Image && brushFactors != null)
                    {
                        if (x >= 0 && x < brushFactors.GetLength(0) &&
                            y >= 0 && y < brushFactors.GetLength(1) && brushFactors[x, y] > 0)
                        {
                            // Alpha falls by hardness×factor/100: hardness 100 with factor 255
                            // gives 0, while hardness 50 with factor 200 gives 155.
                            byte opacity = (byte)(255 - hardness * brushFactors[x, y] / 100);
                            if (opacity < bp[3])
                                bp[3] = opacity;
                        }
                    }
                    else if (brushTip == BrushTipType.Circle || brushFactors == null)
                    {
                        double dis = (x - rw) * (x - rw) + dy;
                        if (dis < radiuswidth2)
                        {
                            byte opacity = 1;
                            // Inside the hard core, whose squared radius is hardness% of the full
                            // one, alpha drops to 1. Beyond it alpha rises linearly in squared
                            // distance toward 255 at the rim. With span 21 (R² 110.25) and
                            // hardness 50 the core is 55, so dis 82.6 gives 127.
                            int hradiuswidth2 = (int)(radiuswidth2 * hardness / 100.0);
                            if (dis < hradiuswidth2)
                            { }
                            else
                            {
                                opacity = (byte)Math.Max(1, 255 * (dis - hradiuswidth2) / (radiuswidth2 - hradiuswidth2));
                            }
                            if (opacity < bp[3])
                                bp[3] = opacity;
                        }
                    }
                    else
                    {
                        if (hardness == 100)
                        {
                            // Square tip at full hardness: every pixel in the square drops to
                            // alpha 1.
                            bp[3] = 1;
                        }
                        else
                        {
                            // Softer square tips scale alpha with the larger axis distance from
                            // the centre, so the centre drops to 0. With rw 10, hardness 0 and
                            // distance 5, the result is 127.
                            byte opacity = (byte)(Math.Max(Math.Abs(x - rw), Math.Abs(y - rw)) * 255 * (100 - hardness) / 100.0 / rw);
                            if (opacity < bp[3])
                                bp[3] = opacity;
                        }
                    }
                }
            }
            Utility.UnlockBits(srcImg, img_data);
        }
    }
}
