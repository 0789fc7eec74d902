/*
 * Chains several other filters, held as fields, into one combined effect. CrossProcessingVignette
 * takes one branch and every other effect type takes the other. Each branch builds a base image
 * plus a recoloured copy that fades through a gradient. The copy is drawn over the base, shifted
 * right by Level (Int1) percent of the width. After that, a hue turn by Shape (Int2) and the
 * vignette (Bool1) are applied when set. The helper filters keep their info between calls, so
 * Apply sets every value it relies on just before each use.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class Holga : Filter
    {
        /// <summary>
        /// The helper filters are created once per Holga and reused on every Apply. Any setting
        /// Apply does not write keeps whatever value it had from their own Init.
        /// </summary>
        RedGreenBlue redGreenBlue = new RedGreenBlue();
        CyanMagentaYellowKey cyanMagentaYellowKey = new CyanMagentaYellowKey();
        BrightnessContrast brightnessContrast = new BrightnessContrast();
        HSLCorrection hslCorrection = new HSLCorrection();
        Gradient gradient = new Gradient(EffectType.LinearGradient);
        Vignette vignette = new Vignette();

        #region Init
        public override void Init()
        {
            info.Initialize(effectType, false,false, true,
                new IntParameter(LanguageItem.Level, 8, 0, 100, LanguageItem.Percentage, "%"),
                new IntParameter(LanguageItem.Shape, 0, -180, 180, LanguageItem.Degrees, ""),
                new BoolParameter(LanguageItem.VignetteEffect, true, LanguageItem.Applied));
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);
            // Level is either 0 or a value from Utility.Rand(rand, 21), depending on a second
            // random draw compared against 50. This overwrites whatever info.RandomValues chose
            // for Int1.
            info.Int1 = Utility.Rand(rand, 100) > 50 ? 0 : Utility.Rand(rand, 21);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Holga(effectType));
        }
        #endregion

        #region Construction
        public Holga(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }
        #endregion

        #region Apply
        public override int GetParamCount()
        {
            return 18;
        }

        public override int GetParamMainIndex()
        {
            return 9;
        }

        public override void SetParam(int index)
        {
            // Preset index to hue angle, in steps of 20 degrees: index 0 gives -180, index 9 (the
            // main index) gives 0, and index 17 (the last of 18) gives 160.
            info.Int2 = -180 + 20 * index;//shape
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam is called only for its side effect: it writes info.Int2 on this instance,
            // so the label reflects that preset.
            SetParam(index);
            return info.TextInt1(language, 2);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap desImg;

            if (effectType == EffectType.CrossProcessingVignette)
            {
                cyanMagentaYellowKey.info.Int3 = 50;
                desImg = cyanMagentaYellowKey.Apply(srcImg);

                redGreenBlue.info.Int1 = -50;
                redGreenBlue.info.Int3 = 25;
                Bitmap add = redGreenBlue.Apply(srcImg);
                gradient.info.List2 = 0;
                gradient.info.List3 = 100;
                gradient.Apply(ref add);

                Graphics g = Graphics.FromImage(desImg);
                // The gradient-faded copy is shifted right by Level percent of the width. For
                // example, Level 8 on a 1000 px image gives an 80 px offset, so the left 80 px
                // keep only the CMYK result.
                g.DrawImage(add, (float)info.Int1 * desImg.Width / 100, 0);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref add);
            }
            else
            {
                redGreenBlue.info.Int1 = -100;
                desImg = redGreenBlue.Apply(srcImg);

                brightnessContrast.info.Int1 = 30;
                brightnessContrast.info.Int2 = 140;
                brightnessContrast.Apply(ref desImg);

                hslCorrection.info.Int1 = +180;//inverse color
                Bitmap overlay = hslCorrection.Apply(desImg);

                gradient.info.List2 = 0;
                gradient.info.List3 = 100;
                gradient.Apply(ref overlay);

                Graphics g = Graphics.FromImage(desImg);
                g.DrawImage(overlay, (float)info.Int1 * desImg.Width / 100, 0);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref overlay);
            }

            // A Shape of 0 skips the extra hue pass entirely.
            if (info.Int2 != 0)
            {
                hslCorrection.info.Int1 = info.Int2;
                hslCorrection.Apply(ref desImg);
            }

            if (info.Bool1) vignette.Apply(ref desImg);

            // Whichever branch ran, the combined result is passed to ApplyBrush together with the
            // untouched source.
            return ApplyBrush(srcImg, desImg);
        }
        #endregion
    }
}
