/*
 * Makes an image look as if it is burning by chaining helper filters: a wind smear driven by the
 * thickness parameter, a Gaussian blur, a curl distortion and a fire color gradient. ApplyBrush
 * then combines the result with the source. The helpers are built once per instance and set up in
 * Init, so every Apply call reuses them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


using RenleZa;

namespace Velnefen
{
    public class ImageOnFire : Filter
    {

        private Wind wind = new Wind();
        private Curls curls = new Curls();
        private GaussianBlur gaussianBlur = new GaussianBlur(8);
        private MCGradient mcGradient = new MCGradient(EffectType.FIRE);

        public override void Init()
        {
            effectType = EffectType.IMAGEONFIRE;
            info = new FilterInfo(effectType, USEBRUSH_NO, USEBRUSH_NO, CAN_USE_PREVIEW_YES,
                new IntParameter(LanguageItem.FIRETHICKNESS, 40, 0, 200, LanguageItem.THICKNESS, ""));
            wind.info.List1 = 0;
            curls.info.Int1 = 9;
            curls.info.Int2 = 11;
            mcGradient.FireGradient();
        }

        public override IFilter Clone()
        {
            return info.Clone(new ImageOnFire());
        }

        public ImageOnFire() { Init(); }


        public override int GetParamCount() { return 20; }

        public override int GetParamMainIndex() { return 0; }

        public override void SetParam(int index)
        {
            // Twenty presets step the thickness by 5, so index 0 gives 5 and index 19 gives 100,
            // well inside the 0..200 range.
            info.Int1 = 5 + 5 * index;
        }

        public override String GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Copied on every call so that thickness changes made after Init reach the wind step.
            wind.info.Int1 = info.Int1;
            Bitmap buffer = wind.Apply(srcImg);
            gaussianBlur.Apply(ref buffer);

            curls.Apply(ref buffer);

            mcGradient.Apply(ref buffer);
            return ApplyBrush(srcImg, buffer);
        }
    }//end of classes
} //end of namespace
