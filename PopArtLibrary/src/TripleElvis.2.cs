/*
 * Builds a poster from several threshold copies of the source, each in its own color, laid at
 * offsets on a larger canvas filled with an overlay color. The Pollock effect type places three
 * copies in a horizontal row. The other types place five, arranged as a cross or, with the spread
 * switch, at the four corners around a central copy. ApplyEffect either draws the copies onto the
 * canvas and returns it, or, when layers are exported outside preview, records them in layerInfo
 * with their offsets and opacities and returns null.
 */
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
	public class TripleElvis: VectorThreshold
	{
		/// <summary>
		/// Adds a random Distance (Int3) on top of the base random values.
		/// </summary>
		public override void RandomValues()
		{
            base.RandomValues();
            info.Int3 = Utility.Rand(rand, 5, 25);
        }
        
		public override IFilter Clone()
		{
            return base.Clone(new TripleElvis(base.effectType));
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Preset index 0 to 19 gives Int1 from 50 to 145 in steps of 5, with Distance fixed at 20.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
            info.Int3 = 20;
        }

        /// <summary>
        /// Calls SetParam first, so naming a preset also applies its values to info.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        private Grayscale grayscale = new Grayscale();

        public TripleElvis(EffectType effectType): base(effectType)
		{
            base.effectType = effectType;
            hasColorPalette = true;
            InitParams();
        }

        public override void Init()
        {
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            // Distance, as a percentage of the image width, defaults to 20 for Pollock and 25
            // otherwise.
            info.intPar[2] = new IntParameter(LanguageItem.Distance, effectType == EffectType.Pollock ? 20 : 25, 0, 50, LanguageItem.PercentOfImageWidth, "%");

            info.boolPar[2] = new BoolParameter(LanguageItem.Grayscale, false);
            info.Color1 = Color.FromArgb(32, 32, 32);
            info.colorPar[1] = new ColorParameter(Color.FromArgb(229, 4, 118), LanguageItem.MainColor);
            info.colorPar[2] = new ColorParameter(Color.FromArgb(255, 233, 0), LanguageItem.SpaceColor);

            // Pollock keeps its overlay color in colorPar[3]; the other types move it to
            // colorPar[5] and use the slots between for extra layer colors.
            if (effectType == EffectType.Pollock)
            {
                info.colorPar[3] = new ColorParameter(LanguageItem.OverlayColor, Color.FromArgb(0, 153, 217), LanguageItem.Blackness);
            }
            else
            {
                info.boolPar[3] = new BoolParameter(LanguageItem.Spread, false, LanguageItem.diagonally);
                info.colorPar[3] = new ColorParameter(Color.FromArgb(9, 88, 51), LanguageItem.SecondColor);
                info.colorPar[4] = new ColorParameter(Color.FromArgb(0, 128, 181), LanguageItem.ThirdColor);
                info.colorPar[5] = new ColorParameter(LanguageItem.OverlayColor, Color.FromArgb(135, 206, 250), LanguageItem.Blackness);
            }
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();

            int w = srcImg.Width;
            int h = srcImg.Height;
            // Offset in pixels; e.g. w = 1000 and Distance 25 give 250. Pollock has no vertical
            // offset, so its canvas only grows sideways.
            int WOffset = w * info.Int3 / 100;
            int hOffset = effectType == EffectType.Pollock ? 0 : WOffset;

            // The background is the overlay color, reduced to its BT.709 gray value when the
            // grayscale switch is on.
            Color bgColor = effectType == EffectType.Pollock ? info.Color4 : info.Color6;
            if (info.Bool3)
            {
                int graynum2 = GrayscaleBT709.GetGrayscaleBT709(bgColor.R, bgColor.G, bgColor.B);
                bgColor = Color.FromArgb(graynum2, graynum2, graynum2);
            }

            // The canvas grows by one offset on each side: a copy at (WOffset, hOffset) is
            // centred, while copies at -WOffset or 3 * WOffset hang WOffset pixels past an edge
            // and are clipped.
            Bitmap brushImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * WOffset, srcImg.Height + 2 * hOffset, bgColor);

            if (exportLayers && !isPreview)
            {
                // In export mode the canvas itself becomes the background layer and nothing is
                // drawn on it.
                bgImg = brushImg;
            }

            // Opacities in percent: copies after the first use OPACITY3 (80 for Pollock, 90
            // otherwise), except the last copy, which uses OPACITY4.
            int OPACITY3 = effectType == EffectType.Pollock ? 80 : 90;
            const int OPACITY4 = 85;

            Bitmap tmpImg2 = ApplyThreshold(srcImg, info.Color2, true, false, true, false);
            if (info.Bool3)
            {
                grayscale.Apply(ref tmpImg2);
            }

            Bitmap tmpImg3 = ApplyThreshold(srcImg, info.Color3, true, false, true, false);
            if (info.Bool3)
            {
                grayscale.Apply(ref tmpImg3);
            }

            Bitmap tmpImg4 = null;
            Bitmap tmpImg5 = null;
            Bitmap tmpImg6 = null;

            if (effectType == EffectType.Pollock)
            {
                // The last copy comes from the supplied threshold image rather than from another
                // ApplyThreshold call.
                tmpImg4 = info.Bool3 ? grayscale.Apply(thresholdImg) : (Bitmap) thresholdImg.Clone();
            }
            else
            {
                tmpImg4 = ApplyThreshold(srcImg, info.Color4, true, false, true, false);
                if (info.Bool3)
                {
                    grayscale.Apply(ref tmpImg4);
                }

                tmpImg5 = ApplyThreshold(srcImg, info.Color5, true, false, true, false);
                if (info.Bool3)
                {
                    grayscale.Apply(ref tmpImg5);
                }

                tmpImg6 = (info.Bool3 ? grayscale.Apply(thresholdImg) : (Bitmap) thresholdImg.Clone());
            }                

            // Default positions in order are left, right, centre, below and centre; Pollock uses
            // only the first three, all at y = 0, while the other types move the third copy above.
            int[] offsetXs = new int[] { -WOffset, 3 * WOffset, WOffset, WOffset, WOffset };
            int[] offsetYs = new int[] { hOffset, hOffset, hOffset, 3 * hOffset, hOffset };
            if (effectType != EffectType.Pollock)
            {
                offsetYs[2] = - hOffset;

                if (info.Bool4)
                {
                    // Spread mode moves the first four copies to the top-left, top-right,
                    // bottom-left and bottom-right corners, leaving the last in the centre.
                    offsetXs = new int[] { -WOffset, 3 * WOffset, -WOffset, 3 * WOffset, WOffset };
                    offsetYs = new int[] { -hOffset, - hOffset, + 3 * hOffset, + 3 * hOffset, hOffset };
                }
            }

            if (exportLayers && !isPreview)
            {
                layerInfo.Add(new LayerInfo(tmpImg2, LP.Text(language, LanguageItem.Layer) + "1", offsetXs[0], offsetYs[0], 0, 100));
                layerInfo.Add(new LayerInfo(tmpImg3, LP.Text(language, LanguageItem.Layer) + "2", offsetXs[1], offsetYs[1], 0, OPACITY3));

                if (effectType == EffectType.Pollock)
                {
                    layerInfo.Add(new LayerInfo(tmpImg4, LP.Text(language, LanguageItem.Layer) + "3", offsetXs[2], offsetYs[2], 0, OPACITY4));
                }
                else
                {
                    layerInfo.Add(new LayerInfo(tmpImg4, LP.Text(language, LanguageItem.Layer) + "3", offsetXs[2], offsetYs[2], 0, OPACITY3));
                    layerInfo.Add(new LayerInfo(tmpImg5, LP.Text(language, LanguageItem.Layer) + "4", offsetXs[3], offsetYs[3], 0, OPACITY3));
                    layerInfo.Add(new LayerInfo(tmpImg6, LP.Text(language, LanguageItem.Layer) + "5", offsetXs[4], offsetYs[4], 0, OPACITY4));
                }

                // Export mode returns no image; the temporaries are kept by layerInfo and so are
                // not disposed here.
                return null;
            }
            else
            {
                using (Graphics f = Graphics.FromImage(brushImg))
                {
                    // The first copy is drawn at full opacity and the rest through the opacity
                    // attributes, in list order, so later copies sit on top.
                    f.DrawImage(tmpImg2, new Rectangle(offsetXs[0], offsetYs[0], w, h), 0, 0, w, h, GraphicsUnit.Pixel);

                    using (var attrs = MyGraphics.GetImageAttributes(OPACITY3))
                    {
                        f.DrawImage(tmpImg3, new Rectangle(offsetXs[1], offsetYs[1], w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs);

                        using (var attrs4 = MyGraphics.GetImageAttributes(OPACITY4))
                        {
                            if (effectType == EffectType.Pollock)
                            {
                                f.DrawImage(tmpImg4, new Rectangle(offsetXs[2], offsetYs[2], w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs4);
                            }
                            else
                            {
                                f.DrawImage(tmpImg4, new Rectangle(offsetXs[2], offsetYs[2], w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs);
                                f.DrawImage(tmpImg5, new Rectangle(offsetXs[3], offsetYs[3], w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs);
                                f.DrawImage(tmpImg6, new Rectangle(offsetXs[4], offsetYs[4], w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrs4);
                            }
                        }
                    }
                }

                Utility.DisposeImage(ref tmpImg2);
                Utility.DisposeImage(ref tmpImg3);
                Utility.DisposeImage(ref tmpImg4);
                // tmpImg5 and tmpImg6 stay null for Pollock.
                if (tmpImg5 != null) Utility.DisposeImage(ref tmpImg5);
                if (tmpImg6 != null) Utility.DisposeImage(ref tmpImg6);

                return brushImg;
            }
        }
    }
}
