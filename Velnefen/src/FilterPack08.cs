/*
 * Two image filters built on the shared Filter base. Skew shears the picture inside an enlarged
 * canvas, and Psychedelic remaps each channel value through a sine-shaped lookup table. Every
 * constructor calls Init first, which builds the parameter set that Apply later reads through
 * info.Int1, Int2, Bool1 and Color1. GetParamName calls SetParam before asking info for a label,
 * so naming a preset also changes the filter's current settings. Both Apply methods end by handing
 * the source and the result to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	//Skew
	public class Skew : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.Skew;
			this.info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Horizontal, 0, -100, 100, LanguageItem.Percentage, "%"),
				new IntParameter(LanguageItem.Vertical, 0, -100, 100, LanguageItem.Percentage, "%"),
				new BoolParameter(LanguageItem.FilledBrush, false, LanguageItem.Brush),
				null,
				new ColorParameter(LanguageItem.FillingColor, Color.White, LanguageItem.Color),
				null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Skew());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Both percentages step together, from -100 at index 0 to 90 at index 19, so preset 10
			// is the zero case that Apply returns as a plain copy.
			info.Int1 = info.Int2 = -100 + 10 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text12(language);
		}

		#region "Constructor"
		public Skew()
		{
			Init();
		}

		public Skew(
			int h,
			int v,
			Color color)
		{
			Init();
			info.Int1 = h;
			info.Int2 = v;
			info.Color1 = color;
		}
		#endregion

		#region "Å^ÅwìvÅ^ÉvÉçÉpÉeÉB"
		public Color FillColor
		{
			get
			{
				return info.Color1;
			}
			set
			{
				info.Color1 = value;
			}
		}
		#endregion

		#region "Å^ÅwURÅ^ÉÅÉ\ÉbÉh"
		public override Bitmap Apply(Bitmap srcImg)
		{
			int hPercent = info.Int1;
			int vPercent = info.Int2;
			if (hPercent == 0 && vPercent == 0) {
				// With no shear, neither the map nor ApplyBrush is used.
				return (Bitmap)srcImg.Clone();
			}
			int hPi = Math.Abs(hPercent);
			int vPi = Math.Abs(vPercent);
			Bitmap tmpImg;
			if (info.Bool1) {
				// The canvas grows by the absolute percentages, e.g. a 200×100 source at 50%
				// horizontal becomes 300×100. The source is drawn at the top-left. The added strip
				// is left as NewImage makes it when Bool1 is set, and is filled with Color1
				// otherwise.
				tmpImg = MyImage.NewImage(srcImg, srcImg.Width * (100 + hPi) / 100, srcImg.Height * (100 + vPi) / 100);
			} else {
				tmpImg = MyImage.NewImage(srcImg, srcImg.Width * (100 + hPi) / 100, srcImg.Height * (100 + vPi) / 100, info.Color1);
			}
			Graphics g;
			g = Graphics.FromImage(tmpImg);
			g.DrawImage(srcImg, new Rectangle(0, 0, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
			g.Dispose();
			g = null;
			int wF = tmpImg.Width;
			int hF = tmpImg.Height;
			// For each canvas pixel (x, y), the x and y values passed to
			// Deform.OffsetFilterAntiAlias.
			double[,,] map = new double[wF, hF, 2];
			double vx, vy;
			for (int x = 0; x < wF; x++) {
				for (int y = 0; y < hF; y++) {
					// The horizontal shift changes linearly with the row and peaks at the width of
					// the added strip. With a positive percentage it is largest at the top: 50% on
					// a 100-wide source gives wF 150, vx = x - 50 at y 0, and vx = x at y hF. A
					// negative percentage reverses the slope, and the vertical shift does the same
					// along x.
					if (hPercent == 0) {
						vx = x;
					} else if (hPercent < 0) {
						vx = x - (double)hPi * (double)y * wF / (100 + hPi) / hF;
					} else {
						vx = x - (double)hPi * (double)(hF - y) * wF / (100 + hPi) / hF;
					}
					if (vPercent == 0) {
						vy = y;
					} else if (vPercent < 0) {
						vy = y - (double)vPi * (double)x * hF / (100 + vPi) / wF;
					} else {
						vy = y - (double)vPi * (double)(wF - x) * hF / (100 + vPi) / wF;
					}
					// Negative coordinates wrap by adding the canvas size, so with the numbers
					// above, x 10 in the top row reads from 110, inside the added strip.
					map[x, y, 0] = (vx < 0) ? wF + vx : vx;
					map[x, y, 1] = (vy < 0) ? hF + vy : vy;
				}
			}
			Bitmap filteredImage = Deform.OffsetFilterAntiAlias(tmpImg, map, false);
			Utility.DisposeImage(ref tmpImg);
			return ApplyBrush(srcImg, filteredImage);
		}
		#endregion
	}

	//Psychedelic
	public class Psychedelic : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.Psychedelic;
			this.info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Amount, 50, 0, 100, LanguageItem.Strength, ""),
				new IntParameter(LanguageItem.Frequency, 20, 0, 40, LanguageItem.Pitch, ""),
				null,
				null,
				new BoolParameter(LanguageItem.TargetIsLuminance, false, LanguageItem.PsychedelicHint, false),
				null,
				null,
				null,
				null,
				null,
				null,
				null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Psychedelic());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// The amount cycles through 25, 50 and 75, and the frequency rises by 5 every three
			// indexes, from 10 at index 0 to 40 at index 19.
			info.Int1 = (index % 3 + 1) * 25;
			info.Int2 = 5 + (index / 3 + 1) * 5;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text12(language);
		}

		/// <summary>
		/// Maps an input channel value to its output value; UpdateLevels rebuilds it at the start
		/// of each Apply.
		/// </summary>
		private byte[] lvs = new byte[256];

		#region "Constructor"
		public Psychedelic()
		{
			Init();
		}

		public Psychedelic(
			int amount,
			int frequency
		) {
			Init();
			info.Int1 = amount;
			info.Int2 = frequency;
		}

		public Psychedelic(
			int amount,
			int frequency,
			bool luminanceOnly
		) {
			Init();
			info.Int1 = amount;
			info.Int2 = frequency;
			info.Bool1 = luminanceOnly;
		}
		#endregion

		#region "Å^ÉvÉâÉCÉxÅ[Ég"
		private void UpdateLevels()
		{
			for (int i = 0; i < 256; i++) {
				double di = i;
				// Int2 / 10 is the number of full sine cycles across 0..255, so the default of 20
				// gives two.
				double y = Math.Sin(di / 255.0 * 2.0 * Math.PI * info.Int2 / 10.0);
				// A positive sine pulls the value toward 255 and a negative one toward 0, in
				// proportion to Int1 percent, e.g. i 32 with Int2 20 gives a sine near 1, so Int1
				// 50 yields about 32 + 223 × 0.5 = 143.5.
				lvs[i] = Utility.Byte(i + ((y < 0) ? di : (255.0 - di)) * y * info.Int1 / 100.0);
			}
		}
		#endregion

		#region "Å^ÇqÇsÅ^ÉÅÉ\ÉbÉh"
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			UpdateLevels();
			int wF = srcImg.Width;
			int hF = srcImg.Height;
			// The clone supplies the alpha bytes, which the loop never writes.
			Bitmap filteredImg = (Bitmap)srcImg.Clone();
			BitmapData inData = filteredImg.LockBits(new Rectangle(0, 0, wF, hF),
			  ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, wF, hF),
			  ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int offset = srcData.Stride - wF * 4;
			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)inData.Scan0.ToPointer();
			for (int y = 0; y < hF; y++) {
				for (int x = 0; x < wF; x++) {
					if (info.Bool1) {
						// Bytes run B, G, R, A, so src + 2 is red. Luminance mode keeps the
						// original hue and saturation and takes only the lightness of the remapped
						// color.
						ColorSpace.HSL hsl1 = ColorSpace.ColorSpaceConverter.RGB2HSL(*(src + 2), *(src + 1), *src);
						ColorSpace.HSL hsl2
							= ColorSpace.ColorSpaceConverter.RGB2HSL(lvs[*(src + 2)], lvs[*(src + 1)], lvs[*src]);
						hsl2.H = hsl1.H;
						hsl2.S = hsl1.S;
						RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl2);
						*(dst + 2) = rgb.Red;
						*(dst + 1) = rgb.Green;
						*dst = rgb.Blue;
					} else {
						*(dst + 2) = lvs[*(src + 2)];
						*(dst + 1) = lvs[*(src + 1)];
						*dst = lvs[*src];
					}
					++src;
					++src;
					++src;
					++src;
					++dst;
					++dst;
					++dst;
					++dst;
				}
				src += offset;
				dst += offset;
			}
			filteredImg.UnlockBits(inData);
			srcImg.UnlockBits(srcData);
			return ApplyBrush(srcImg, filteredImg);
		}
		#endregion
	}
}
