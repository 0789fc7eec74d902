using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Glass blocks: the image is seen through square blocks of Int1 pixels, each a small lens
	/// that shrinks what lies behind it towards its centre by Int2 percent at the block edge, so
	/// the picture repeats in small, slightly distorted tiles.
	/// </summary>
	public class Glass : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Glass;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 20, 4, 200, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Strength, 50, 0, 100, LanguageItem.Strength, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Glass());
		}

		public Glass()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int size = Math.Max(2, info.Int1);
			double strength = info.Int2 / 100.0;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				double cy = (y / size) * size + size / 2.0, ly = (y - cy) / (size / 2.0);
				for (int x = 0; x < width; x++)
				{
					double cx = (x / size) * size + size / 2.0, lx = (x - cx) / (size / 2.0);
					// The lens bends more towards the block edge: the offset is scaled by
					// 1 - strength * r^2 with r the distance from the centre in half blocks.
					double f = 1 - strength * Math.Min(1, lx * lx + ly * ly);
					int sx = Math.Min(width - 1, Math.Max(0, (int)Math.Round(cx + (x - cx) * f)));
					int sy = Math.Min(height - 1, Math.Max(0, (int)Math.Round(cy + (y - cy) * f)));
					dst[y * width + x] = src[sy * width + sx];
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
