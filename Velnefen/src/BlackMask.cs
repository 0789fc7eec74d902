/*
 * Builds a mask that keeps only the darkness of the source. Every output pixel is black, and its
 * alpha is the inverse of the source pixel's luminance. Apply clones the source, locks both
 * bitmaps as 32-bit ARGB, and walks them in step, pixel by pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using RenleZa;
using ColorSpace;

namespace Velnefen
{
	public class BlackMask : Filter
	{
		public override void Init()
		{
			effectType = EffectType.BlackMask;
		}

		public override IFilter Clone()
		{
			return new BlackMask( );
		}

		public override void Open(string file)
		{
		}
		public override string Save()
		{
			return "";
		}

		public BlackMask()
		{
			Init();
		}
		// Apply filter to an Image
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int     width = srcImg.Width;
			int     height = srcImg.Height;

			Bitmap dstImg = (Bitmap)srcImg.Clone();

			// lock bitmap data
            var bmData = dstImg.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var bmSrc = srcImg.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // These are the padding bytes at the end of each row; skipping them after the inner
            // loop moves both pointers to the start of the next row.
            int scanline = bmSrc.Stride - width * 4;

            byte *src = (byte*)bmSrc.Scan0.ToPointer();
            byte *dst = (byte*)bmData.Scan0.ToPointer();
            int   x, y;

			// make sure max and min are in the boundaries

			byte lumi;

			// 0.2125R + 0.7154G + 0.0721B
			for (y = 0; y < height; y++)
			{
                for (x = 0; x < width; x++)
                {
					// Pixels are stored in blue, green, red, alpha order, so index 2 is red.
					lumi = (byte) (.2125f * src[2] + 
								   .7154f * src[1] + 
								   .0721f * src[0]);

					lumi = Math.Min((byte) 255, Math.Max((byte) 0, lumi));

					// For example, white (255,255,255) gives lumi 255 and alpha 0, which is fully
					// transparent, while pure black gives alpha 255, which is fully opaque.
					dst[3] = (byte) (255 - lumi);
					dst[2] = dst[1] = dst[0] = 0;

                    src += 4; dst += 4;
                }
                src += scanline; dst += scanline;
            }

			// unlock image
            dstImg.UnlockBits(bmData);
            srcImg.UnlockBits(bmSrc);

            return dstImg;
		}
	}
}
