/*
 * Centres the threshold image on a white square whose side is one and a half times the image's
 * shorter side. InsideCircles then applies a pattern of circles with diameter 16, and an outer
 * frame in Color1 follows. In layer export the pieces go to layerInfo, the backdrop goes to bgImg,
 * and null is returned. InitParams resets the first two colours to black and white on every
 * construction and Init.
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
    public class Martini : VectorThreshold
    {
        public override IFilter Clone()
        {
            return base.Clone(new Martini());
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
        public Martini() : base(EffectType.PAPP_VBC_Martini)
        {
            effectType = EffectType.PAPP_VBC_Martini;
            InitParams();
        }

        public override void Init()
        {
            base.Init();

            InitParams();
        }

        private void InitParams()
        {
            info.colorPar[0] = new ColorParameter((LanguageItem)775, Color.Black, (LanguageItem)307);
            info.colorPar[1] = new ColorParameter((LanguageItem)714, Color.White, (LanguageItem)150);
        }

        /// <summary>Applies the dots and color threshold effect.</summary>
        /// <param name="srcImg">Source image</param>
        /// <param name="thresholdImg">Threshold image</param>
        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();

            int thresholdImgWidth = thresholdImg.Width;
            int thresholdImgHeight = thresholdImg.Height;

            // The square's side is 1.5 times the shorter side; height is two thirds of that, which
            // is the shorter side again.
            int width = Math.Min(thresholdImgWidth, thresholdImgHeight) * 6 / 4;
            int height = width * 2 / 3;

            int circleDiameter = 16;

            // The border grows with the gap between the square's diagonal and height, measured in
            // circle diameters, plus one. A 400 by 300 threshold image gives width 450 and height
            // 300, and (636.4 - 300)/32 = 10.5, which floors to 10, plus 1 gives 11.
            int borderSize = (int)(Math.Floor((Math.Sqrt(2 * width * width) - height) / (2 * circleDiameter)) + 1);

            InsideCircles filterHoles = new InsideCircles(EffectType.PAPP_InsideCircles, circleDiameter, borderSize,
                info.Color1, info.Color2);

            if (exportLayers && (!isPreview))
            {
                // The backdrop adds a border on each side, so layers placed at offset borderSize
                // line up the way they do in the flattened result.
                bgImg = MyImage.NewImage(srcImg, 2 * borderSize + width, 2 * borderSize + width, Color.White);

                // layer with black and white image
                layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, (LanguageItem)352),
                    borderSize + (width - thresholdImgWidth) / 2, borderSize + (width - thresholdImgHeight) / 2, 0, 100));

                // The circles are applied to a blank square of side width, so the circle pattern
                // can be its own layer.
                Bitmap imgHole = MyImage.NewImage(srcImg, width, width);
                filterHoles.Apply(ref imgHole);
                layerInfo.Add(new LayerInfo(imgHole, LP.Text(language, (LanguageItem)196), borderSize, borderSize, 0, 100));
                return null;
            }
            else
            {
                Bitmap srcImgHole = MyImage.NewImage(srcImg, width, width, Color.White);
                using (Graphics g = Graphics.FromImage(srcImgHole))
                {
                    // Centres the threshold image; 400 by 300 inside a 450 square gives offsets of
                    // 25 and 75.
                    g.DrawImage(thresholdImg, new Rectangle((width - thresholdImgWidth) / 2, (width - thresholdImgHeight) / 2,
                        thresholdImgWidth, thresholdImgHeight), 0, 0, thresholdImgWidth, thresholdImgHeight, GraphicsUnit.Pixel);
                }

                filterHoles.Apply(ref srcImgHole);

                // The frame width is the same borderSize that was passed to InsideCircles.
                OutsideFrame filterFrame = new OutsideFrame(borderSize, borderSize, info.Color1);
                filterFrame.Apply(ref srcImgHole);

                return srcImgHole;
            }
        }
    }
}
