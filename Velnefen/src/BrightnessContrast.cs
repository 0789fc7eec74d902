/*
 * Adjusts an image's brightness and then its contrast, with the two amounts kept as the filter's
 * integer parameters Int1 and Int2. Apply scales them into a BrightnessCorrection and a
 * ContrastCorrection that run one after the other. SetParam supplies twenty numbered presets, and
 * GetParamName builds each preset's label by loading that preset first.
 */
using System.Drawing;

namespace RenleZa
{
    /// <summary>
    /// 亮度与对比度
    /// </summary>
    public class BrightnessContrast : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.BrightnessContrast;
            this.info = new FilterInfo(this.effectType, false, false,
                new IntParameter(LanguageItem.DESC_Brightness, 0, -200, 200, LanguageItem.Brightness),
                new IntParameter(LanguageItem.DESC_Contrast, 100, 0, 500, LanguageItem.Contrast));
        }

        public override IFilter Clone()
        {
            return this.info.Clone(new BrightnessContrast());
        }

        /// <summary>
        /// Must match the indexes SetParam handles: 0–9 vary brightness and 10–19 vary contrast.
        /// </summary>
        public override int GetParamCount()
		{
            return 20;
		}

		public override void SetParam(int index)
		{
            if (index < 10)
            {
                // Brightness steps by 5 from -25, so index 0 gives -25 and index 9 gives 20, while
                // contrast stays at the neutral 100.
                this.info.Int1 = -25 + 5 * index;
                this.info.Int2 = 100;
            }
            else
            {
                this.info.Int1 = 0;
                // Index 10 gives contrast 80 and index 19 gives 170, with brightness at 0.
                this.info.Int2 = 80 + 10 * (index - 10);
            }
		}

		public override string GetParamName(int language, int index)
		{
            // This overwrites the current Int1 and Int2 with the preset, so asking for a name also
            // changes the filter's settings.
            SetParam(index);

		    return info.Text12(language);
		}

		private BrightnessCorrection		brightnessCorrection		= new BrightnessCorrection(0);  // 亮度
		private ContrastCorrection			contrastCorrection			= new ContrastCorrection(1);    // 对比度

        public BrightnessContrast()
        {
            Init();
        }

        public BrightnessContrast(int brightness, int contrast)
        {
            this.Init();
            this.info.Int1 = brightness;
            this.info.Int2 = contrast;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // For example, Int1 = 100 gives 0.5 and Int2 = 150 gives a factor of 1.5.
            brightnessCorrection.AdjustValue = this.info.Int1 / 200.0;   // -1 ~ 1
            contrastCorrection.Factor = this.info.Int2 / 100.0;          // 0 ~ 5
            Bitmap imgOut1=brightnessCorrection.Apply(srcImg);
            Bitmap imgOut2 = contrastCorrection.Apply(imgOut1);
            
            // Only the intermediate image is released here; imgOut2 goes on to ApplyBrush along
            // with the unchanged source.
            Util.DisposeImage(ref imgOut1);
            return ApplyBrush(srcImg, imgOut2);
        }
    }
}
