/*
 * Copies the image's pixels into an int array, writes each pixel's per-channel Sobel edge strength
 * into a second array so that no read sees a value already changed, and copies the result back.
 * When Int1 is above 0 the edge image then goes through a Mean filter set to that width, and the
 * brush is applied last.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Glowing edges: the Sobel gradient of each colour channel, times Int2 / 50, on black, then
	/// softened by a mean over Int1 pixels, so the edges glow in their own colours.
	/// </summary>
	public class GlowingEdges : Filter
	{
		public override void Init()
		{
			effectType = EffectType.GlowingEdges;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Width, 1, 0, 10, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Brightness, 50, 1, 200, LanguageItem.Brightness, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new GlowingEdges());
		}

		public GlowingEdges()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int gain = info.Int2;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				// Neighbour rows and columns are clamped, so a border pixel uses itself in place
				// of the missing neighbour; on the top row up equals row.
				int up = Math.Max(0, y - 1) * width, down = Math.Min(height - 1, y + 1) * width, row = y * width;
				for (int x = 0; x < width; x++)
				{
					int l = Math.Max(0, x - 1), r = Math.Min(width - 1, x + 1);
					// Keeps the source alpha. The mask is cast unchecked because 0xFF000000 does
					// not fit in an int.
					int result = src[row + x] & unchecked((int)0xFF000000);
					// Shifts 0, 8 and 16 pick the blue, green and red bytes of a Format32bppArgb
					// pixel read as an int.
					for (int shift = 0; shift <= 16; shift += 8)
					{
						int gx = Ch(src[up + r], shift) + 2 * Ch(src[row + r], shift) + Ch(src[down + r], shift)
							- Ch(src[up + l], shift) - 2 * Ch(src[row + l], shift) - Ch(src[down + l], shift);
						int gy = Ch(src[down + l], shift) + 2 * Ch(src[down + x], shift) + Ch(src[down + r], shift)
							- Ch(src[up + l], shift) - 2 * Ch(src[up + x], shift) - Ch(src[up + r], shift);
						// Example: a sharp black-to-white vertical edge gives gx = 4 * 255 = 1020
						// and gy = 0, which becomes 1020 * 50 / 50 and is capped at 255. A flat
						// area gives 0, so it turns black.
						result |= Math.Min(255, (int)Math.Sqrt(gx * gx + gy * gy) * gain / 50) << shift;
					}
					dst[row + x] = result;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			if (info.Int1 > 0)
			{
				Mean mean = new Mean();
				mean.info.Int1 = info.Int1;
				Bitmap glow = mean.Apply(dstImg);
				// The unblurred edge image is no longer needed once the Mean result replaces it.
				dstImg.Dispose();
				dstImg = glow;
			}
			return ApplyBrush(srcImg, dstImg);
		}

		private static int Ch(int color, int shift)
		{
			return (color >> shift) & 255;
		}
	}
}
