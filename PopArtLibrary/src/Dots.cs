/*
 * Renders a pop-art picture: a shape pattern from mcShape forms the background, and the
 * black-and-white threshold image is laid over it at opacity 90. ApplyEffect either composes this
 * result directly, or, when layers are exported outside preview, fills layerInfo with a background
 * layer and a threshold layer and returns null. InitParams runs from both the constructor and
 * Init, so a reset restores the hidden second colour and the shape settings.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Vector based custom threshold filter for Pop Art effect with background.</summary>
    /// <category>Pop Art</category>
    public class Dots : VectorThreshold
    {
        public override IFilter Clone()
        {
            return base.Clone(new Dots());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Color1 is overwritten after the base randomizes the colours, so it always ends black and
        /// only the shape's own colours vary.
        /// </summary>
        public override void RandomColors()
        {
            base.RandomColors();

            info.Color1 = Color.FromArgb(0, 0, 0);

            if (mcShape != null)
            {
                mcShape.RandomColors();
            }
        }

        /// <summary>
        /// Maps a preview index to Int1 in steps of 5: index 0 gives 50 and index 19, the last of
        /// the 20, gives 145.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
        }

        /// <summary>
        /// Sets Int1 before formatting it, so asking for a name also changes the filter's current
        /// setting.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        private MCShape mcShape = new MCShape();

        /// <summary>Creates an instance with dots and color effect.</summary>
        public Dots() : base(EffectType.PAPP_VBC_Dots)
        {
            effectType = EffectType.PAPP_VBC_Dots;
            InitParams();
        }

        public override void Init()
        {
            base.Init();

            InitParams();
        }

        private void InitParams()
        {
            info.colorPar[1].Hide = true;
            mcShape.OpenCSV(0);
            mcShape.Background = true;
        }

        /// <summary>Applies the dots and color threshold effect.</summary>
        /// <param name="srcImg">Source image</param>
        /// <param name="thresholdImg">Threshold image</param>
        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();

            int width = thresholdImg.Width;
            int height = thresholdImg.Height;
            RectangleF r = new RectangleF(0, 0, width, height);
            // Integer arithmetic trims the longer side down to a step of the shorter side divided
            // by 18 and centres what is left. Width 100 and height 155 give 155*18/100 = 27, then
            // 27*100/18 = 150, so r.Height is 150 and r.Y is 2.5.
            if (width < height)
            {
                r.Height = height * 18 / width * width / 18;
                r.Y = (height - r.Height) / 2;
            }
            else if (height < width)
            {
                r.Width = width * 18 / height * height / 18;
                r.X = (width - r.Width) / 2;
            }

            int opacityLayers = 90;
            // In layer export the shape layer spans the full source size and a threshold clone
            // becomes its own layer; null tells the caller that no flattened image was made.
            if (exportLayers && (!isPreview))
            {
                // background
                layerInfo.Add(new LayerInfo(null, null, this.mcShape, null, new RectangleF(0, 0, srcImg.Width, srcImg.Height),
                    LP.Text(language, (LanguageItem)548)));
                // layer with black and white image
                layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, (LanguageItem)352), 0, 0, 0, opacityLayers));
                return null;
            }
            else
            {
                // The white canvas has the threshold image's size, and the shape fills only r, so
                // any trimmed margins stay white.
                Bitmap imgBGDots = MyImage.NewImage(thresholdImg, Color.White);
                using (Graphics g = Graphics.FromImage(imgBGDots))
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    mcShape.Draw(g, r);

                    using (ImageAttributes ia = MyGraphics.GetImageAttributes(opacityLayers))
                    {
                        g.DrawImage(thresholdImg, new Rectangle(0, 0, imgBGDots.Width, imgBGDots.Height), 0, 0,
                            thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel, ia);
                    }

                    return imgBGDots;
                }
            }
        }
    }
}
