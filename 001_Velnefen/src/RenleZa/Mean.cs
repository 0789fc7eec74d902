using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Mean filter: each pixel becomes the mean of the square of side 2 * Int1 + 1 round it;
	/// pixels past the border repeat the edge.
	/// </summary>
	public class Mean : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Mean;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Radius, 1, 1, 20, LanguageItem.Pixels, "px") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Mean());
		}

		public Mean()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int r = Math.Max(1, info.Int1);
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			int n = (2 * r + 1) * (2 * r + 1);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int sa = 0, sr = 0, sg = 0, sb = 0;
					for (int j = -r; j <= r; j++)
					{
						int row = Math.Min(height - 1, Math.Max(0, y + j)) * width;
						for (int i = -r; i <= r; i++)
						{
							int v = src[row + Math.Min(width - 1, Math.Max(0, x + i))];
							sa += (v >> 24) & 255;
							sr += (v >> 16) & 255;
							sg += (v >> 8) & 255;
							sb += v & 255;
						}
					}
					dst[y * width + x] = (sa / n << 24) | (sr / n << 16) | (sg / n << 8) | sb / n;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
