/*
 * Builds a two-tone pop-art shape effect from a light background, a dark thresholded layer and an
 * offset copy of the threshold image. RandomValues and InitParams set the colours and parameter
 * slots that ApplyEffect reads through info. ApplyEffect either composites the layers into one
 * bitmap or, when exporting layers outside preview, stores them in layerInfo and bgImg and returns
 * null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary {
    public class Guns : VectorThreshold {
        public override void RandomValues() {
            info.RandomValues(rand);

            // Color2 is kept dark because it becomes the thresholded foreground, and Color3 is
            // kept light because it fills the background.
            info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color3 = ColorSpace.PMS.GetLightColor(rand);
        }

        public override IFilter Clone() {
            return Clone(new Guns());
        }

        public override int GetParamCount() {
            // There are 20 presets, and SetParam maps each index to an Int1 value.
            return 20;
        }

        public override void SetParam(int index) {
            // Presets step Int1 by 5 from 50, so index 0 gives 50 and index 19 gives 145.
            info.Int1 = 50 + 5*index;
        }

        public override string GetParamName(int language, int index) {
            // GetParamName overwrites Int1 with the preset's value before formatting the label.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public Guns() : base(EffectType.Shape) {
            effectType = EffectType.Shape;
            InitParams();
        }

        public override void Init() {
            base.Init();
            InitParams();
        }

        private void InitParams() {
            info.intPar[2] = new IntParameter(LanguageItem.Edges, 50, 0, 100, LanguageItem.Percent, "");
            info.boolPar[3] = new BoolParameter(LanguageItem.Solid, false, LanguageItem.SolidTip);

            info.colorPar[0] = new ColorParameter(Color.FromArgb(28, 22, 18), LanguageItem.Background);
            info.colorPar[1] = new ColorParameter(Color.FromArgb(218, 218, 232), LanguageItem.Line);
            info.colorPar[2] = new ColorParameter(LanguageItem.HighlightLine, Color.FromArgb(160, 44, 48), LanguageItem.HighlightLineTip);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language) {
            layerInfo.Clear();
            Bitmap destImg = MyImage.NewImage(srcImg, info.Color3);
            int width = srcImg.Width;
            int height = srcImg.Height;
            int shadow = Math.Min(width, height);
            // The offset grows as Int3 nears 100. For a 1000 px short side, Int3 = 0 gives 9 - 9 =
            // 0, Int3 = 50 gives 19 - 9 = 10, and Int3 = 100 gives 1000 - 9 = 991. Int3 must stay
            // at or below 100 to keep the divisor positive.
            shadow = shadow/(101 - info.Int3) - shadow/101;
            const int opacity = 95;

            using (Bitmap tempImg = ApplyThreshold(srcImg, info.Color2, true, info.Bool4, true, false)) {
                // In layer-export mode nothing is drawn here. The background, the threshold layer
                // and the offset layer are handed out as separate clones, and the caller gets
                // null.
                if (exportLayers && !isPreview) {
                    bgImg = (Bitmap)destImg.Clone();
                    layerInfo.Add(new LayerInfo((Bitmap) tempImg.Clone(), LP.Text(language, LanguageItem.Layer) + "1", 0, 0, 0, 100));
                    layerInfo.Add(new LayerInfo((Bitmap) thresholdImg.Clone(), LP.Text(language, LanguageItem.Layer) + "2", shadow, shadow, 0, opacity));
                    return null;
                }

                using (Graphics g = Graphics.FromImage(destImg)) {
                    g.DrawImage(tempImg, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                    using (ImageAttributes imageAttributes = MyGraphics.GetImageAttributes(opacity)) {
                        // The offset copy is drawn at 95% opacity on top of the threshold layer,
                        // so a little of the layers below shows through.
                        g.DrawImage(thresholdImg, new Rectangle(shadow, shadow, width, height), 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
                    }
                }
                return destImg;
            }
        }
    }
}
