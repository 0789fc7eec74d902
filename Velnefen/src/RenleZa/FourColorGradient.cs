using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// A gradient between four corner colours (Color1 top left, Color2 top right, Color3 bottom
	/// right, Color4 bottom left) with Color5 rising at the centre by Int1 percent (at most 100).
	/// </summary>
	public class FourColorGradient : Filter
	{
		public override void Init()
		{
			info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.Strength, 50, 0, 100, LanguageItem.Strength, "%"), null, null, null, null, null, null,
				new ColorParameter(Color.FromArgb(255, 0, 0)), new ColorParameter(Color.FromArgb(255, 255, 0)), new ColorParameter(Color.FromArgb(0, 128, 255)), new ColorParameter(Color.FromArgb(0, 192, 0)), new ColorParameter(Color.White));
		}

		public FourColorGradient(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override IFilter Clone()
		{
			return info.Clone(new FourColorGradient(effectType));
		}

		/// <summary>
		/// The colour at (fx, fy), both 0..1 across the image.
		/// </summary>
		public Color GetColor(double fx, double fy)
		{
			Color c1 = info.Color1, c2 = info.Color2, c3 = info.Color3, c4 = info.Color4, c5 = info.Color5;
			double d = Math.Min(1, Math.Sqrt((fx - 0.5) * (fx - 0.5) + (fy - 0.5) * (fy - 0.5)) * 2);
			double w5 = (1 - d) * Math.Min(100, info.Int1) / 100.0;
			double[] w = { (1 - fx) * (1 - fy), fx * (1 - fy), fx * fy, (1 - fx) * fy };
			double r = c1.R * w[0] + c2.R * w[1] + c3.R * w[2] + c4.R * w[3];
			double g = c1.G * w[0] + c2.G * w[1] + c3.G * w[2] + c4.G * w[3];
			double b = c1.B * w[0] + c2.B * w[1] + c3.B * w[2] + c4.B * w[3];
			return Color.FromArgb((int)(r + (c5.R - r) * w5), (int)(g + (c5.G - g) * w5), (int)(b + (c5.B - b) * w5));
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			Bitmap dstImg = MyImage.Clone(srcImg);
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					Color c = GetColor(width > 1 ? (double)x / (width - 1) : 0, height > 1 ? (double)y / (height - 1) : 0);
					p[2] = c.R;
					p[1] = c.G;
					p[0] = c.B;
					p[3] = 255;
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
