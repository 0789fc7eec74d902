/*
 * Produces a thresholded, posterized version of an image. Apply first smooths the source with an
 * edge-preserving blur and posterizes the blurred copy to Levels. It then walks both bitmaps
 * together, using each blurred pixel's luminance to decide whether the matching posterized pixel
 * lies in the Min–Max band. Depending on Invert, it recolours either the pixels in the band or the
 * pixels outside it. Clone copies the settings, and Save and Open round-trip them as text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RenleZa
{
    public class Threshold2 : Filter
    {
        private int min = 128;
        private int max = 255;
        private bool invert;
        private int levels;

        public override void Init()
        {
            effectType = EffectType.Threshold;
            this.Min = 128;
            this.Max = 255;
            this.Levels = 160;
            this.Invert = false;
            this.Color1 = Color.Black;
            this.Color2 = Color.White;
        }

        public override IFilter Clone()
        {
            Threshold2 f = new Threshold2();
            f.Min = this.Min;
            f.Max = this.Max;
            f.Levels = this.Levels;
            f.Invert = this.Invert;
            f.Color1 = this.Color1;
            f.Color2 = this.Color2;
            return f;
        }

        /// <summary>
        /// Fields are read in the order Save writes them. Min and Max go through byte.Parse, so
        /// text outside 0–255 throws here instead of being ignored by the setters.
        /// </summary>
        public override void Open(string file)
        {
            string[] s = filterIO.Split(file);
            int i = 0;
            this.Min = byte.Parse(s[i++]);
            this.Max = byte.Parse(s[i++]);
            this.Levels = int.Parse(s[i++]);
            this.Invert = bool.Parse(s[i++]);
            this.Color1 = FilterIO.StringToColor(s[i++]);
            this.Color2 = FilterIO.StringToColor(s[i++]);
        }

        public override string Save()
        {
            return filterIO.SaveInt3Bool1Color2(this.Min, this.Max, this.Levels, this.Invert, Color1, Color2);
        }

        public Threshold2()
        {
            Init();
        }

        public Threshold2(byte min, byte max, Color color1, Color color2, bool invert, int levels)
        {
            Init();
            // Orders the pair so that Min never exceeds Max; given 200 and 50, Min becomes 50 and
            // Max becomes 200.
            this.Min = Math.Min(min, max);
            this.Max = Math.Max(min, max);
            this.Color1 = color1;
            this.Color2 = color2;
            this.Invert = invert;
            this.Levels = levels;
        }

        public int Min
        {
            get { return min; }
            set
            {
                // A value outside 0–255 is dropped without notice, and the previous value stays in
                // place.
                if (value >= 0 && value <= 255)
                {
                    min = value;
                }
            }
        }

        public int Max
        {
            get { return max; }
            set
            {
                if (value >= 0 && value <= 255)
                {
                    max = value;
                }
            }
        }

        public bool Invert
        {
            get { return invert; }
            set { invert = value; }
        }

        public int Levels
        {
            get { return levels; }
            set { levels = value; }
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            EdgePreservingBlur f = new EdgePreservingBlur(15, 15);
            Bitmap imgOut1 = f.Apply(srcImg);
            f.Dispose(); f = null;
            Posterize f2 = new Posterize(levels);
            Bitmap imgOut2 = f2.Apply(imgOut1);
            f2.Dispose(); f2 = null;

            BitmapData bmOut = imgOut2.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData bmData = imgOut1.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // This is the padding in bytes after each row. The same figure advances both pointers,
            // which relies on both bitmaps being locked with the same width and 32-bit format.
            int scanline = bmData.Stride - width * 4;
            byte* p, pOut;
            p = (byte*)(void*)bmData.Scan0;
            pOut = (byte*)(void*)bmOut.Scan0;
            byte v;

            for (var y = 0; y < height; ++y)
            {
                for (var x = 0; x < width; ++x)
                {
                    // Luminance comes from the blurred pixel's B, G and R bytes at offsets 0, 1
                    // and 2. The weights add up to 1, so v stays within 0–255; for example, R = G
                    // = B = 100 gives about 100.
                    v = (byte)(0.2125f * (p + 2)[0] + 0.7154f * (p + 1)[0] + 0.0721f * (p)[0]);
                    // When inverted, pixels in the band keep their posterized colour and all
                    // others take Color1. Otherwise, pixels in the band take Color2 and all others
                    // stay posterized. Example with min 128: v = 200 gets Color2 normally, and v =
                    // 90 gets Color1 when inverted. Alpha is never written.
                    if (invert)
                    {
                        (pOut + 2)[0] = (v >= min && v <= max) ? (pOut + 2)[0] : info.Color1.R;
                        (pOut + 1)[0] = (v >= min && v <= max) ? (pOut + 1)[0] : info.Color1.G;
                        (pOut + 0)[0] = (v >= min && v <= max) ? (pOut + 0)[0] : info.Color1.B;
                    }
                    else
                    {
                        (pOut + 2)[0] = (v >= min && v <= max) ? info.Color2.R : (pOut + 2)[0];
                        (pOut + 1)[0] = (v >= min && v <= max) ? info.Color2.G : (pOut + 1)[0];
                        (pOut + 0)[0] = (v >= min && v <= max) ? info.Color2.B : (pOut + 0)[0];
                    }
                    p += 4;
                    pOut += 4;
                }
                p += scanline; pOut += scanline;
            }
            imgOut2.UnlockBits(bmOut);
            imgOut1.UnlockBits(bmData);

            // Only the blurred intermediate is released; imgOut2 is handed on through ApplyBrush.
            Util.DisposeImage(ref imgOut1);

            return ApplyBrush(srcImg, imgOut2);
        }
    }
}
