using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Frosted glass: each pixel takes the colour of a random pixel at most Int1 pixels away in
	/// each direction, so the image looks seen through etched glass. A flat image stays flat.
	/// </summary>
	public class FrostedGlass : Filter
	{
		public override void Init()
		{
			effectType = EffectType.FrostedGlass;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Amount, 4, 1, 50, LanguageItem.Pixels, "px") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new FrostedGlass());
		}

		public FrostedGlass()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int amount = Math.Max(1, info.Int1);
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int sx = Math.Min(width - 1, Math.Max(0, x + rand.Next(-amount, amount + 1)));
					int sy = Math.Min(height - 1, Math.Max(0, y + rand.Next(-amount, amount + 1)));
					dst[y * width + x] = src[sy * width + sx];
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
