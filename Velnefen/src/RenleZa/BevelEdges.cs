using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Raised bevel along the border: within Int1 pixels of the edge the top and left sides are
	/// lightened and the bottom and right sides darkened, by up to Int2 * 10 percent at the very
	/// edge and fading inwards. With Bool1 the bevel is rounded (the fade follows a quarter
	/// circle) instead of straight.
	/// </summary>
	public class BevelEdges : Filter
	{
		public override void Init()
		{
			effectType = EffectType.BevelEdges;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Width, 10, 1, 200, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Strength, 4, 1, 10, LanguageItem.Strength, "") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Shape, false, LanguageItem.Shape) },
				(ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new BevelEdges());
		}

		public BevelEdges()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int bevel = Math.Max(1, info.Int1);
			double strength = Math.Min(1, info.Int2 / 10.0);
			bool round = info.Bool1;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					// The nearest side decides light (top, left) or shade (bottom, right).
					int d = Math.Min(Math.Min(x, y), Math.Min(width - 1 - x, height - 1 - y));
					if (d >= bevel)
						continue;
					double f = 1 - (d + 0.5) / bevel;
					if (round)
						f = 1 - Math.Sqrt(1 - f * f);
					f *= strength;
					bool light = Math.Min(x, y) == d;
					for (int c = 0; c < 3; c++)
						p[c] = (byte)(light ? p[c] + (255 - p[c]) * f : p[c] * (1 - f));
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
