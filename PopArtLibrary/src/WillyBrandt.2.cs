/*
 * Makes a two-layer poster: a Color2 threshold copy of the source over a Color3 background. The
 * supplied threshold image is laid over it at 65 percent opacity, shifted right by Distance
 * percent of the width. In export mode outside preview, the two layers go to layerInfo and a copy
 * of the background to bgImg, and null is returned instead of a composed image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
	public class WillyBrandt: VectorThreshold
	{
		public override void RandomValues()
		{
            base.RandomValues();
            info.Int3 = Utility.Rand(rand, 4, 15);
            info.Color2 = PMS.GetLightColor(rand);
            info.Color3 = PMS.GetDarkColor(rand);
		}

		public override IFilter Clone()
		{
            return base.Clone(new WillyBrandt());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Preset 0 to 19 gives Int1 from 50 to 145 in steps of 5, with a 3 percent shift.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
            info.Int3 = 3;
        }

        /// <summary>
        /// Calls SetParam, so naming a preset also applies its values.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public WillyBrandt(): base(EffectType.WillyBrandt)
		{
            base.effectType = EffectType.WillyBrandt;
            InitParams();
        }

        public override void Init()
        {
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            info.intPar[2] = new IntParameter(LanguageItem.Distance, 2, 0, 50, LanguageItem.PercentOfImageWidth, "%");

            info.colorPar[1] = new ColorParameter(Color.FromArgb(128, 176, 180), LanguageItem.MainColor);
            info.colorPar[2] = new ColorParameter(LanguageItem.OverlayColor, Color.FromArgb(230, 182, 150), LanguageItem.Blackness);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {			
            layerInfo.Clear();

            Bitmap brushImg = MyImage.NewImage(srcImg, info.Color3);

            int w = srcImg.Width;
            int h = srcImg.Height;
            // Shift in pixels; e.g. w = 800 and Int3 = 3 give 24, and the canvas is the same size,
            // so the shifted layer's right edge is clipped.
            int offsetX = w * info.Int3 / 100;

            if (exportLayers && !isPreview)
            {
                bgImg = (Bitmap) brushImg.Clone();                
            }

            const int OPACITY2 = 65;

            using (Bitmap tmpImg2 = ApplyThreshold(srcImg, info.Color2, true, false, true, false))
            {
                if (exportLayers && !isPreview)
                {
                    // Clones are stored because tmpImg2 is disposed when the using block ends.
                    layerInfo.Add(new LayerInfo((Bitmap) tmpImg2.Clone(), LP.Text(language, LanguageItem.Layer) + "2", 0, 0, 0, 100));
                    layerInfo.Add(new LayerInfo((Bitmap) thresholdImg.Clone(), LP.Text(language, LanguageItem.Threshold), offsetX, 0, 0, OPACITY2));
                    return null;
                }
                else
                {
                    using (Graphics g = Graphics.FromImage(brushImg))
                    {
                        g.DrawImage(tmpImg2, new Rectangle(0, 0, w, h), 0, 0, w, h, GraphicsUnit.Pixel);

                        using (var attrs = MyGraphics.GetImageAttributes(OPACITY2))
                            g.DrawImage(thresholdImg, new Rectangle(offsetX, 0, w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs);
                    }

                    return brushImg;
                }
            }
        }
    }
}
