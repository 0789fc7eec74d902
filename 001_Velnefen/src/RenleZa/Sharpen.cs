using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Sharpens with the 3 x 3 kernel 0 -1 0 / -1 5 -1 / 0 -1 0: each channel gains its
	/// difference to the four neighbours. Flat areas stay as they are.
	/// </summary>
	public class Sharpen : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Sharpen;
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Sharpen());
		}

		public Sharpen()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				int up = Math.Max(0, y - 1) * width, down = Math.Min(height - 1, y + 1) * width, row = y * width;
				for (int x = 0; x < width; x++)
				{
					int left = Math.Max(0, x - 1), right = Math.Min(width - 1, x + 1);
					int c = src[row + x];
					int result = c & unchecked((int)0xFF000000);
					for (int shift = 0; shift <= 16; shift += 8)
					{
						int v = 5 * ((c >> shift) & 255) - ((src[up + x] >> shift) & 255) - ((src[down + x] >> shift) & 255)
							- ((src[row + left] >> shift) & 255) - ((src[row + right] >> shift) & 255);
						result |= Math.Min(255, Math.Max(0, v)) << shift;
					}
					dst[row + x] = result;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
