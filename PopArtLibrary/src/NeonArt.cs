/*
 * Turns an image into a two-colour neon look. A threshold at level Int1 maps it to Color1 and
 * Color2, sharpening runs between two inversions, an edge-preserving blur follows, and ApplyBrush
 * merges the result with the source. The default colours are a magenta and a pink.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Neon Art: Converts image to get an art like effect.</summary>
    /// <category>Pop Art</category>
    public class NeonArt : Filter
    {
        public override void Init()
        {
            base.effectType = EffectType.PAPP_NeonArt;
            info.Initialize(base.effectType, false, false, true, new IntParameter((LanguageItem)1223, (LanguageItem)627, false), null, null,
                new ColorParameter((LanguageItem)775, Color.FromArgb(192, 32, 132), (LanguageItem)307), new ColorParameter((LanguageItem)714, Color.FromArgb(255, 128, 192), (LanguageItem)150));
        }
        public override IFilter Clone()
        {
            return base.Clone(new NeonArt());
        }

        public override int GetParamCount()
        {
            return 20;
        }
        /// <summary>
        /// Indexes 0 to 19 set the threshold level from 50 to 145 in steps of 5.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public NeonArt()
        {
            Init();
        }

        /// <summary>Converts image to neon art style.</summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            // create threshold image
            Threshold filter = new Threshold(info.Int1, info.Color1, info.Color2, false, true);
            Bitmap thresholdImg = filter.Apply(srcImg);
            filter.Dispose();

            // invert
            Invert filterInvert = new Invert();
            // The same Invert instance is used for both inversions and is disposed only after the
            // second one.
            filterInvert.Apply(ref thresholdImg);

            // unsharp mask
            UnsharpMask filterUnsharpMask = new UnsharpMask(EffectType.IMG_Sharpen);
            // The sharpening values are fixed and do not depend on any user parameter.
            filterUnsharpMask.info.Int1 = 60;
            filterUnsharpMask.info.Int2 = 25;
            filterUnsharpMask.Apply(ref thresholdImg);
            filterUnsharpMask.Dispose();

            // invert
            filterInvert.Apply(ref thresholdImg);
            filterInvert.Dispose();                     // released

            // edge
            EdgePreservingBlur filerEPBlur = new EdgePreservingBlur(40, 20);
            filerEPBlur.Apply(ref thresholdImg);
            filerEPBlur.Dispose();

            // apply brush
            return ApplyBrush(srcImg, thresholdImg);
        }
    }
}
