using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Conical gradient round the image centre: the colour goes from Color1 at Int1 degrees round
	/// to Color2 and, with Bool1, back to Color1 at the full turn so no seam shows. The gradient is
	/// laid over the image at Int2 percent opacity.
	/// </summary>
	public class ConicalGradient : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Conical;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Angle, 0, 0, 360, LanguageItem.Degrees, ""),
					new IntParameter(LanguageItem.Opacity, 100, 0, 100, LanguageItem.Opacity, "%") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Pattern, true, LanguageItem.Pattern) },
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(0, 128, 255), LanguageItem.Color1),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(255, 255, 255), LanguageItem.Color2) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ConicalGradient());
		}

		public ConicalGradient()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			Color c1 = info.Color1, c2 = info.Color2;
			double opacity = info.Int2 / 100.0, start = info.Int1;
			bool mirror = info.Bool1;
			int[] g = new int[3];
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] pixels = new int[width * height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					double angle = Math.Atan2(y - height / 2.0, x - width / 2.0) * 180 / Math.PI - start;
					double t = ((angle % 360) + 360) % 360 / 360;
					if (mirror)
						t = t < 0.5 ? 2 * t : 2 - 2 * t;
					int i = y * width + x, old = pixels[i], result = old & unchecked((int)0xFF000000);
					g[0] = c1.B + (int)((c2.B - c1.B) * t);
					g[1] = c1.G + (int)((c2.G - c1.G) * t);
					g[2] = c1.R + (int)((c2.R - c1.R) * t);
					for (int c = 0; c < 3; c++)
						result |= (int)(((old >> (8 * c)) & 255) * (1 - opacity) + g[c] * opacity + 0.5) << (8 * c);
					pixels[i] = result;
				}
			}
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
