/*
 * A threshold effect that lays a foreground made from the threshold image over a generated
 * background, or over a random image for the ThresholdRandomImage type. For each layer the kind is
 * a single color, a shape, a multi-color shape or a gradient, with one pattern object of each kind
 * per layer. InitParams sets the defaults, the Random methods vary only the objects of the chosen
 * kinds, and SetXML saves or loads the choices. ApplyEffect either returns the composed bitmap or,
 * when exporting layers, fills layerInfo and returns null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;


namespace PopArtLibrary
{
    public class VectorThresholdBackground : VectorThreshold
    {
        #region Variables
        /// <summary>
        /// Kinds chosen per layer; the objects ending in 1 serve the foreground and those ending in
        /// 2 the background.
        /// </summary>
        public BackgroundType foregroundType = BackgroundType.SingleColor;
        public BackgroundType backgroundType = BackgroundType.Shape;

        public Shape shape1;
        public MCShape mcShape1;
        public MCGradient mcGradient1;

        public Shape shape2;
        public MCShape mcShape2;
        public MCGradient mcGradient2;
        /// <summary>
        /// For ThresholdRandomImage, InitParams creates this and returns before creating the shape
        /// and gradient objects; for other types, InitParams leaves it null.
        /// </summary>
        RandomImage randomImage;

        /// <summary>
        /// Width passed to the shape randomizers; it is 800 until ApplyEffect records the width of
        /// a source image for a type other than the random-image one.
        /// </summary>
        int imageWidth = 800;
        #endregion


        #region Constructors

        public VectorThresholdBackground(EffectType effectType)
            : base(effectType)
        {
            // InitParams reads effectType to pick its branch.
            this.effectType = effectType;
            InitParams();
        }

        #endregion


        #region Methods

        /// <summary>
        /// Re-runs InitParams after base.Init, restoring this class's colors, parameter texts and
        /// pattern objects.
        /// </summary>
        public override void Init()
        {
            base.Init();
            InitParams();
        }

        void InitParams()
        {
            // The random-image type keeps only a RandomImage and hides the second color; none of
            // the defaults below apply to it.
            if (effectType == EffectType.ThresholdRandomImage)
            {
                randomImage = new RandomImage();
                info.colorPar[1].Hide = true;
                return;
            }

            info.colorPar[0].Description = LanguageItem.ForeColor;
            info.colorPar[1].Description = LanguageItem.BackColor;
            // The second color is hidden, yet it still fills the background when the background
            // kind matches none of the pattern kinds.
            info.colorPar[1].Hide = true;
            info.boolPar[2] = new BoolParameter(LanguageItem.InvertBackground, false, LanguageItem.InvertBackgroundDesc);

            foregroundType = BackgroundType.SingleColor;
            backgroundType = BackgroundType.Shape;

            info.Color1 = Color.FromArgb(32, 32, 32);
            info.Color2 = Color.FromArgb(255, 255, 255);

            shape1 = new Shape();
            shape1.shapeType = ShapeType.Star;
            shape1.Count = 15;
            shape1.Color1 = Color.FromArgb(0, 153, 217);
            shape1.Color2 = Color.FromArgb(121, 206, 242);
            shape1.Color3 = shape1.Color1;

            shape2 = new Shape();
            shape2.shapeType = ShapeType.Spiral;
            shape2.Count = 8;
            shape2.Color1 = Color.FromArgb(176, 224, 230);
            shape2.Color2 = Color.FromArgb(0, 181, 155);
            shape2.Color3 = Color.FromArgb(237, 226, 17);
            shape2.Width = 90;
            shape2.Height = 90;

            mcShape1 = new MCShape();
            mcShape1.OpenCSV(1);

            mcShape2 = new MCShape();
            mcShape2.shapeType = ShapeType.Star;
            mcShape2.ColorCount = 4;
            mcShape2.TotCount = 20;
            mcShape2.SetColor(0, Color.FromArgb(230, 85, 64));
            mcShape2.SetColor(1, Color.FromArgb(248, 236, 194));
            mcShape2.SetColor(2, Color.FromArgb(101, 168, 166));
            mcShape2.SetColor(3, Color.FromArgb(121, 137, 109));

            mcGradient1 = new MCGradient();
            mcGradient1.DarkBlueGradient();

            mcGradient2 = new MCGradient();
            mcGradient2.GradientType = GradientType.Horizontal;
            mcGradient2.Angle = 90;
            mcGradient2.Count = 3;
            mcGradient2.SetColor(0, Color.FromArgb(255, 255, 0));
            mcGradient2.SetColor(1, Color.FromArgb(254, 50, 72));
            mcGradient2.SetColor(2, Color.FromArgb(60, 30, 142));
        }

        public override void RandomColors()
        {
            base.RandomColors();

            // Only the objects of the currently chosen kinds are recolored; the null checks cover
            // the random-image type, where they were never created.
            if (foregroundType == BackgroundType.Shape && shape1 != null)
                shape1.RandomColors();
            if (backgroundType == BackgroundType.Shape && shape2 != null)
                shape2.RandomColors();
            if (foregroundType == BackgroundType.MultiShape && mcShape1 != null)
                mcShape1.RandomColors();
            if (backgroundType == BackgroundType.MultiShape && mcShape2 != null)
                mcShape2.RandomColors();
            if (foregroundType == BackgroundType.Gradient && mcGradient1 != null)
                mcGradient1.RandomColors();
            if (backgroundType == BackgroundType.Gradient && mcGradient2 != null)
                mcGradient2.RandomColors();
            if (randomImage != null)
                randomImage.RandomColors();
        }

        /// <summary>
        /// Randomizes the base values, then forces info.Bool3 off and, when isOnline is set, a
        /// single-color foreground, before randomizing the chosen pattern objects at imageWidth.
        /// </summary>
        public override void RandomValues()
        {
            base.RandomValues();
            info.Bool3 = false;

            if (isOnline)
            {
                foregroundType = BackgroundType.SingleColor;
            }

            if (foregroundType == BackgroundType.Shape && shape1 != null)
                shape1.RandomValues(imageWidth);
            if (backgroundType == BackgroundType.Shape && shape2 != null)
                shape2.RandomValues(imageWidth);
            if (foregroundType == BackgroundType.MultiShape && mcShape1 != null)
                mcShape1.RandomValues(imageWidth, false);
            if (backgroundType == BackgroundType.MultiShape && mcShape2 != null)
                mcShape2.RandomValues(imageWidth, false);
            if (foregroundType == BackgroundType.Gradient && mcGradient1 != null)
                mcGradient1.RandomValues();
            if (backgroundType == BackgroundType.Gradient && mcGradient2 != null)
                mcGradient2.RandomValues();
            if (randomImage != null)
                randomImage.RandomValues();
        }

        public override IFilter Clone()
        {
            return base.Clone(new VectorThresholdBackground(effectType));
        }

        public override void SetXML(bool save, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlCustomData)
        {
            // Saves or loads both layers in the same layout: a ForeGround element and a Background
            // element, each holding the kind and all three pattern objects, so settings for kinds
            // not chosen are kept too. RandomImage sits directly under xmlCustomData when present.
            System.Xml.XmlElement xmlFore = XML.GetElement(save, xmlDoc, xmlCustomData, "ForeGround");
            XML.SetEnum(save, xmlDoc, xmlFore, ref foregroundType);
            XML.SetFilter(save, xmlDoc, xmlFore, "Shape", shape1);
            XML.SetFilter(save, xmlDoc, xmlFore, "MCShape", mcShape1);
            XML.SetFilter(save, xmlDoc, xmlFore, "MCGradient", mcGradient1);

            System.Xml.XmlElement xmlBack = XML.GetElement(save, xmlDoc, xmlCustomData, "Background");
            XML.SetEnum(save, xmlDoc, xmlBack, ref backgroundType);
            XML.SetFilter(save, xmlDoc, xmlBack, "Shape", shape2);
            XML.SetFilter(save, xmlDoc, xmlBack, "MCShape", mcShape2);
            XML.SetFilter(save, xmlDoc, xmlBack, "MCGradient", mcGradient2);

            if (randomImage != null)
                XML.SetFilter(save, xmlDoc, xmlCustomData, "RandomImage", randomImage);
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Steps Int1 by 5 from 50: index 0 gives 50 and index 19, the last of the 20 steps,
            // gives 145.
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            // Changes info.Int1 as a side effect of producing the label.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();
            Bitmap retImg = null;
            // 95 for the random-image type, so its threshold layer is drawn partly see-through;
            // every other type sets it to 100 below.
            int alpha = 95;

            if (effectType != EffectType.ThresholdRandomImage)
            {
                // Remembers the source width for later RandomValues calls.
                imageWidth = srcImg.Width;
                shape1.FillOut = shape2.FillOut = true;
                shape1.Background = shape2.Background = true;

                mcShape1.FillOut = mcShape2.FillOut = true;
                mcShape1.Background = mcShape2.Background = true;
            }

            // In online mode the kinds are forced: a single-color foreground, and a background
            // matching the effect type; other effect types keep the current background kind.
            if (isOnline)
            {
                this.foregroundType = BackgroundType.SingleColor;

                if (effectType == EffectType.ThresholdGradient)
                    this.backgroundType = BackgroundType.Gradient;
                else if (effectType == EffectType.ThresholdImageShapeBkgrnd)
                    this.backgroundType = BackgroundType.Shape;
                else if (effectType == EffectType.ThresholdMultiImageShapeBkgrnd)
                    this.backgroundType = BackgroundType.MultiShape;
            }


            // bmp2 is a working copy that becomes the foreground layer; the steps below change
            // bmp2, not thresholdImg.
            Bitmap bmp2 = (Bitmap)thresholdImg.Clone(); //ForeGround

            if (effectType != EffectType.ThresholdRandomImage)
            {
                alpha = 100;
                if (foregroundType == BackgroundType.Shape)
                {
                    // The pattern is rendered from bmp2 and combined with it through
                    // MyImage.MakeTransparent, and the temporary render is disposed right after.
                    using (Bitmap bmp = shape1.Apply(bmp2))
                        MyImage.MakeTransparent(bmp, bmp2);
                }
                else if (foregroundType == BackgroundType.MultiShape)
                {
                    using (Bitmap bmp = mcShape1.Apply(bmp2))
                        MyImage.MakeTransparent(bmp, bmp2);
                }
                else if (foregroundType == BackgroundType.Gradient)
                {
                    using (Bitmap bmp = mcGradient1.Apply(bmp2))
                        MyImage.MakeTransparent(bmp, bmp2);
                }
                else
                    MyImage.MakeTransparent(bmp2, info.Color1);
            }

            // Layer export replaces the composite: the background layer is added first and the
            // foreground second, and null is returned. bmp2 is handed to its LayerInfo and is not
            // disposed on this path.
            if (exportLayers && !isPreview)
            {
                if (effectType == EffectType.ThresholdRandomImage)
                {
                    layerInfo.Add(new LayerInfo(randomImage.Apply(srcImg), LP.Text(language, LanguageItem.Background), 100));
                }
                else if (backgroundType == BackgroundType.Gradient)
                {
                    // Pattern backgrounds are exported as the pattern object with a full-image
                    // rectangle rather than as pixels.
                    layerInfo.Add(new LayerInfo(null, null, null,
                        mcGradient2, new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Text(language, LanguageItem.Gradient)));
                }
                else if (backgroundType == BackgroundType.Shape)
                {
                    layerInfo.Add(new LayerInfo(null, shape2, null, null,
                        new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Text(language, LanguageItem.Shape)));
                }
                else if (backgroundType == BackgroundType.MultiShape)
                {
                    layerInfo.Add(new LayerInfo(null, null, mcShape2, null,
                        new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Name(language, EffectType.MultipleColorShapes)));
                }
                else
                {
                    layerInfo.Add(new LayerInfo(MyImage.NewImage(srcImg, info.Color2), LP.Text(language, LanguageItem.Background), 100));
                }

                layerInfo.Add(new LayerInfo(bmp2, LP.Text(language, LanguageItem.MultiColorThreshold), 0, 0, 0, alpha));
                return null;
            }

            // The background is chosen by the same order of cases as in the layer export.
            if (effectType == EffectType.ThresholdRandomImage)
            {
                retImg = randomImage.Apply(srcImg);
            }
            else if (backgroundType == BackgroundType.Gradient)
            {
                retImg = mcGradient2.Apply(srcImg);
            }
            else if (backgroundType == BackgroundType.Shape)
            {
                retImg = shape2.Apply(srcImg);
            }
            else if (backgroundType == BackgroundType.MultiShape)
            {
                retImg = mcShape2.Apply(srcImg);
            }
            else
            {
                retImg = MyImage.NewImage(srcImg, info.Color2);
            }


            // Stretches the foreground over the whole background; an alpha below 100 is applied
            // through image attributes, otherwise the image is drawn plainly.
            using (Graphics g = Graphics.FromImage(retImg))
            {
                if (alpha != 100)
                    using (ImageAttributes imageAttributes = MyGraphics.GetImageAttributes(alpha))
                        g.DrawImage(bmp2, new Rectangle(0, 0, retImg.Width, retImg.Height),
                            0, 0, bmp2.Width, bmp2.Height, GraphicsUnit.Pixel, imageAttributes);
                else
                    g.DrawImage(bmp2, new Rectangle(0, 0, retImg.Width, retImg.Height),
                            0, 0, bmp2.Width, bmp2.Height, GraphicsUnit.Pixel);
            }

            // The working copy is released only here, once it has been drawn.
            bmp2.Dispose();
            return retImg;
        }

        #endregion
    }
}
