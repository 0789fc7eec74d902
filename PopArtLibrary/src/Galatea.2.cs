/*
 * Fills a background, then paints a grid of circle or cube tiles that MapImage makes from the
 * source. The background is either a fixed blue-to-white gradient overlaid with a colour-shifted
 * source, or whatever Utility.GetBackGroundImage builds from Background, Color2, the MCGradient in
 * info.filter1 and the texture brush. With DaliStyle each tile maps its own patch of the source;
 * otherwise one map of the centred square crop is scaled into every cell. When layer export
 * applies, tiles go into layerInfo instead of being drawn, and the background bitmap is kept in
 * bgImg.
 */
using System;
using RenleZa;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class Galatea : Filter
    {
        /// <summary>
        /// Background of the last layered Apply; it is the same bitmap Apply returned, and the
        /// previous one is disposed when replaced.
        /// </summary>
        public Bitmap bgImg = null;
        /// <summary>
        /// Owned by the filter: the setter disposes the old brush before storing the new one.
        /// </summary>
        private TextureBrush textureBrush = null;

        public override void Init()
        {
            effectType = EffectType.Galatea;
            // Bool1 is DaliStyle and Bool2 Cubes; List1 is the Background choice over six items,
            // default index 5.
            info.Initialize(effectType, false, true, true, null,
                new BoolParameter[]{
                    new BoolParameter(LanguageItem.ClassicalStyle, true, LanguageItem.Borders),
                    new BoolParameter(LanguageItem.Cubes, false, LanguageItem.Structurd)
                },
                new ColorParameter[]{
                    new ColorParameter(LanguageItem.PrettyPink, Color.White, LanguageItem.Near, true),
                    new ColorParameter(LanguageItem.Right, Color.White, LanguageItem.BackgroundColor, !isOnline)
                },
                new ListParameter(LanguageItem.Design, 5, LanguageItem.Background, "", false,
                    new LanguageItem[] {
                        LanguageItem.Transparent, LanguageItem.SolidColor, LanguageItem.Fade, LanguageItem.Profile, LanguageItem.MultiColor, LanguageItem.Borders
                    })
            );
            // Gradient for the gradient backgrounds; OpenCSV, RandomColors or the MCGradient
            // setter can change or replace it.
            MCGradient filter1 = new MCGradient();
            filter1.BlueGradient();
            info.filter1 = filter1;
            // On by default, but Apply also needs exportLayers set and isPreview off.
            info.ExportAsLayers = true;
        }

        public BackgroundType Background
        {
            get
            {
                return (BackgroundType)info.List1;
            }
            set
            {
                info.List1 = (int)value;
            }
        }

        public MCGradient MCGradient
        {
            get
            {
                return (MCGradient)info.filter1;
            }
            set
            {
                info.filter1 = value;
            }
        }

        public TextureBrush TextureBrush
        {
            get
            {
                return textureBrush;
            }
            set
            {
                if (textureBrush != null)
                {
                    textureBrush.Dispose();
                    textureBrush = null;
                }
                textureBrush = value;
            }
        }

        public override IFilter Clone()
        {
            return base.Clone(new Galatea());
        }

        public bool DaliStyle
        {
            get
            {
                return info.Bool1;
            }
            set
            {
                info.Bool1 = value;
            }
        }

        public bool Cubes
        {
            get
            {
                return info.Bool2;
            }
            set
            {
                info.Bool2 = value;
            }
        }

        #region Files

        public override void OpenCSV(string file)
        {
            try
            {
                // An empty or invalid string changes nothing.
                if (!Utility.ValidString(file))
                {
                    return;
                }
                // The argument is split as a record, not opened as a path; fields come in this
                // order: Background, DaliStyle, Cubes, Color1, Color2, then the gradient's own
                // record.
                string[] vals = filterIO.Split(file);
                int index = 0;
                Background = (BackgroundType)int.Parse(vals[index++]);
                DaliStyle = bool.Parse(vals[index++]);
                Cubes = bool.Parse(vals[index++]);
                Color1 = FilterIO.StringToColor(vals[index++]);
                Color2 = FilterIO.StringToColor(vals[index++]);
                info.filter1.OpenCSV(vals[index]);
            }
            catch (Exception e)
            {
                // A parse failure is reported, and fields read before it stay changed.
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        #endregion

        public override void RandomColors()
        {
            Color1 = ColorSpace.PMS.RandomColor(rand, false);
            // Color2 becomes white when the roll exceeds 75, else a light colour.
            Color2 = (Utility.Rand(rand, 100) > 75 ? Color.White : ColorSpace.PMS.GetLightColor(rand));
            info.filter1.RandomColors();
        }

        public override void RandomValues()
        {
            base.RandomValues();

            info.Bool1 = Utility.Rand(rand, 100) > 50;
            info.Bool2 = Utility.Rand(rand, 100) > 66;

            // Bands of 20: above 80 Transparent, above 60 Color, above 40 Profile, above 20
            // MultiColor; 20 or less keeps whatever base.RandomValues left.
            int i = Utility.Rand(rand, 100);
            if (i > 80)
            {
                Background = BackgroundType.Transparent;
            }
            else if (i > 60)
            {
                Background = BackgroundType.Color;
            }
            else if (i > 40)
            {
                Background = BackgroundType.Profile;
            }
            else if (i > 20)
            {
                Background = BackgroundType.MultiColor;
            }
            RandomColors();
        }

        public override int GetParamCount()
        {
            return 16;
        }

        public override void  SetParam(int index)
        {
            // Both colours are re-rolled on every call, so the same index does not give the same
            // colours twice.
            Color1 = ColorSpace.PMS.RandomColor(rand, false);
            Color2 = ColorSpace.PMS.RandomColor(rand, false);
            // Odd indexes use cubes, 0 to 7 turn DaliStyle on, and within each half the pairs pick
            // MultiColor, Transparent, Color and Profile. For example, 13 gives cubes, no
            // DaliStyle and 13 - 8 = 5, so Color.
            Cubes =  (index % 2 == 1);
            if (index < 8)
            {
                DaliStyle = true;
            }
            else
            {
                DaliStyle = false;
            }
            if (index >= 8)
            {
                index -= 8;
            }
            if (index < 2)
            {
                Background = BackgroundType.MultiColor;
            }
            else if (index < 4)
            {
                Background = BackgroundType.Transparent;
            }
            else if (index < 6)
            {
                Background = BackgroundType.Color;
            }
            else
            {
                Background = BackgroundType.Profile;
            }
        }
        
        public override string  GetParamName(int language, int index)
        {
            // Applies the preset, re-rolling the colours, before naming it.
            SetParam(index);
            return (DaliStyle ? LP.Text(language, LanguageItem.Borders) + ", " : "")
                + (Cubes ? LP.Text(language, LanguageItem.Structurd) : LP.Text(language, LanguageItem.Structureless));
        }

        #region Constructors

        public Galatea()
        {
            Init();
        }

        #endregion
        #region Programming Interface

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Language 0 is used for layer names.
            return Apply(srcImg, 0);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // Clears the previous run's layers even when export is off.
            layerInfo.Clear();
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = null;
            Graphics g = null;

            // Fixed steel-blue, light-blue and white gradient, ignoring Color2 and the MCGradient
            // setting.
            if (Background == BackgroundType.MultiColor)
            {
                MCGradient mcGradient = new MCGradient();
                mcGradient.Count = 3;
                mcGradient.Angle = 90;
                mcGradient.SetColor(0, Color.SteelBlue);
                mcGradient.SetColor(1, Color.FromArgb(99, 184, 255));
                mcGradient.SetColor(2, Color.White);

                dstImg = mcGradient.Apply(srcImg);
                mcGradient.Dispose();
                mcGradient = null;


                g = Graphics.FromImage(dstImg);
                // A RedGreenBlue-shifted copy of the source is drawn over it with the attributes
                // from GetImageAttributes(40).
                Bitmap otherImg = (new RedGreenBlue(-25, 0, 25, 0)).Apply(srcImg);
                ImageAttributes attr = MyGraphics.GetImageAttributes(40);
                g.DrawImage(otherImg, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attr);
                Utility.DisposeImage(ref otherImg);
                attr.Dispose();
                attr = null;
                g.Dispose();
                g = null;
            }
            else
            {
                dstImg = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, Background, info.Color2, MCGradient, textureBrush);
            }
            // If the background helper returns null, a white canvas of source size is used.
            if (dstImg == null)
            {
                dstImg = MyImage.NewImage(srcImg, Color.White);
            }

            g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            MapImage mapImage = new MapImage(Cubes ? EffectType.CreateCubes : EffectType.CreateCircle);
            int nrOfSizes = 5;
            // Columns per row: 5, or width*6/height capped at 8 for wider images; 600×400 gives
            // min(8, 9) = 8, while 500×600 keeps 5.
            if (width > 5 * height / 6)
            {
                nrOfSizes = Math.Min(8, width * 6 / height);
            }
            // A fifth of the shorter side: the largest tile size (m = 1) and the row step in the
            // stop test.
            int size = Math.Min(width, height) / 5;
            Bitmap mapImg = null;
            if (!DaliStyle)
            {
                // The centred square crop is mapped once and scaled into every cell.
                int sizePart = Math.Min(width, height);
                Bitmap part = MyImage.Clone(srcImg, new Rectangle((width - sizePart) / 2, (height - sizePart) / 2, sizePart, sizePart));
                mapImg = mapImage.Apply(part);
                Utility.DisposeImage(ref part);
            }
            // thisSize = size*2/(m+1) grows as m falls, so small tiles are painted first and
            // larger ones cover them; with size 100, m 12 gives 15 and m 1 gives 100.
            for (int m = 12; m >= 1; m--)
            {
                for (int i = 0; i < nrOfSizes; i++)
                {
                    for (int j = 0; j < 100; j++)
                    {
                        // For the four smallest sizes (m 12 to 9), the first three rows are
                        // skipped.
                        if (j < 3 && m > 8)
                        {
                            continue;
                        }
                        int top = j * size;
                        // The test uses size, not thisSize, so every size gets the same number of
                        // rows, about height / size + 1.
                        if (top > height)
                        {
                            break;
                        }
                        int thisSize = size * 2 / (m + 1);
                        // Centres the row, clamped at 0 when the row is wider than the image; y0
                        // also starts from x0.
                        int x0 = Math.Max(0, (width - nrOfSizes * thisSize) / 2);
                        int left = x0 + i * thisSize;
                        int y0 = x0 + j * thisSize;
                        if (DaliStyle)
                        {
                            // The patch is clamped inside the right and bottom edges.
                            Bitmap smallImg = MyImage.Clone(srcImg, new Rectangle(Math.Min(width - thisSize, left), Math.Min(height - thisSize, y0), thisSize, thisSize));
                            mapImage.Apply(ref smallImg);

                            // Rows from j = 3 shift left by size / 3; the mapped tile is centred
                            // in its cell, since MapImage may return another size.
                            int thisLeft = left - (j >= 3 ? (size / 3) : 0) + (thisSize - smallImg.Width) / 2;
                            int thisTop = y0 + (thisSize - smallImg.Height) / 2;
                            // In layer mode the layer list keeps smallImg, so it is not disposed
                            // here.
                            if (info.ExportAsLayers && exportLayers && !isPreview)
                            {
                                layerInfo.Add(new LayerInfo(smallImg, 
                                    LP.Text((int)language, Cubes ? LanguageItem.BlockLayer : LanguageItem.Layer) + (layerInfo.Count + 1).ToString(), 
                                    thisLeft, thisTop, 0f, 100));
                            }
                            else
                            {
                                g.DrawImage(smallImg, thisLeft, thisTop);
                                Utility.DisposeImage(ref smallImg);
                            }
                        }
                        else
                        {
                            int tmp = thisSize;
                            // Circles shrink to 637/1000 of the cell and are centred: a 100 cell
                            // gives 63 at offset 18.
                            thisSize = thisSize * 637 / 1000;
                            int thisLeft = left - (j >= 3 ? (size / 3) : 0) + (tmp - thisSize) / 2;
                            int thisTop = y0 + (tmp - thisSize) / 2;
                            if (info.ExportAsLayers && exportLayers && !isPreview)
                            {
                                // Each layer gets its own resized copy of the single map.
                                Bitmap tmpImg = (new Resize(thisSize, thisSize, InterpolationMode.Bicubic)).Apply(mapImg);
                                layerInfo.Add(new LayerInfo(tmpImg,
                                    LP.Text((int)language, Cubes ? LanguageItem.BlockLayer : LanguageItem.Layer) + (layerInfo.Count + 1).ToString(),
                                    thisLeft, thisTop, 0f, 100));
                            }
                            else
                            {
                                g.DrawImage(mapImg, new Rectangle(thisLeft, thisTop, thisSize, thisSize),
                                    0, 0, mapImg.Width, mapImg.Height, GraphicsUnit.Pixel);
                            }
                        }
                    }
                }
            }
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref mapImg);
            if (info.ExportAsLayers && exportLayers && !isPreview)
            {
                // The returned bitmap is also kept as bgImg; the previous one is freed first.
                Utility.DisposeImage(ref bgImg);
                bgImg = dstImg;
            }
            
            return dstImg;
        }
        #endregion
    }
}
