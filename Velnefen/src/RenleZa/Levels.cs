using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Levels as LevelsForm sets them: input black and white points (Int1, Int2), gamma times 100
	/// (Int3), output black and white points (Int4, Int5), and the channels it works on (Bool1
	/// red, Bool2 green, Bool3 blue). Input Int1 maps to Int4 and input Int2 to Int5; levels
	/// outside the input range are clipped to its ends.
	/// </summary>
	public class Levels : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Levels;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Min, 0, 0, 255, LanguageItem.Levels, ""),
					new IntParameter(LanguageItem.Max, 255, 0, 255, LanguageItem.Levels, ""),
					new IntParameter(LanguageItem.Gamma, 100, 10, 500, LanguageItem.Gamma, ""),
					new IntParameter(LanguageItem.Min, 0, 0, 255, LanguageItem.Levels, ""),
					new IntParameter(LanguageItem.Max, 255, 0, 255, LanguageItem.Levels, "") },
				new BoolParameter[] {
					new BoolParameter(LanguageItem.Red, true, LanguageItem.Red),
					new BoolParameter(LanguageItem.Green, true, LanguageItem.Green),
					new BoolParameter(LanguageItem.Blue, true, LanguageItem.Blue) },
				(ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Levels());
		}

		public Levels()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int inLow = info.Int1, inHigh = Math.Max(info.Int1 + 1, info.Int2);
			int outLow = info.Int4, outHigh = info.Int5;
			double exponent = 100.0 / Math.Max(1, info.Int3);
			byte[] table = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				double v = Math.Min(1, Math.Max(0, (i - inLow) / (double)(inHigh - inLow)));
				table[i] = (byte)Math.Min(255, Math.Max(0, (int)(outLow + Math.Pow(v, exponent) * (outHigh - outLow) + 0.5)));
			}

			bool red = info.Bool1, green = info.Bool2, blue = info.Bool3;
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					if (red) p[2] = table[p[2]];
					if (green) p[1] = table[p[1]];
					if (blue) p[0] = table[p[0]];
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
