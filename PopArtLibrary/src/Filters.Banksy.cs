/*
 * Renders a stencil-on-wall effect. A wall photo chosen by index is scaled to cover the output,
 * and the thresholded edge image is laid over it at a fixed opacity, either directly or through a
 * texture built from the same wall. An optional caption is drawn in the top or bottom quarter. The
 * wall index flows from SetParam into info.List1 and is clamped in ApplyEffect. Full-size walls
 * and textures are loaded lazily and cached per index for the life of the instance, and in export
 * mode outside preview each stage goes to layerInfo instead of being merged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Schema;
using RenleZa;

namespace PopArtLibrary
{
    public class Banksy : VectorThreshold
    {
        /// <summary>
        /// Passes a fresh Banksy to the base Clone overload so the result is of this type.
        /// </summary>
        public override IFilter Clone()
        {
            return base.Clone(new Banksy());
        }

        public override void RandomValues()
        {
            base.RandomValues();
            // Every random preset turns the caption on; its color is then re-rolled by
            // RandomColors.
            info.Bool4 = true;
            RandomColors();
        }

        public override void RandomColors()
        {

            base.RandomColors();

            // Picks the caption color (Color3, used as the text ForeColor in ApplyEffect) from
            // four bands of r: above 75 dark gray, above 50 the same dark red as colorPar[2]'s
            // default, above 25 light gray, otherwise a random gray. For example r = 60 gives
            // (160, 0, 0).
            int r = Utility.Rand(rand, 0, 100);

            if (r > 75)
                info.Color3 = Color.FromArgb(32, 32, 32);
            else if (r > 50)
                info.Color3 = Color.FromArgb(160, 0, 0);
            else if (r > 25)
                info.Color3 = Color.FromArgb(224, 224, 224);
            else
            {
                // Reuses r as a gray level; rand.Next(255) yields 0 to 254, so pure white is never
                // picked here.
                r = rand.Next(255);
                info.Color3 = Color.FromArgb(r, r, r);
            }
        }

        public override int GetParamCount()
        {
            // One parameter per wall image, so stepping through parameters steps through walls.
            return MySettings.WALL_COUNT;
        }

        public override void SetParam(int index)
        {
            // List1 is the wall index that ApplyEffect reads and clamps.
            info.List1 = index;
        }

        public override string GetParamName(int language, int index)
        {
            // Selecting the index is a side effect, so asking for a name also changes the current
            // wall.
            SetParam(index);
            return info.listPar[0].Text(language, index);
        }

        /// <summary>
        /// Shared texture helper; its Image is reassigned to the current wall's texture before each
        /// use.
        /// </summary>
        Texture texture = new Texture();
        /// <summary>
        /// Full-size walls, loaded from disk on first use of each index and kept afterwards.
        /// </summary>
        Bitmap[] wallImg = new Bitmap[MySettings.WALL_COUNT];
        public Bitmap[] wallImgSmall = new Bitmap[MySettings.WALL_COUNT];
        /// <summary>
        /// Per-index texture sources, built on the first textured render and reused afterwards, so
        /// each keeps the size of the thresholdImg from the call that built it.
        /// </summary>
        Bitmap[] textureImg = new Bitmap[MySettings.WALL_COUNT];

        public Banksy()
            : base(EffectType.SolidPencil)
        {
            effectType = EffectType.SolidPencil;
            InitParams();

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            for (int i = 0; i < MySettings.WALL_COUNT; i++)
            {
                // The small versions are read from embedded resources under the same file names
                // with .jpg replaced by .png.
                wallImgSmall[i] = MyImage.FromResource(assembly, MySettings.WALL_PATH_SMALL + MySettings.WALL_FILES[i].Replace(".jpg", ".png"));
            }
        }

        public override void Init()
        {
            // InitParams runs after base.Init so the wall, texture and caption parameters defined
            // there are the ones left in place.
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            // Boolean slots 2 to 4 (wall, texture, caption) all default to on.
            info.boolPar[2] = new BoolParameter(LanguageItem.Wall, true, LanguageItem.WallUse);
            info.boolPar[3] = new BoolParameter(LanguageItem.Texture, true, LanguageItem.Apply);
            info.boolPar[4] = new BoolParameter(LanguageItem.Text, true, LanguageItem.ApplyThis);
            info.InitializeString(new StringParameter(LanguageItem.YourText, "Your Text", LanguageItem.Apply), "Stencil", 10, FontStyle.Regular);

            info.Color1 = Color.FromArgb(18, 18, 18);
            // Color slot 1 is marked hidden; slot 2 offers the same dark red that RandomColors can
            // pick.
            info.colorPar[1].Hide = true;
            info.colorPar[2] = new ColorParameter(Color.FromArgb(160, 0, 0), LanguageItem.ColorName, false);

            // The list parameter spans every wall index, 0 to WALL_COUNT - 1, starting at 0.
            info.listPar[0] = new ListParameter(LanguageItem.WallChoice, 0, 0, MySettings.WALL_COUNT - 1, LanguageItem.WallImage, "");
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            // Layers from a previous call are discarded so export only sees this render's layers.
            layerInfo.Clear();

            Bitmap destImg = MyImage.NewImage(thresholdImg, Color.White);

            // Clamped because SetParam stores any index it is given.
            int index = Utility.Clamp(info.List1, 0, MySettings.WALL_COUNT - 1);

            if (wallImg[index] == null)
                wallImg[index] = MyImage.FromFile(FullPath(MySettings.WALL_PATH + MySettings.WALL_FILES[index]));

            Bitmap wall = wallImg[index];

            using (Graphics g = Graphics.FromImage(destImg))
            {
                g.InterpolationMode = InterpolationMode.Bicubic;
                // Scales the wall to the canvas height keeping its aspect ratio, then widens it to
                // the canvas width if too narrow. E.g. a 1600x1200 wall on an 800x600 canvas gives
                // w = 1066 and x = -133, cropping equally on both sides; on a 1000x400 canvas w =
                // 533 is raised to 1000 and the wall is stretched horizontally.
                int w = wall.Width * destImg.Height / wall.Height;

                if (w < destImg.Width)
                    w = destImg.Width;

                int x = (destImg.Width - w) / 2;

                g.DrawImage(wall, new Rectangle(x, 0, w, destImg.Height), 0, 0, wall.Width, wall.Height, GraphicsUnit.Pixel);

                // In export mode the wall alone becomes the bottom layer at full opacity; the
                // edges and caption then go to their own layers instead of onto destImg.
                if (exportLayers && !isPreview)
                {
                    layerInfo.Add(new LayerInfo((Bitmap)destImg.Clone(), LP.Text(language, LanguageItem.WallImage), 100));
                }

                if (!info.Bool3) // Стандартная прорисовка
                {
                    int opacity = 90;

                    if (exportLayers && !isPreview)
                    {
                        layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.Edges), 0, 0, 0, opacity));
                    }
                    else
                    {
                        using (ImageAttributes imageAttributes = MyGraphics.GetImageAttributes(opacity))
                        {
                            // The edge image is stretched over the whole canvas with the
                            // opacity-90 attributes so some wall still shows through.
                            g.DrawImage(thresholdImg, new Rectangle(0, 0, destImg.Width, destImg.Height), 0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel, imageAttributes);
                        }
                    }
                }
                else // С текстурой
                {
                    int opacity = 95;

                    // The texture is the wall drawn with the same x and w as the backdrop, so
                    // texture and background line up.
                    if (textureImg[index] == null)
                    {
                        textureImg[index] = MyImage.NewImage(thresholdImg, Color.White);

                        using (Graphics gr = Graphics.FromImage(textureImg[index]))
                        {
                            gr.InterpolationMode = InterpolationMode.Bicubic;
                            gr.DrawImage(wall, new Rectangle(x, 0, w, destImg.Height), 0, 0, wall.Width, wall.Height, GraphicsUnit.Pixel);
                        }
                    }

                    texture.Image = textureImg[index];

                    // Apply may return null, in which case no edge layer is produced; the result
                    // is disposed at the end of the block, which is why the export layer stores a
                    // clone.
                    using (Bitmap destImgText = texture.Apply(thresholdImg))
                    {
                        if (destImgText != null)
                        {
                            if (exportLayers && !isPreview)
                            {
                                layerInfo.Add(new LayerInfo((Bitmap)destImgText.Clone(), LP.Text(language, LanguageItem.Edges), 0, 0, 0, opacity));
                            }
                            else
                            {
                                using (ImageAttributes imageAttributes = MyGraphics.GetImageAttributes(opacity))
                                {
                                    g.DrawImage(destImgText, new Rectangle(0, 0, destImg.Width, destImg.Height), 0, 0, destImgText.Width, destImgText.Height, GraphicsUnit.Pixel, imageAttributes);
                                }
                            }
                        }
                    }
                }

                if (info.Bool4)
                {
                    // Asks for a font fitting the caption into the canvas width and a quarter of
                    // its height; if none comes back, the size falls back to one eighth of the
                    // width and the style flags stay at the TextTool defaults.
                    Font font = Fonts.GetFont(info.FamilyName, info.fontStyle, destImg.Width, destImg.Height / 4, destImg.Width / 7, info.String1);

                    TextTool textTool = new TextTool();
                    textTool.ForeColor = info.Color3;
                    textTool.GlowEffect = true;
                    textTool.GlowColor = textTool.ForeColor;
                    // Glow grows with image size: a 1600x1200 image gives 2 + 2800 / 800 = 5.
                    textTool.GlowSize = 2 + (destImg.Width + destImg.Height) / 800;
                    textTool.Text = info.String1;
                    textTool.TextSize = font != null ? (int)font.Size : destImg.Width / 8;
                    if (font != null)
                    {
                        textTool.FamilyName = font.FontFamily.Name;
                        textTool.Bold = font.Bold;
                        textTool.Italic = font.Italic;
                        textTool.Strikeout = font.Strikeout;
                        textTool.Underline = font.Underline;
                    }
                    textTool.Opacity = 90;

                    // Bool5 moves the caption band from the top quarter to the bottom quarter; for
                    // height 800 the band starts at y 600 and is 200 tall.
                    RectangleF rect = new RectangleF(0, info.Bool5 ? destImg.Height * 3 / 4 : 0, destImg.Width, destImg.Height / 4);

                    if (exportLayers && !isPreview)
                    {
                        // Exported as an editable text layer rather than as pixels.
                        layerInfo.Add(new LayerInfo(textTool, null, null, null, rect, LP.Text(language, LanguageItem.Apply)));
                    }
                    else
                    {
                        textTool.Draw(g, rect, null, 0);
                    }
                }
            }

            return destImg;
        }
    }
}
