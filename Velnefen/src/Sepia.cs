/*
 * Tints a clone of the source sepia with no user parameters, then passes the source and the tinted
 * copy to ApplyBrush. Each pixel's channels are set from its luma, each with a fixed offset.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
    /// <summary>
    /// 复古色
    /// </summary>
    public class Sepia : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.Sepia;
            this.info = new FilterInfo(this.effectType, false, false);
        }

        public override IFilter Clone()
        {
            return info.Clone(new Sepia());
        }

        public Sepia()
        {
            Init();
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // Working on a clone leaves the source intact for ApplyBrush.
            Bitmap imgOut = (Bitmap)srcImg.Clone();
            int width = imgOut.Width;
            int height = imgOut.Height;

            BitmapData bmData = imgOut.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Padding bytes after each row of 4-byte pixels; LockBits forces 32bpp ARGB, so the
            // pointer skips this remainder per row.
            int scanline = bmData.Stride - width * 4;

            byte* p = (byte*)(void*)bmData.Scan0;

            byte intensity;

            for (var y = 0; y < height; ++y)
            {
                // Red gets luma plus 49, capped at 255. Green gets luma minus 14 and blue luma
                // minus 56, floored at 0. For example, luma 100 gives R149 G86 B44.
                for (var x = 0; x < width; ++x)
                {
                    // Rec. 601 luma over B,G,R order; the byte cast truncates.
                    intensity = (byte)(0.299 * (p + 2)[0] + 0.587 * (p + 1)[0] + 0.114 * (p + 0)[0]);

                    (p + 2)[0] = (byte)((intensity > (255 - 49)) ? 255 : intensity + 49);                      // red
                    (p + 1)[0] = (byte)((intensity < 14) ? 0 : intensity - 14);                                // green
                    (p + 0)[0] = (byte)((intensity < 56) ? 0 : intensity - 56);                                // blue

                    // The alpha byte at offset 3 is left unchanged.
                    p += 4;
                }
                p += scanline;
            }

            // The bits must be unlocked before ApplyBrush uses imgOut.
            imgOut.UnlockBits(bmData);

            return ApplyBrush(srcImg, imgOut);
        }
    }
}
