using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Makes Color1 transparent: every pixel whose largest channel distance to Color1 is at most
	/// Int1 loses its alpha. With Bool2 the edge is soft: alpha grows with the distance up to
	/// twice Int1 instead of switching at once. Bool1 turns the choice round, so everything but
	/// the colour becomes transparent.
	/// </summary>
	public class TransparencyFromColor : Filter
	{
		public override void Init()
		{
			effectType = EffectType.TransparencyFromColor;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Tolerance, 40, 0, 255, LanguageItem.Tolerance, "") },
				new BoolParameter[] {
					new BoolParameter(LanguageItem.Invert, false, LanguageItem.Invert),
					new BoolParameter(LanguageItem.Transparency, false, LanguageItem.Transparency) },
				new ColorParameter[] { new ColorParameter(LanguageItem.Color, Color.White, LanguageItem.Transparent) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new TransparencyFromColor());
		}

		public TransparencyFromColor()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int tolerance = info.Int1;
			bool invert = info.Bool1, soft = info.Bool2;
			Color color = info.Color1;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					int d = Math.Max(Math.Abs(p[2] - color.R), Math.Max(Math.Abs(p[1] - color.G), Math.Abs(p[0] - color.B)));
					// keep: 0 for the colour itself, 255 for colours far from it.
					int keep = soft ? Math.Min(255, Math.Max(0, (d - tolerance) * 255 / Math.Max(1, tolerance))) : (d <= tolerance ? 0 : 255);
					if (invert)
						keep = 255 - keep;
					p[3] = (byte)(p[3] * keep / 255);
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
