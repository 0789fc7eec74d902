using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Makes the image tile without seams: within Int1 percent of the width from the left and
	/// right sides, and Int2 percent of the height from the top and bottom, the image fades into
	/// the copy moved by half its size, which fits the opposite side. At the very edge only the
	/// moved copy shows, so the right column continues into the left one.
	/// </summary>
	public class SeamlessTile : Filter
	{
		public override void Init()
		{
			effectType = EffectType.SeamlessTile;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Horizontal, 25, 0, 50, LanguageItem.Width, "%"),
					new IntParameter(LanguageItem.Vertical, 25, 0, 50, LanguageItem.Height, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new SeamlessTile());
		}

		public SeamlessTile()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			double bandX = Math.Max(1, width * info.Int1 / 100.0), bandY = Math.Max(1, height * info.Int2 / 100.0);
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				double wy = Math.Min(1, Math.Min(y + 0.5, height - 0.5 - y) / bandY);
				for (int x = 0; x < width; x++)
				{
					double wx = Math.Min(1, Math.Min(x + 0.5, width - 0.5 - x) / bandX);
					// Weight of the image itself; the rest comes from the moved copy.
					double w = wx * wy;
					int a = src[y * width + x], b = src[((y + height / 2) % height) * width + (x + width / 2) % width];
					int result = 0;
					for (int shift = 0; shift <= 24; shift += 8)
						result |= (int)(((a >> shift) & 255) * w + ((b >> shift) & 255) * (1 - w) + 0.5) << shift;
					dst[y * width + x] = result;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
