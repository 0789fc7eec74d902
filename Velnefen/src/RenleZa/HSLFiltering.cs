using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa
{
	/// <summary>
	/// Keeps the colours whose hue lies from Int1 to Int2 degrees (the range wraps past 360, so
	/// 330..30 keeps reds) and whose saturation is at least Int3 percent. Every other pixel turns
	/// grey, or takes Color1 when Bool1 is on.
	/// </summary>
	public class HSLFiltering : Filter
	{
		public override void Init()
		{
			effectType = EffectType.HSLFiltering;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Hue, 330, 0, 359, LanguageItem.Min, ""),
					new IntParameter(LanguageItem.Hue, 30, 0, 359, LanguageItem.Max, ""),
					new IntParameter(LanguageItem.Saturation, 10, 0, 100, LanguageItem.Min, "%") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Fill, false, LanguageItem.FillColor) },
				new ColorParameter[] { new ColorParameter(LanguageItem.FillColor, Color.Black, LanguageItem.FillColor) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new HSLFiltering());
		}

		public HSLFiltering()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int minHue = info.Int1, maxHue = info.Int2;
			double minSat = info.Int3 / 100.0;
			bool fill = info.Bool1;
			Color color = info.Color1;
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
					bool inside = minHue <= maxHue ? hsl.H >= minHue && hsl.H <= maxHue : hsl.H >= minHue || hsl.H <= maxHue;
					if (inside && hsl.S >= minSat)
						continue;
					if (fill)
					{
						p[2] = color.R;
						p[1] = color.G;
						p[0] = color.B;
					}
					else
					{
						p[0] = p[1] = p[2] = (byte)(hsl.L * 255 + 0.5);
					}
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
