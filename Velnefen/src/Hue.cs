/*
 * Three image filters derived from Filter. Hue locks a copy of the bitmap as 32-bit ARGB, walks
 * its pixels through unsafe pointers, converts each to HSL, replaces its hue with a fixed value
 * and converts it back, then hands source and result to ApplyBrush. ContrastCorrection and
 * BrightnessCorrection turn a single number into input and output luminance ranges on an HSLLinear
 * filter and delegate Apply to it. Both skip HSLLinear and return a copy when their value is
 * neutral.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa
{
	public class Hue: Filter
	{
        public override void Init()
        {
            this.effectType = EffectType.Hue;
            info = new FilterInfo(effectType, false, false, new IntParameter(
                LanguageItem.DESC_HueShift, 0, 0, 360, LanguageItem.Hue, ""));
        }

        public override IFilter Clone()
        {
            return info.Clone(new Hue());
        }

        public override int GetParamCount()
        {
            // Twenty-four presets, spaced 15 degrees apart by SetParam.
            return 24;
        }

        public override void SetParam(int index)
        {
            // The index scales to degrees: index 0 gives 0 and index 23 gives 345.
            info.Int1 = (index * 15);
        }

        public override string GetParamName(int language, int index)
        {
            // Naming a preset writes it into Int1, so a call here also changes the hue that Apply
            // will use.
            SetParam(index);
            return info.Text(language, 1);
        }

        public Hue()
        {
            Init();
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Pixels are edited on a clone, so srcImg stays intact for ApplyBrush.
            Bitmap dstImg = (Bitmap)srcImg.Clone();

            BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height),
                                              ImageLockMode.ReadWrite, //PARAMS IMPORTANTS
                                              PixelFormat.Format32bppArgb);
            // This holds only the padding bytes at the end of each row. For example, a stride of
            // 4000 with a width of 999 leaves 4 bytes.
            int stride = data.Stride - width * 4;                                  //COMPTE L'AJOUT


            byte* ptrBmp = (byte*)data.Scan0.ToPointer();
            int x, y;
            ColorSpace.HSL hsl;
            RGB rgb;

            for (y = 0; y < height; ++y)                                                     //TRAVAIL
            {
                for (x = 0; x < width; ++x)
                {
                    // In Format32bppArgb, bytes are stored as blue, green, red, alpha, hence
                    // offsets 2, 1 and 0. Alpha is never touched.
                    hsl = ColorSpaceConverter.RGB2HSL(*(ptrBmp + 2), *(ptrBmp + 1), (*ptrBmp));
                    // The hue is replaced rather than shifted, so every pixel takes the same hue
                    // while keeping its own saturation and lightness.
                    hsl.H = info.Int1;
                    rgb = ColorSpaceConverter.HSL2RGB(hsl);                                    //CONVERSION REGLÉE
                    *(ptrBmp + 2) = rgb.Red;                         //PSEUDO AVEC LES COUCHES
                    *(ptrBmp + 1) = rgb.Green;
                    *(ptrBmp) = rgb.Blue;
                    ptrBmp += 4;
                }

                // Skip the row padding to reach the next scan line.
                ptrBmp += stride;
            }


            dstImg.UnlockBits(data);

            return ApplyBrush(srcImg, dstImg);
        }
	}

	public class ContrastCorrection: Filter
	{
        public override void Init()
        {
            this.effectType = EffectType.ContrastCorrection;
            this.Factor = 1.25;
        }

        public override IFilter Clone()
        {
            ContrastCorrection newFilter = new ContrastCorrection();

            // The copy is made by round-tripping Factor through the Save and Open strings.
            string fileName = Save();
            newFilter.Open(fileName);

            return newFilter;       
        }

        public override void Open(string file)
        {
            this.Factor = Double.Parse(file);
        }

        public override String Save()
        {
            return this.Factor.ToString();
        }

		private double factor;
		HSLLinear baseFilter = new HSLLinear();

		public ContrastCorrection()
		{
            this.Init();
		}

		public ContrastCorrection(double factor)
		{
            this.Init();
			this.Factor = factor;
		}

		public double Factor
		{
			get
			{
				return factor;
			}
			set
			{
				// The lower bound keeps factor positive, so the divisions below never divide by
				// zero.
				factor = Math.Max(0.000001, value);
				// Both ranges are reset first so that a previous setting does not linger.
				baseFilter.InLuminance = new RangeD(0, 1);
				baseFilter.OutLuminance = new RangeD(0, 1);
				// A factor of 2 stretches input 0.25–0.75 to the full range, raising contrast. A
				// factor of 0.5 squeezes output into 0.25–0.75, lowering it.
				if (factor > 1)
					baseFilter.InLuminance = new RangeD(0.5 - 0.5 / factor, 0.5 + 0.5 / factor);
				else
					baseFilter.OutLuminance = new RangeD(0.5 - 0.5 * factor, 0.5 + 0.5 * factor);
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// A neutral factor returns a plain copy without running HSLLinear.
			if (factor == 1)
				return (Bitmap)srcImg.Clone();
			return baseFilter.Apply(srcImg);
		}
	}
    
	public class BrightnessCorrection: Filter
	{
        public override void Init()
        {
            this.effectType = EffectType.Brightness;
            this.AdjustValue = 0;
        }

        public override IFilter Clone()
        {
            // Clone copies the value through the constructor, because Save and Open hold nothing
            // for this filter.
            return new BrightnessCorrection(this.AdjustValue);
        }

        public override void Open(string file)
        {
        }

        public override String Save()
        {
            return "";
        }

		private double adjustValue;
		private HSLLinear baseFilter = new HSLLinear();

		public BrightnessCorrection()
		{
			this.Init();
		}

		public BrightnessCorrection(double adjustValue)
		{
            this.Init();
			this.AdjustValue = adjustValue;
		}

		public double AdjustValue
		{
			get
			{
				return adjustValue;
			}
			set
			{
				// The value is clamped to [-1, 1]. With 0.2, input 0–0.8 maps to output 0.2–1,
				// brightening. With -0.2, input 0.2–1 maps to output 0–0.8, darkening.
				adjustValue = Math.Max(-1, Math.Min(1, value));
				if (adjustValue > 0)
				{
					baseFilter.InLuminance = new RangeD(0, 1 - adjustValue);
					baseFilter.OutLuminance = new RangeD(adjustValue, 1);
				}
				else
				{
					baseFilter.InLuminance = new RangeD(-adjustValue, 1);
					baseFilter.OutLuminance = new RangeD(0, 1 + adjustValue);
				}
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// Zero means no change, so a copy is returned.
			if (adjustValue == 0)
				return (Bitmap)srcImg.Clone();
			return baseFilter.Apply(srcImg);
		}
     }
}
