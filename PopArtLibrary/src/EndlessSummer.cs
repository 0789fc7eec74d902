/*
 * Builds a sunset backdrop with a pink sky, a yellow sun and orange ground. The backdrop keeps the
 * source width but is taller: 3/2 of the source height when the width is at least the height,
 * otherwise 5/4. The threshold image is then drawn so that its bottom meets the canvas bottom. In
 * layer export the backdrop goes to bgImg and the threshold image becomes a layer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Vector based custom threshold filter for Pop Art effect.</summary>
    /// <category>Pop Art</category>
    public class EndlessSummer : VectorThreshold
    {
        public override IFilter Clone()
        {
            return base.Clone(new EndlessSummer());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>Creates an instance with dots and color effect.</summary>
        public EndlessSummer() : base(EffectType.PAPP_EndlessSummer)
        {
            effectType = EffectType.PAPP_EndlessSummer;
            InitParams();
        }

        public override void Init()
        {
            base.Init();

            InitParams();
        }

        private void InitParams()
        {
            // Color1 is forced to black on every construction and Init.
            info.Color1 = Color.Black;
        }

        /// <summary>Applies the dots and color threshold effect.</summary>
        /// <param name="srcImg">Source image</param>
        /// <param name="thresholdImg">Threshold image</param>
        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();

            // size is the source width, which the canvas keeps; only the height grows.
            int size = srcImg.Width;
            int height = srcImg.Height;

            Bitmap bgImg = MyImage.NewImage(srcImg, size, size >= height ? height * 3 / 2 : height * 5 / 4,
                Color.FromArgb(255, 43, 94));

            using (Graphics g = Graphics.FromImage(bgImg))
            {
                // height is switched to the canvas height for the backdrop geometry and set back
                // to the source height before the threshold image is placed, so this order must be
                // kept.
                height = bgImg.Height;

                // pink bg
                // draw orange circle
                int y1 = 186 * height / 425;
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 234, 46)))
                {
                    // The sun radius is limited by both y1 and the width. A 400 by 300 source
                    // gives a canvas 450 high and y1 = 196, so r = min(156, 164)/2 = 78. The sun
                    // is centred horizontally with its top at 196 - 104 = 92, so its lower part
                    // reaches below y1.
                    int r = Math.Min(4 * y1 / 5, 115 * size / 280) / 2;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillEllipse(brush, size / 2 - r, y1 - 4 * r / 3, 2 * r, 2 * r);
                    // orange square
                    brush.Color = Color.FromArgb(255, 92, 12);
                    g.SmoothingMode = SmoothingMode.None;
                    // The ground rectangle runs from y1 to the bottom and covers the lower part of
                    // the sun.
                    g.FillRectangle(brush, 0, y1, size, height - y1);
                }

                height = srcImg.Height;

                // Export path: a copy of the backdrop is kept in bgImg, the threshold image
                // becomes a layer with the same vertical offset, and null is returned.
                if (exportLayers && (!isPreview))
                {
                    this.bgImg = (Bitmap)bgImg.Clone();

                    // layer with black and white image
                    layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, (LanguageItem)352), 0,
                        (size >= height ? height / 2 : height / 4), 0, 100));
                    return null;
                }
                else
                {
                    // The offset, half or a quarter of the source height, equals the extra canvas
                    // height, so the threshold image ends flush with the bottom: 150 + 300 = 450.
                    g.DrawImage(thresholdImg, new Rectangle(0, (size >= height ? height / 2 : height / 4),
                        size, height), 0, 0, size - 1, height - 1, GraphicsUnit.Pixel);
                    return bgImg;
                }
            }
        }
    }
}
