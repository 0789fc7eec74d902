/*
 * Remaps each pixel's HSL lightness with a straight line from an input range to an output range,
 * then converts back to RGB. The ranges come either from the four percent parameters or from the
 * InLuminance and OutLuminance properties. Assigning either property switches every later Apply on
 * this object over to the properties. Hue and saturation go through the round trip unchanged, and
 * the alpha byte is never written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa
{
	/// <summary>
	/// Maps the lightness linearly from the input range to the output range; lightness outside
	/// the input range is clipped to its ends. The ranges come from InLuminance and OutLuminance
	/// once a caller sets them, else from the parameters (input Int1..Int2, output Int3..Int4, in
	/// percent).
	/// </summary>
	public class HSLLinear : Filter
	{
		private RangeD inLuminance = new RangeD(0, 1);
		private RangeD outLuminance = new RangeD(0, 1);
		/// <summary>
		/// Set by either property setter and never cleared. After that, a range that was never
		/// assigned keeps its default of 0 to 1 instead of following its parameters.
		/// </summary>
		private bool rangesSet;

		public override void Init()
		{
			effectType = EffectType.HSLLinear;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Luminance, 0, 0, 100, LanguageItem.Min, "%"),
					new IntParameter(LanguageItem.Luminance, 100, 0, 100, LanguageItem.Max, "%"),
					new IntParameter(LanguageItem.Luminance, 0, 0, 100, LanguageItem.Min, "%"),
					new IntParameter(LanguageItem.Luminance, 100, 0, 100, LanguageItem.Max, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new HSLLinear());
		}

		public HSLLinear()
		{
			Init();
		}

		public RangeD InLuminance
		{
			get { return inLuminance; }
			set { inLuminance = value; rangesSet = true; }
		}

		public RangeD OutLuminance
		{
			get { return outLuminance; }
			set { outLuminance = value; rangesSet = true; }
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// The parameters are percentages, so they are divided by 100 to match HSL lightness,
			// which runs from 0 to 1.
			RangeD rIn = rangesSet ? inLuminance : new RangeD(info.Int1 / 100.0, info.Int2 / 100.0);
			RangeD rOut = rangesSet ? outLuminance : new RangeD(info.Int3 / 100.0, info.Int4 / 100.0);
			// An input range with Length 0 or less gives a slope of 0, so every pixel gets
			// rOut.Min. For example, input 0.2 to 0.6 (length 0.4) and output 0 to 1 give k = 2.5;
			// lightness 0.5 becomes 0.3 * 2.5 = 0.75, and 0.1 is first clamped to 0.2, giving 0.
			double k = rIn.Length > 0 ? rOut.Length / rIn.Length : 0;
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
					// The locked 32bppArgb memory is ordered blue, green, red, alpha, so p[2] is
					// red and p[0] is blue.
					HSL hsl = ColorSpaceConverter.RGB2HSL(p[2], p[1], p[0]);
					double l = Math.Min(rIn.Max, Math.Max(rIn.Min, hsl.L));
					hsl.L = rOut.Min + (l - rIn.Min) * k;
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
