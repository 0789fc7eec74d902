using System;
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa
{
	/// <summary>
	/// Turns the hue by Int1 degrees and moves saturation (Int2) and lightness (Int3) by a
	/// percentage from -100 to 100: a positive value moves that part of the way to 1, a negative
	/// value that part of the way to 0 (saturation -100 gives grey).
	/// </summary>
	public class HSLCorrection : Filter
	{
		public override void Init()
		{
			effectType = EffectType.HSLCorrection;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Hue, 0, -180, 180, LanguageItem.Degrees, ""),
					new IntParameter(LanguageItem.Saturation, 0, -100, 100, LanguageItem.Saturation, "%"),
					new IntParameter(LanguageItem.Luminance, 0, -100, 100, LanguageItem.Luminance, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new HSLCorrection());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// The hue is turned in steps of 18 degrees round the circle.
			info.Int1 = -180 + 18 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public HSLCorrection()
		{
			Init();
		}

		public HSLCorrection(int hue, int saturation, int lightness)
		{
			Init();
			info.Int1 = hue;
			info.Int2 = saturation;
			info.Int3 = lightness;
		}

		internal static double Move(double value, int percent)
		{
			return percent >= 0 ? value + (1 - value) * percent / 100.0 : value + value * percent / 100.0;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int hue = info.Int1, saturation = info.Int2, lightness = info.Int3;
			RGB rgb = new RGB();
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					HSL hsl = ColorSpaceConverter.RGB2HSL(p[2], p[1], p[0]);
					hsl.H += hue;
					hsl.S = Move(hsl.S, saturation);
					hsl.L = Move(hsl.L, lightness);
					ColorSpaceConverter.HSL2RGB(hsl, rgb);
					p[2] = rgb.Red;
					p[1] = rgb.Green;
					p[0] = rgb.Blue;
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
