/*
 * Turns a bitmap into flat-coloured vector shapes and paints them back, either once or as a grid
 * of pop-art tiles that each use their own palette. Apply runs four steps in a fixed order. Step1
 * scales the image down and cuts it to a few colours. Step2 flood-fills it into outlined segments.
 * Step3 marks shared corners, thins the outlines and builds polygons, circles or curve paths.
 * Step4 paints them. The raw and the thinned segments are cached under string keys built from the
 * settings, so StepCount lets a later run reuse them while those settings are unchanged. The same
 * shapes feed layer and SVG export through GetLayerInfo, and the palettes are generated from a
 * pop-art colour list and stored through SetXML.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Xml;

using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
    /// <summary>
    /// All intermediate results live in instance fields, so each step reads the width, height,
    /// segments, palette and junctions that the earlier steps left behind, and one instance works
    /// on one image at a time.
    /// </summary>
    public class Vectorize : Filter
    {
        #region general
        #region consts
        /// <summary>
        /// Upper bound of the colour-count parameter; SetPalette(Color[]) also copies no more than
        /// this many entries.
        /// </summary>
        private const int MAX_COLORS = 10;
        #endregion
        #region fields
        /// <summary>
        /// Side length of the tile grid. papal and include are sized from it when the instance is
        /// created, and the public palette setters ignore any index at or beyond it.
        /// </summary>
        public static int MAX_POPART_SIZE = 20;
        /// <summary>
        /// Palette for each pop-art tile, indexed [column, row]; a tile can be null until
        /// GetPopArtPalettes or SetXML fills it.
        /// </summary>
        List<Color>[,] papal = new List<Color>[MAX_POPART_SIZE, MAX_POPART_SIZE];
        /// <summary>
        /// Marks which tiles' palettes take part in the rotation when some are switched off; every
        /// entry starts as true in Init.
        /// </summary>
        bool[,] include = new bool[MAX_POPART_SIZE, MAX_POPART_SIZE];
        List<Segment> segments = new List<Segment>();
        /// <summary>
        /// Holds two kinds of entries: raw flood-fill segments under KeyColorCount, stored before
        /// thinning, and finished polygons under KeyPolygonSize, stored after GetPolygons.
        /// </summary>
        Dictionary<string, List<Segment>> segmentCache = new Dictionary<string, List<Segment>>();
        /// <summary>
        /// Colours found by the colour reduction; Segment.color is an index into this list, so its
        /// order must match the order of the colours in the reduced image.
        /// </summary>
        List<Color> orgPalette = new List<Color>();
        Dictionary<string, List<Color>> paletteCache = new Dictionary<string, List<Color>>();
        /// <summary>
        /// Editable palette used when PopArtColors is off; the palette getter refills it from
        /// orgPalette when it is shorter than ColorCount.
        /// </summary>
        List<Color> customPalette = new List<Color>();
        List<Color> popartPalette = new List<Color>();
        Color[] popartColorList;
        MyPaletteList myPaletteList = new MyPaletteList();
        /// <summary>
        /// Ratio of source size to working size, for example 2 when a 2400x1800 image is worked at
        /// 1200x900; every stored shape is multiplied by it before drawing.
        /// </summary>
        float sfactor = 1;
        /// <summary>
        /// Grid of outline corner coordinates, (width + 1) by (height + 1), that must never be
        /// thinned away; Step1 sets it to null so that Step3 rebuilds it.
        /// </summary>
        bool[,] junctions;
        /// <summary>
        /// Pixels already claimed by some segment in Step2, so each pixel starts at most one flood
        /// fill.
        /// </summary>
        bool[,] done;
        /// <summary>
        /// Zero means the palettes have not been derived from orgPalette yet; SetXML sets it to the
        /// number of colours it loaded, so a loaded palette is not replaced on first use.
        /// </summary>
        int initialColorCount;
        /// <summary>
        /// Same rule as initialColorCount, for the tile palettes: zero makes GetPopArtPalettes
        /// start a fresh grid.
        /// </summary>
        int initialPopArtColorCount;
        /// <summary>
        /// Size of the scaled working image; outline points run from 0 to width and from 0 to
        /// height.
        /// </summary>
        int width;
        int height;
        bool scaled;
        /// <summary>
        /// When set, shapes are painted pure black or white by colour index, whatever the palette.
        /// </summary>
        public bool isVectorThresholdBackground;
        public Bitmap bgImg;
        #endregion
        #region properties
        public bool popart { get { return effectType == EffectType.Vectorize_popArt; } }
        /// <summary>
        /// The transparent mode applies only to two-colour output, where one of the two colours can
        /// become the see-through background.
        /// </summary>
        bool transparent { get { return (ColorCount == 2 && TransparentBackground); } }
        public int Threshold
        {
            get
            {
                // Online, the threshold follows the contrast slider instead of the stored value:
                // Contrast 8 gives 64 + 64 = 128, and the 0..16 range maps to 64..192.
                return (isOnline && (effectType == EffectType.Vectorize ||
                    effectType == EffectType.Vectorize_popArt)) ?
                    64 + 8 * Contrast : info.Int3;
            }
            set { info.Int3 = value; }
        }
        public int ColorCount { get { return info.Int1; } set { info.Int1 = value; } }
        public int PolygonSize { get { return info.Int2; } set { info.Int2 = value; } }
        public int Contrast { get { return info.Int4; } set { info.Int4 = value; } }
        public int MultiplyWidth { get { return info.Int5; } set { info.Int5 = value; } }
        public int MultiplyHeight { get { return info.Int6; } set { info.Int6 = value; } }
        public int Spacing { get { return info.Int7; } set { info.Int7 = value; } }
        public bool Curve { get { return info.Bool1; } set { info.Bool1 = value; } }
        public bool FindCircles { get { return info.Bool2; } set { info.Bool2 = value; } }
        public bool FindRectangles { get { return info.Bool3; } set { info.Bool3 = value; } }
        public bool PopArtColors { get { return info.Bool4; } set { info.Bool4 = value; } }
        public bool Grayscale { get { return info.Bool5; } set { info.Bool5 = value; } }
        public bool TransparentBackground { get { return info.Bool6; } set { info.Bool6 = value; } }
        public bool Invert { get { return info.Bool7; } set { info.Bool7 = value; } }
        #endregion
        #region initialize
        /// <summary>
        /// The entries of each parameter array appear in the same order as the properties above
        /// read Int1..Int7 and Bool1..Bool7. The three tiling parameters are null for the plain
        /// vectorize effect, and the default background and foreground colours swap between the two
        /// effects.
        /// </summary>
        public override void Init()
        {
            info.Initialize(this.effectType,
                false, false, false,
                new IntParameter[] {
                    new IntParameter(LanguageItem.mnuVectorizeColorCount, 3, 2, MAX_COLORS, LanguageItem.mnuVectorizeColorCount_ToolTip,""),
                    new IntParameter(LanguageItem.mnuVectorizePolygonSize, 5, 1, 50, LanguageItem.mnuVectorizePolygonSize_ToolTip,"px",isOnline),
                    new IntParameter(LanguageItem.mnuVectorizeThreshold, LanguageItem.mnuThresholdBlackWhite,isOnline),
                    new IntParameter(LanguageItem.mnuVectorizeDegree, 8,0,16,LanguageItem.mnuContrast_ToolTip,""),
                    popart ? new IntParameter(LanguageItem.mnuVectorizeMultiplyWidth, 3, 1, MAX_POPART_SIZE, LanguageItem.mnuVectorize_MultiplyWidth_ToolTip, "") : null,
                    popart ? new IntParameter(LanguageItem.mnuVectorizeMultiplyHeight, 3, 1, MAX_POPART_SIZE, LanguageItem.mnuVectorize_MultiplyHeight_ToolTip, "") : null,
                    popart ? new IntParameter(LanguageItem.mnuVectorizeSpacing, 3, 0, 25, LanguageItem.mnuVectorize_Spacing_ToolTip, "%") : null },
                new BoolParameter[] {
                    new BoolParameter(LanguageItem.mnuVectorizeCurve, true, LanguageItem.mnuVectorizeCurve_ToolTip),
                    new BoolParameter(LanguageItem.mnuVectorizeFindCircles, false, LanguageItem.mnuVectorizeFindCircles_ToolTip,popart),
                    new BoolParameter(LanguageItem.mnuVectorizeFindRectangles, false, LanguageItem.mnuVectorizeFindRectangles_ToolTip,popart),
                    new BoolParameter(LanguageItem.mnuPopArtColors, true, LanguageItem.mnuPopArtColors_ToolTip, popart),
                    new BoolParameter(LanguageItem.mnuVectorizeGrayscale, false, LanguageItem.mnuVectorizeGrayscale_ToolTip),
                    new BoolParameter(LanguageItem.mnuVectorizeTransparentBackground, false, LanguageItem.mnuVectorizeTransparentBackground_ToolTip,popart),
                    new BoolParameter(LanguageItem.mnuVectorizeInvert, false, LanguageItem.mnuVectorizeInvert_ToolTip) },
                new ColorParameter[] {
                    new ColorParameter(LanguageItem.mnuBackColor, popart? Color.White : Color.Black, LanguageItem.mnuBackColor_ToolTip, true),
                    new ColorParameter(LanguageItem.mnuColor, popart? Color.Black : Color.White, LanguageItem.mnuColor_ToolTip, true)},
                null);
            if (popart)
            {
                info.filterPar[0] = new FilterParameter(LanguageItem.mnuPopArt_FilterPar1_1, LanguageItem.mnuPopArt_FilterPar1_1_ToolTip);
                info.filterPar[1] = new FilterParameter(LanguageItem.mnuPopArt_FilterPar1_2, LanguageItem.mnuPopArt_FilterPar1_2_ToolTip);
                info.filterPar[2] = new FilterParameter(LanguageItem.mnuPopArt_FilterPar1_3, LanguageItem.mnuPopArt_FilterPar1_3_ToolTip);
                info.filterPar[3] = new FilterParameter(LanguageItem.mnuPopArt_FilterPar1_4, LanguageItem.mnuPopArt_FilterPar1_4_ToolTip);
                info.filterPar[4] = new FilterParameter(LanguageItem.mnuPopArt_FilterPar1_5, LanguageItem.mnuPopArt_FilterPar1_5_ToolTip);
            }
            // Index 3 is the fourth int parameter, the contrast one.
            info.intPar[3].SetGradient(Color.White, Color.Black);

            customPalette.Clear();
            popartPalette.Clear();
            for (int i = 0; i < MAX_POPART_SIZE; i++)
                for (int j = 0; j < MAX_POPART_SIZE; j++)
                    include[i, j] = true;


            // The pop-art colour source must be opened here, before PopartColorList first reads
            // palette 0 from it.
            myPaletteList.OpenPopArtColors();

            info.ExportAsLayers = true;
            info.ExportAsSVG = true;

        }
        #endregion
        #region set XML
        /// <summary>
        /// The same code both writes and reads: each XML.SetColors and XML.SetBools call takes the
        /// save flag. The lists passed in are the ones that get saved or filled.
        /// </summary>
        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            if (!save)
            {
                // When loading, the palettes are first refilled with ColorCount white entries, and
                // each tile gets its own copy. Every list then holds ColorCount entries before the
                // reads below.
                customPalette.Clear();
                popartPalette.Clear();
                for (int i = 0; i < ColorCount; i++)
                {
                    customPalette.Add(Color.White);
                    popartPalette.Add(Color.White);
                }

                if (popart)
                {
                    for (int i = 0; i < MAX_POPART_SIZE; i++)
                        for (int j = 0; j < MAX_POPART_SIZE; j++)
                            papal[i, j] = new List<Color>(popartPalette);
                }
            }

            XmlElement el = XML.GetElement(save, xmlDoc, xmlCustomData, "Colors");
            XML.SetColors(save, xmlDoc, el, "OriginalPalette", orgPalette);
            // Whatever count comes back from loading becomes initialColorCount; a non-zero value
            // keeps the palette getter from replacing the loaded colours.
            initialColorCount = XML.SetColors(save, xmlDoc, el, "Palette", customPalette);
            XML.SetColors(save, xmlDoc, el, "PopArtPalette", popartPalette);
            if (popart)
            {
                XML.SetBools(save, xmlDoc, el, "IncludedPalettes", include, true);
                el = XML.GetElement(save, xmlDoc, xmlCustomData, "PopArtPalettes");
                for (int i = 0; i < MAX_POPART_SIZE; i++)
                {
                    for (int j = 0; j < MAX_POPART_SIZE; j++)
                    {
                        if (papal[i, j] != null)
                        {
                            // From the eleventh column or row on, "_" follows each index, as column 1 row
                            // 12 and column 11 row 2 would otherwise share a name; tiles within the first
                            // ten columns and rows keep the names that earlier files used.
                            int count = XML.SetColors(save, xmlDoc, el, String.Format(i < 10 && j < 10 ? "PopArtPalette{0}{1}" : "PopArtPalette{0}_{1}_", i, j), papal[i, j]);
                            // Tile (0,0) stands for the whole grid: its loaded count decides
                            // whether GetPopArtPalettes later starts afresh.
                            if (i == 0 && j == 0) initialPopArtColorCount = count;
                        }
                    }
                }
            }


        }
        #endregion
        #region Misc
        public override IFilter Clone()
        {
            return Clone(new Vectorize(this.effectType));
        }
        public override void Dispose()
        {
            // The layer bitmaps belong to this filter, so they are disposed before the base class
            // is disposed.
            ClearLayerInfo();
            base.Dispose();
        }
        #endregion
        #endregion

        #region fields
        /// <summary>
        /// Its Min value is overwritten with Threshold on every two-colour run in Step1.
        /// </summary>
        Threshold threshold = new Threshold(128, Color.Black, Color.White);
        ReduceColors reduceColors = new ReduceColors();
        Median median = new Median();
        Despeckle2 despeckle2 = new Despeckle2();
        LayerBackGround layerBackGround = new LayerBackGround();
        #endregion
        #region constructor
        public Vectorize(EffectType effectType)
            : base()
        {
            // effectType must be set before Init, because Init reads popart to choose its
            // parameters, defaults and filter labels.
            this.effectType = effectType;
            Init();
        }
        #endregion

        #region RandomValues
        public override void RandomValues()
        {
            // Ranges follow from Next(n), which returns 0..n-1: polygon size 4..8, 2..4 colours,
            // and a square grid of 2..8 tiles per side.
            PolygonSize = 4 + rand.Next(5);
            ColorCount = 2 + rand.Next(3);
            MultiplyWidth = 2 + rand.Next(7);
            MultiplyHeight = MultiplyWidth;
            Spacing = Utility.Rand(rand, 100) > 50 ? 3 : 0;
            RandomColors();
            Curve = Utility.Rand(rand, 100) > 25 ? true : false;
            Grayscale = Utility.Rand(rand, 100) > 90 ? true : false;
            TransparentBackground = false;
            Invert = Utility.Rand(rand, 100) > 75 ? true : false;
        }
        /// <summary>
        /// Besides the base colours, this switches pop-art colours on, turns grayscale off, gives
        /// pop-art a white background and calls SetPalette with refresh set, so every palette is
        /// drawn again.
        /// </summary>
        public override void RandomColors()
        {
            base.RandomColors();
            Grayscale = false;
            PopArtColors = true;
            if (popart) info.Color1 = Color.White;
            SetPalette(true, true);
        }
        #endregion
        #region ScaleBitmap
        /// <summary>
        /// Images up to 1200x900 pixels (1,080,000) are only cloned. Larger ones shrink to that
        /// area and sfactor records the ratio. An exact 4:3 landscape goes to 1200x900 and an exact
        /// 3:4 portrait to 900x1200. Any other shape keeps its aspect: for 3000x2000, sfactor =
        /// sqrt(6,000,000 / 1,080,000) ≈ 2.357, giving 1272x848 after truncation.
        /// </summary>
        private Bitmap ScaleBitmap(Bitmap srcImg)
        {
            int NEWWIDTH = 1200;
            int NEWHEIGHT = 900;
            int orglength = NEWWIDTH * NEWHEIGHT;
            if (srcImg.Width * srcImg.Height <= orglength)
            {
                scaled = false;
                sfactor = 1;
                return (Bitmap)srcImg.Clone();
            }
            scaled = true;
            if (srcImg.Width * 3 == srcImg.Height * 4)
            {
                sfactor = (float)srcImg.Width / (float)NEWWIDTH;
                return new Resize(NEWWIDTH, NEWHEIGHT, System.Drawing.Drawing2D.InterpolationMode.Bilinear).Apply(srcImg);
            }
            if (srcImg.Width * 4 == srcImg.Height * 3)
            {
                sfactor = (float)srcImg.Width / (float)NEWHEIGHT;
                return new Resize(NEWHEIGHT, NEWWIDTH, System.Drawing.Drawing2D.InterpolationMode.Bilinear).Apply(srcImg);
            }
            sfactor = (float)Math.Sqrt((double)(srcImg.Width * srcImg.Height) / (double)orglength);
            return new Resize((int)(srcImg.Width / sfactor), (int)(srcImg.Height / sfactor), System.Drawing.Drawing2D.InterpolationMode.Bilinear).Apply(srcImg);
        }
        #endregion
        #region StepCount
        /// <summary>
        /// Tells the step methods how much work to redo. It returns 3 when neither key is cached
        /// (run everything), 2 when only the colour segments for the current key are cached (skip
        /// Step2), and -1 when the finished polygons for the current key are cached (Step3 only
        /// restores them).
        /// </summary>
        public int StepCount
        {
            get
            {
                if (!segmentCache.ContainsKey(this.KeyColorCount) &&
                    !segmentCache.ContainsKey(this.KeyPolygonSize))
                    return 3;
                if (segmentCache.ContainsKey(this.KeyColorCount) &&
                    !segmentCache.ContainsKey(this.KeyPolygonSize))
                    return 2;
                if (segmentCache.ContainsKey(this.KeyPolygonSize))
                    return -1;
                return -1;
            }
        }
        #endregion
        #region key handling
        /// <summary>
        /// The key holds only the settings that change the colour reduction. The threshold matters
        /// only for two colours and the contrast only for three or four: ColorCount 2 with
        /// Threshold 128 gives "2|128", 3 with Contrast 8 gives "3|8", and 6 gives "6".
        /// </summary>
        string KeyColorCount
        {
            get
            {
                int n = this.ColorCount;
                string key = n.ToString();
                if (n == 2)
                    key = key + "|" + this.Threshold.ToString();
                if (n == 3 || n == 4)
                    key = key + "|" + this.Contrast.ToString();
                return key;
            }
        }
        /// <summary>
        /// Adds the thinning settings to the colour key, for example "5|False|False|3|8", so any
        /// change to the colour settings also misses this cache.
        /// </summary>
        string KeyPolygonSize
        {
            get
            {
                return this.PolygonSize
                    + "|" + this.FindCircles
                    + "|" + this.FindRectangles
                    + "|" + this.KeyColorCount;
            }
        }
        #endregion
        #region Apply
        /// <summary>
        /// Runs the steps in order: Step1's reduced image feeds Step2 and is then disposed. Step3
        /// and Step4 use only the segments, so they take the source image. A count of -1 makes
        /// Step2 segment the whole image in one call.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap img;

            using (img = this.Step1_ColorImage(srcImg))
            {
                bool finished;
                if (img != null)
                    using (this.Step2_ColorSegments(img, -1, out finished)) { }
            }
            this.Step3_Polygons(srcImg);
            Bitmap bm = Step4_DrawPolygons(srcImg);
            return bm;
        }
        #endregion Apply

        #region Step1
        /// <summary>
        /// Builds the colour-reduced working image that Step2 segments, and sets width, height and
        /// orgPalette. It returns null when Step2 has nothing to do, because the segments are
        /// already cached.
        /// </summary>
        public Bitmap Step1_ColorImage(Bitmap srcImg)
        {
            // Clearing junctions here makes Step3 rebuild the corner grid for whatever segments
            // this run produces or restores.
            junctions = null;
            segments.Clear();
            if (this.StepCount < 2) return null;
            // The raw colour segments are cached, so they are copied back with their palette, and
            // the reduced image is not needed.
            if (this.StepCount == 2)
            {
                this.segments = CopySegments(segmentCache[this.KeyColorCount]);
                this.orgPalette = new List<Color>(paletteCache[this.KeyColorCount]);
                // The value is unused; reading the palette property starts it off, since the
                // getter derives customPalette and popartPalette the first time orgPalette has
                // colours.
                List<Color> p = this.palette;
                if (popart) GetPopArtPalettes(false);
                return null;
            }
            Bitmap bm;
            using (Bitmap img = ScaleBitmap(srcImg))
            {
                this.width = img.Width;
                this.height = img.Height;
                Bitmap bm1 = null;

                Color[] colorPalette = null;
                // Two colours use a plain threshold with a fixed black and white palette. Three or
                // four use a poster filter followed by a colour remap. Any other count uses
                // general colour reduction.
                if (ColorCount == 2)
                {
                    threshold.Min = Threshold;
                    bm1 = threshold.Apply(img);
                    colorPalette = new Color[] { Color.FromArgb(0, 0, 0), Color.FromArgb(255, 255, 255) };
                }
                else if (ColorCount == 3 || ColorCount == 4)
                {
                    Poster poster = new Poster((ColorCount == 3 ?
                        BasicWarhol.FILTER_CHE : BasicWarhol.FILTER_MARILYN), Contrast);
                    bm1 = poster.Apply(img);
                    // The palette is taken from the scaled image and padded to ColorCount by
                    // repeating its last colour. With 4 colours wanted and only A and B found, it
                    // becomes A, B, B, B.
                    colorPalette = MyPalette.GetPallette(img, ColorCount);
                    if (colorPalette.Length < ColorCount)
                    {
                        Color[] newList = new Color[ColorCount];
                        for (int i = 0; i < colorPalette.Length; i++)
                            newList[i] = (Color)colorPalette[i];
                        for (int i = colorPalette.Length; i < ColorCount; i++)
                            newList[i] = (Color)colorPalette[colorPalette.Length - 1];
                        colorPalette = newList;
                    }
                    using (System.Drawing.Imaging.ImageAttributes imageattributes = new System.Drawing.Imaging.ImageAttributes())
                    {
                        // Entry j maps one of the fixed colours in this table (black, red, white
                        // for three; black, red, yellow, white for four) to palette colour j.
                        // Step2 can then match each pixel exactly against orgPalette.
                        System.Drawing.Imaging.ColorMap[] colorMap = new System.Drawing.Imaging.ColorMap[ColorCount];
                        for (int j = 0; j < ColorCount; j++)
                        {
                            colorMap[j] = new System.Drawing.Imaging.ColorMap();
                            colorMap[j].NewColor = colorPalette[j];
                        }
                        if (ColorCount == 3)
                        {
                            colorMap[0].OldColor = System.Drawing.Color.FromArgb(0, 0, 0);
                            colorMap[1].OldColor = System.Drawing.Color.FromArgb(255, 0, 0);
                            colorMap[2].OldColor = System.Drawing.Color.FromArgb(255, 255, 255);
                        }
                        else
                        {
                            colorMap[0].OldColor = System.Drawing.Color.FromArgb(0, 0, 0);
                            colorMap[1].OldColor = System.Drawing.Color.FromArgb(255, 0, 0);
                            colorMap[2].OldColor = System.Drawing.Color.FromArgb(255, 255, 0);
                            colorMap[3].OldColor = System.Drawing.Color.FromArgb(255, 255, 255);
                        }
                        imageattributes.SetRemapTable(colorMap);
                        // The bitmap is drawn onto itself through the remap table, which recolours
                        // it in place.
                        using (Graphics g = Graphics.FromImage(bm1))
                            g.DrawImage(bm1,
                                new System.Drawing.Rectangle(0, 0, bm1.Width, bm1.Height),
                                0, 0, bm1.Width, bm1.Height,
                                System.Drawing.GraphicsUnit.Pixel,
                                imageattributes);
                    }
                }
                else
                {
                    // Here the reducer picks the colours itself; its palette becomes orgPalette
                    // unless it is null, in which case the previous orgPalette is kept.
                    reduceColors.info.Int1 = ColorCount;
                    bm1 = reduceColors.Apply(img);
                    colorPalette = reduceColors.palette;
                }

                if (colorPalette != null)
                    orgPalette = new List<Color>(colorPalette);
                List<Color> p = this.palette;
                if (popart) GetPopArtPalettes(false);

                // Four passes of Despeckle2 run before segmentation; each takes bm1 by reference,
                // so the bitmap may be replaced.
                despeckle2.Apply(ref bm1);
                despeckle2.Apply(ref bm1);
                despeckle2.Apply(ref bm1);
                despeckle2.Apply(ref bm1);

                bm = bm1;
            }
            return bm;
        }
        #endregion Step1

        #region Step2
        /// <summary>
        /// Flood-fills the reduced image into segments and returns a preview. A count of -1 does it
        /// all in one call. A count of 0 or more stops once the running total reaches count * (50 +
        /// count) segments, which is 51 for 1 and 104 for 2, and reports finished = false. Calls
        /// then continue from the same done grid and segment list.
        /// </summary>
        public Bitmap Step2_ColorSegments(Bitmap srcImg, int count, out bool finished)
        {
            if (this.StepCount < 3)
            {
                finished = true;
                return null;
            }

            finished = true;
            if (srcImg != null)
            {
                // The done grid is reset only for a full run or for the first incremental call
                // (count 1); later calls rely on it to pick up where the last one stopped.
                if (count < 0 || count == 1) done = new bool[width, height];
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (!done[x, y])
                        {
                            List<int> px, py;
                            // MagicWand returns the region's outline as corner points in p and its
                            // filled pixels in px and py; only the pixels are used to mark done.
                            List<Point> p = (new MagicWand()).ApplyVectorize(srcImg,
                                new Point(x, y),
                                out px, out py);

                            #region Remove edge points
                            // Runs of points along the image border are marked as (-1,-1), and the
                            // list is compacted only when something was marked.
                            bool changed = RemoveEdges(p);
                            if (changed) p = ToListNotNegative(p);
                            // A closing copy of the start point is dropped, because later loops
                            // wrap back to index 0 themselves.
                            if (p[0] == p[p.Count - 1]) p.RemoveAt(p.Count - 1);
                            #endregion
                            #region Get Color
                            // The colour index is the first orgPalette entry with the same RGB as
                            // the seed pixel; a pixel that matches none falls back to index 0.
                            int c = 0;
                            Color cl = srcImg.GetPixel(x, y);
                            for (int j = 0; j < orgPalette.Count; j++)
                            {
                                Color cl2 = (Color)orgPalette[j];
                                if (cl.R == cl2.R && cl.G == cl2.G && cl.B == cl2.B)
                                {
                                    c = j;
                                    break;
                                }
                            }
                            #endregion
                            segments.Add(new Segment(p, c));
                            for (int j = 0; j < px.Count; j++) done[(int)px[j], (int)py[j]] = true;
                            // The check runs after each added segment, so an incremental call
                            // returns exactly when the total hits the target and not after the
                            // loops finish.
                            if (count >= 0 && segments.Count == count * (50 + count))
                            {
                                finished = false;
                                return GetPreviewImg(srcImg);
                            }
                        }
                    }
                }
            }
            return GetPreviewImg(srcImg);
        }
        #endregion Step2

        #region Step3
        /// <summary>
        /// Turns segments into drawable shapes. It first caches the raw segments under the colour
        /// key, then finds junctions and neighbours, drops specks, optionally finds circles and
        /// corners, thins the outlines and builds the polygons. The result is cached under the
        /// polygon key.
        /// </summary>
        public void Step3_Polygons(Bitmap srcImg)
        {
            // With StepCount -1 the finished shapes for the current key are restored and nothing
            // else runs.
            if (this.StepCount < 2)
            {
                this.segments = CopySegments(segmentCache[this.KeyPolygonSize]);
                this.orgPalette = new List<Color>(this.paletteCache[this.KeyPolygonSize]);
                return;
            }
            // Stored before any thinning, so a later run with a different polygon size can restart
            // from the untouched outlines.
            segmentCache[this.KeyColorCount] = CopySegments(segments);
            paletteCache[this.KeyColorCount] = new List<Color>(orgPalette);

            #region Junctions
            if (junctions == null)
            {
                // Every outline corner is tallied with the indices of the segments that list it.
                // The working image has width x height pixels, so corner coordinates run up to
                // width and height, hence the extra row and column.
                junctions = new bool[width + 1, height + 1];
                List<int>[,] points = new List<int>[width + 1, height + 1];
                for (int i = 0; i < segments.Count; i++)
                {
                    List<Point> p = segments[i].points;
                    for (int j = 0; j < p.Count; j++)
                    {
                        if (points[p[j].X, p[j].Y] == null)
                            points[p[j].X, p[j].Y] = new List<int>();
                        points[p[j].X, p[j].Y].Add(i);
                    }
                }
                // The four image corners always count as junctions, so thinning never cuts across
                // them.
                junctions[width, height] = junctions[width, 0] =
                    junctions[0, height] = junctions[0, 0] = true;
                for (int x = 0; x < width + 1; x++)
                {
                    for (int y = 0; y < height + 1; y++)
                    {
                        if (points[x, y] != null)
                        {
                            // A corner is a junction when more than two entries meet there, or
                            // when two meet on the image border, where the outside acts as a third
                            // region.
                            if (points[x, y].Count > 2 ||
                                (points[x, y].Count == 2 && (x == 0 || x == width || y == 0 || y == height)))
                                junctions[x, y] = true;
                        }
                    }
                }

                // Any segment that shares at least one corner with this one is added once to its
                // connections. Step3 uses these pairs to thin shared borders together.
                for (int i = 0; i < segments.Count; i++)
                {
                    Segment cur = segments[i];
                    List<Point> list = cur.points;
                    for (int j = 0; j < list.Count; j++)
                    {
                        List<int> pts = points[list[j].X, list[j].Y];
                        if (pts != null && pts.Count > 1)
                        {
                            for (int k = 0; k < pts.Count; k++)
                            {
                                int jx = (int)pts[k];
                                if (jx != i && !cur.connections.Contains(jx))
                                {
                                    cur.connections.Add(jx);
                                }
                            }
                        }
                    }
                }
                // An isolated segment (no neighbours) with at most 30 outline points is dropped
                // when its bounding box is tiny. The limit grows with the working area. Up to
                // 160,000 pixels the box product must be at most 2; up to 480,000 a span of 1 or a
                // product of at most 4 is dropped; above that a span of 1 or a product of at most
                // 9. A 3x3 box is dropped only on the largest images.
                for (int i = 0; i < segments.Count; i++)
                {
                    Segment cur = segments[i];
                    if (cur.connections.Count == 0 && cur.points.Count <= 30)
                    {
                        int left, right, top, bottom;
                        left = top = Int32.MaxValue;
                        right = bottom = Int32.MinValue;
                        for (int j = 0; j < cur.points.Count; j++)
                        {
                            int x = (int)cur.points[j].X;
                            int y = (int)cur.points[j].Y;
                            if (x < left) left = x;
                            if (x > right) right = x;
                            if (y < top) top = y;
                            if (y > bottom) bottom = y;
                        }
                        int tmpsize = width * height;
                        if (tmpsize <= 160000)
                            cur.removed = ((right - left) * (bottom - top) <= 2);
                        else if (tmpsize <= 480000)
                            cur.removed = ((right - left) == 1 ||
                                (bottom - top) == 1 || ((right - left) * (bottom - top) <= 4));
                        else
                            cur.removed = ((right - left) == 1 ||
                                (bottom - top) == 1 || ((right - left) * (bottom - top) <= 9));
                    }
                }
                // FindCircle sets circle to true itself on success, so this loop only clears the
                // flag for segments that fail the test.
                if (FindCircles)
                {
                    for (int i = 0; i < segments.Count; i++)
                        if (!segments[i].removed && !FindCircle(i)) segments[i].circle = false;
                }
                else
                {
                    for (int i = 0; i < segments.Count; i++)
                        segments[i].circle = false;
                }
            }
            #endregion

            #region Remove points
            // PolygonSize 1 keeps the most detail. Only straight runs and single diagonal steps
            // are removed, with no staircase smoothing and no distance thinning.
            if (PolygonSize == 1)
            {
                for (int i = 0; i < segments.Count; i++)
                    if (!segments[i].removed)
                    {
                        Segment cur = segments[i];
                        if (!cur.circle)
                        {
                            RemoveIntermediatePoints(cur.points, null, false);
                            cur.points = ToListNotNegative(cur.points);
                        }
                    }
            }
            else
            {
                // Points marked in this grid survive every later thinning pass; FindCornerPoints
                // seeds it with right-angle corners when FindRectangles is on.
                bool[,] doNotRemove = new bool[width + 1, height + 1];
                if (FindRectangles)
                    for (int i = 0; i < segments.Count; i++)
                        if (!segments[i].removed && !segments[i].circle)
                            FindCornerPoints(segments[i].points, doNotRemove);
                // Each border shared by two live neighbours is thinned once for both lists
                // together, so they drop the same points and the two outlines still meet without
                // gaps.
                for (int i = 0; i < segments.Count; i++)
                    if (!segments[i].removed)
                    {
                        Segment cur = segments[i];
                        if (!cur.circle && cur.connections.Count > 0)
                        {
                            for (int j = 0; j < cur.connections.Count; j++)
                            {
                                int ix = (int)cur.connections[j];
                                if (!segments[ix].removed)
                                {
                                    int di = DistanceInPixels(i, ix);
                                    if (RemovePoints(cur.points, segments[ix].points, di, doNotRemove))
                                    {
                                        cur.points = ToListNotNegative(cur.points);
                                        segments[ix].points = ToListNotNegative(segments[ix].points);
                                    }

                                }
                            }
                        }
                    }
                // After the shared borders, each outline is thinned on its own. Two passes remove
                // straight and stair-step points, then a distance pass keeps points about
                // DistanceInPixels apart. Points that earlier passes marked in doNotRemove stay.
                for (int i = 0; i < segments.Count; i++)
                    if (!segments[i].removed)
                    {
                        Segment cur = segments[i];
                        if (!cur.circle)
                        {
                            int di = DistanceInPixels(i, i);
                            List<Point> pts = cur.points;
                            bool changed1;

                            changed1 = RemoveIntermediatePoints(pts, doNotRemove);
                            if (changed1)
                            {
                                pts = ToListNotNegative(pts);
                                changed1 = RemoveIntermediatePoints(pts, doNotRemove);
                                if (changed1) pts = ToListNotNegative(pts);
                            }

                            changed1 = RemovePoints(pts, di, doNotRemove);
                            if (changed1) pts = ToListNotNegative(pts);
                            cur.points = pts;
                        }
                    }
            }
            #endregion

            // GetPolygons works on the thinned points, and the result is cached under the polygon
            // key for later runs with the same settings.
            GetPolygons();

            segmentCache[this.KeyPolygonSize] = CopySegments(segments);
            paletteCache[this.KeyPolygonSize] = new List<Color>(orgPalette);
        }
        #endregion Step3

        #region Step4
        public Bitmap Step4_DrawPolygons(Bitmap srcImg)
        {
            return DrawPolygons(srcImg);
        }
        #endregion

        #region GetPolygons
        /// <summary>
        /// Converts each live segment into what the drawing code uses, from the first 5000 segments
        /// only. A circle gets a scaled centre and radius. Anything else gets a PointF polygon, or
        /// null when fewer than 3 points remain, plus a scaled copy. With Curve, a polygon touching
        /// the image border also gets a curve path whose border edges stay straight.
        /// </summary>
        private void GetPolygons()
        {
            int count = Math.Min(segments.Count, 5000);

            for (int i = 0; i < count; i++)
                if (!segments[i].removed)
                {
                    Segment cur = segments[i];
                    if (cur.circle)
                    {
                        cur.polygon = null;
                        if (scaled)
                        {
                            cur.sradius = sfactor * cur.radius;
                            cur.scenter = new PointF(sfactor * cur.center.X, sfactor * cur.center.Y);
                        }
                        else
                        {
                            cur.sradius = cur.radius;
                            cur.scenter = cur.center;
                        }
                    }
                    else
                    {
                        bool partialpolygon = false;
                        List<Point> p = cur.points;
                        List<PointF> pf = new List<PointF>();
                        // Points marked (-1,-1) are skipped. A point on any image edge marks the
                        // polygon as partial, which decides below whether a curve path is built.
                        for (int j = 0; j < p.Count; j++)
                        {
                            if (p[j].X >= 0 && p[j].Y >= 0)
                            {
                                pf.Add(new PointF((float)p[j].X, (float)p[j].Y));
                                if (p[j].X == 0 || p[j].Y == 0 || p[j].X == width || p[j].Y == height)
                                    partialpolygon = true;
                            }
                        }
                        PointF[] pfa = pf.ToArray();
                        // With fewer than 3 points nothing can be filled; both polygon fields are
                        // null and the segment is drawn only if it is a circle.
                        if (pfa.Length < 3)
                        {
                            cur.polygon = null;
                            cur.spolygon = null;
                        }
                        else
                        {
                            cur.polygon = pfa;
                            if (scaled)
                            {
                                cur.spolygon = new PointF[cur.polygon.Length];
                                for (int k = 0; k < cur.polygon.Length; k++)
                                    cur.spolygon[k] = new PointF(sfactor * cur.polygon[k].X, sfactor * cur.polygon[k].Y);
                            }
                            else
                            {
                                cur.spolygon = cur.polygon;
                            }

                            if (partialpolygon && Curve)
                            {
                                using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    // AddClosedCurve turns the points into Bézier segments.
                                    // PathPoints holds a start point followed by three points per
                                    // segment, so k, k+1, k+2 and k+3 describe one curve piece.
                                    gp.AddClosedCurve(pfa);
                                    PointF[] accpoints = gp.PathPoints;
                                    byte[] accpath = gp.PathTypes;

                                    System.Drawing.Drawing2D.GraphicsPath gp2 = new System.Drawing.Drawing2D.GraphicsPath();
                                    {
                                        // A piece whose start or end lies on the image border
                                        // becomes a straight line, and every other piece keeps its
                                        // Bézier shape. For example, a piece from (0,40) to (0,55)
                                        // stays a straight edge along the left border.
                                        for (int k = 0; k + 3 < accpoints.Length; k += 3)
                                        {
                                            if (accpoints[k].X == 0 || accpoints[k].Y == 0 || accpoints[k].X == width || accpoints[k].Y == height ||
                                                accpoints[k + 3].X == 0 || accpoints[k + 3].Y == 0 || accpoints[k + 3].X == width || accpoints[k + 3].Y == height)
                                                gp2.AddLine(accpoints[k], accpoints[k + 3]);
                                            else
                                                gp2.AddBezier(accpoints[k],
                                                    accpoints[k + 1], accpoints[k + 2], accpoints[k + 3]);
                                        }
                                        gp2.CloseFigure();
                                        cur.graphicsPath = gp2;
                                        // Shapes were built at working size; the scaled copy is
                                        // the path multiplied by sfactor in both axes, which
                                        // brings it back to source size for drawing and export.
                                        if (scaled)
                                        {
                                            cur.sgraphicsPath = (System.Drawing.Drawing2D.GraphicsPath)cur.graphicsPath.Clone();
                                            using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                                            {
                                                m.Scale(sfactor, sfactor);
                                                cur.sgraphicsPath.Transform(m);
                                            }
                                        }
                                        else
                                        {
                                            cur.sgraphicsPath = cur.graphicsPath;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
        }
        #endregion

        #region Misc
        /// <summary>
        /// The cache and the working list each get their own Segment objects, built through
        /// Segment's copy constructor.
        /// </summary>
        List<Segment> CopySegments(List<Segment> orgSegments)
        {
            List<Segment> res = new List<Segment>();
            for (int i = 0; i < orgSegments.Count; i++)
            {
                res.Add(new Segment(orgSegments[i]));
            }
            return res;
        }
        #endregion

        #region DrawPolygons
        /// <summary>
        /// Returns null when pop-art colours are off, when building a thumbnail, or when no tile is
        /// excluded; callers then use the palette of the tile's own cell. Otherwise it lists the
        /// included tiles row by row, as (column, row) points, for the caller to cycle through.
        /// </summary>
        private List<Point> GetIncludedPalettes(bool isThumb)
        {
            List<Point> l = null;
            if (PopArtColors && !isThumb)
            {
                bool somesetexcluded = false;
                for (int i = 0; i < MAX_POPART_SIZE; i++)
                {
                    if (somesetexcluded) break;
                    for (int j = 0; j < MAX_POPART_SIZE; j++)
                        if (!include[j, i])
                        {
                            somesetexcluded = true;
                            break;
                        }
                }
                if (somesetexcluded)
                {
                    l = new List<Point>();
                    for (int i = 0; i < MAX_POPART_SIZE; i++)
                        for (int j = 0; j < MAX_POPART_SIZE; j++)
                        {
                            if (include[j, i]) l.Add(new Point(j, i));
                        }
                }
            }
            return l;
        }
        /// <summary>
        /// Paints the final image at source size. The plain effect draws the shapes once on a
        /// background colour. Pop-art draws one copy per tile, each with its own palette, spaced by
        /// GetSpace. When layers are exported outside preview, tiles become separate layers instead
        /// of being painted onto the canvas.
        /// </summary>
        public Bitmap DrawPolygons(Bitmap srcImg, bool isThumb = false, int language = 0)
        {
            Bitmap bm = null;
            if (!popart)
            {
                bm = MyImage.NewImage(srcImg, transparent || Invert ? info.Color1 : info.Color2);
                DrawPolygons(bm, 0, 0, srcImg.Width, srcImg.Height, this.palette);
            }
            else
            {
                List<Point> pl = GetIncludedPalettes(isThumb);

                int counter = 0;
                float space = isThumb ? 0 : GetSpace();
                bool popartresized = false;
                // MaxImageSize gives the size of each tile and sets popartresized when tiles must
                // be smaller than the source, in which case each tile is drawn full size and then
                // shrunk.
                Size newsize = Utility.MaxImageSize(
                    srcImg.Width, srcImg.Height, MultiplyWidth, MultiplyHeight, out popartresized);
                // Canvas = tiles plus a gap before, between and after them. Three 400-pixel tiles
                // with a 12-pixel gap give 3*400 + 4*12 = 1248 pixels.
                bm = MyImage.NewImage(srcImg,
                    (int)(MultiplyWidth * newsize.Width + (MultiplyWidth + 1) * space),
                    (int)(MultiplyHeight * newsize.Height + (MultiplyHeight + 1) * space),
                    info.Color1);
                Resize resize = new Resize(newsize, System.Drawing.Drawing2D.InterpolationMode.Bicubic);

                // Before a layered export, the old layers are disposed, and a copy of the empty
                // canvas is kept in bgImg.
                if (exportLayers && !isPreview)
                {
                    ClearLayerInfo();
                    Utility.DisposeImage(ref bgImg);
                    bgImg = (Bitmap)bm.Clone();
                }

                for (int j = 0; j < MultiplyHeight; j++)
                {
                    for (int i = 0; i < MultiplyWidth; i++)
                    {
                        // Thumbnails always use the tile's own palette and ignore exclusions; full
                        // renders start from orgPalette, which stays in use when pop-art colours
                        // are off or every tile is excluded.
                        List<Color> curPalette = isThumb ? papal[i, j] : this.orgPalette;
                        if (PopArtColors && !isThumb)
                        {
                            if (pl != null)
                            {
                                if (pl.Count > 0)
                                {
                                    // When the width is a multiple of the number of included
                                    // palettes, each row restarts the rotation at j % 2, so rows
                                    // alternate. With 4 columns and palettes A and B, row 0 gets A
                                    // B A B and row 1 gets B A B A. Without the restart, both rows
                                    // would read A B A B.
                                    if (i == 0 && MultiplyWidth > 1 && MultiplyWidth % pl.Count == 0) counter = j % 2;
                                    if (counter >= pl.Count) counter = 0;
                                    curPalette = papal[pl[counter].X, pl[counter].Y];
                                    counter++;
                                }
                            }
                            else
                            {
                                curPalette = papal[i,j];
                            }
                        }
                        // Shrunk tiles are drawn at source size on their own bitmap and then
                        // resized. The result is either kept as a layer at the tile offset or
                        // copied onto the canvas, and the scratch bitmap is disposed in both
                        // cases.
                        if (popartresized)
                        {
                            Bitmap bm2;
                            bm2 = MyImage.NewImage(srcImg, info.Color1);
                            {
                                DrawPolygons(bm2, 0, 0, srcImg.Width,
                                    srcImg.Height, curPalette,
                                    isThumb);
                                if (exportLayers && !isPreview)
                                {
                                    layerInfo.Add(
                                        new LayerInfo(resize.Apply(bm2),
                                        LP.Text(language, LanguageItem.mnuLayer) + "_" + (i + 1) + "_" + (j + 1),
                                        (int)(i * (newsize.Width + space) + space),
                                        (int)(j * (newsize.Height + space) + space), 0, 100));
                                }
                                else
                                {
                                    using (Bitmap res = resize.Apply(bm2))
                                    {
                                        using (Graphics g = Graphics.FromImage(bm))
                                        {
                                            g.DrawImageUnscaled(res,
                                                (int)(i * (newsize.Width + space) + space),
                                                (int)(j * (newsize.Height + space) + space));
                                        }
                                    }
                                }
                                bm2.Dispose();
                            }
                        }
                        else if (exportLayers && !isPreview)
                        {
                            // The bitmap goes into the layer list, which from then on owns it, so
                            // it is not disposed here.
                            Bitmap bm2 = MyImage.NewImage(srcImg, info.Color1);
                            {
                                DrawPolygons(bm2, 0, 0, srcImg.Width,
                                    srcImg.Height, curPalette,
                                    isThumb);
                                layerInfo.Add(
                                    new LayerInfo(bm2,
                                    LP.Text(language, LanguageItem.mnuLayer) + "_" + (i + 1) + "_" + (j + 1),
                                    (int)(i * (srcImg.Width + space) + space),
                                    (int)(j * (srcImg.Height + space) + space), 0, 100));
                            }
                        }
                        else
                        {
                            // Full-size tiles are drawn straight onto the canvas; the private
                            // overload clips to the tile and shifts the origin to its offset.
                            DrawPolygons(bm, (int)(i * (srcImg.Width + space) + space),
                              (int)(j * (srcImg.Height + space) + space), srcImg.Width, srcImg.Height, curPalette,
                              isThumb);
                        }
                    }
                }
            }
            return bm;
        }

        /// <summary>
        /// Draws every live segment into the rectangle (x, y, w, h) of the bitmap. Anti-aliasing is
        /// on, and the origin is moved so the stored shape coordinates start at the rectangle's
        /// corner. Any exception is reported through ErrorBoxDev, so a failed tile leaves whatever
        /// was already drawn.
        /// </summary>
        private void DrawPolygons(Bitmap srcImg, int x, int y, int w, int h, List<Color> curPalette, bool isThumb = false)
        {
            try
            {
                using (Graphics gr = Graphics.FromImage(srcImg))
                {
                    gr.SetClip(new Rectangle(x, y, w, h));
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    if (x != 0 || y != 0) gr.TranslateTransform(x, y);
                    using (SolidBrush b = new SolidBrush(Color.White))
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black, 1.0f))
                    {
                        for (int i = 0; i < segments.Count; i++)
                            if (!segments[i].removed)
                            {
                                Segment cur = segments[i];
                                // Colour rules, first match wins. Transparent or
                                // threshold-background output uses pure black or white by index,
                                // swapped by Invert. Grayscale takes the orgPalette colour with
                                // saturation 0. Inverted two-colour output swaps palette entries 0
                                // and 1. Anything else takes palette[index % count].
                                if (transparent || isVectorThresholdBackground)
                                {
                                    if (Invert)
                                    {
                                        b.Color = pen.Color = (cur.color == 0 ? Color.White : Color.Black);
                                    }
                                    else
                                    {
                                        b.Color = pen.Color = (cur.color == 0) ? Color.Black : Color.White;
                                    }
                                }
                                else if (Grayscale && !isThumb)
                                {
                                    // Grayscale works from the reduced colours in orgPalette
                                    // rather than the tile palette, so all tiles come out the same
                                    // grey.
                                    Color cl = orgPalette[cur.color % orgPalette.Count];
                                    ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(cl);
                                    hsb.S = 0;
                                    cl = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb);
                                    b.Color = pen.Color = cl;
                                }
                                else if (Invert && ColorCount == 2)
                                {
                                    // Segment colour 0 gets entry 1 when the palette has one, and
                                    // every other colour gets entry 0.
                                    b.Color = pen.Color =
                                        (cur.color == 0 && curPalette.Count > 1) ? (Color)curPalette[1] : (Color)curPalette[0];
                                }
                                else
                                {
                                    b.Color = pen.Color = (Color)curPalette[cur.color % curPalette.Count];
                                }
                                // Each shape is filled and then stroked with a 1-pixel pen in the
                                // same colour. A curve path is used first, then a circle when
                                // there is no polygon, then the polygon as a closed curve or with
                                // straight edges.
                                if (cur.sgraphicsPath != null && Curve)
                                {
                                    gr.FillPath(b, cur.sgraphicsPath);
                                    gr.DrawPath(pen, cur.sgraphicsPath);
                                }
                                else if (cur.spolygon == null)
                                {
                                    if (cur.circle)
                                    {
                                        RectangleF rc = Utility.RectangleFromCenter(cur.scenter,
                                            cur.sradius);
                                        gr.FillEllipse(b, rc);
                                        gr.DrawEllipse(pen, rc);
                                    }
                                }
                                else
                                {
                                    if (Curve)
                                    {
                                        gr.FillClosedCurve(b, cur.spolygon);
                                        gr.DrawClosedCurve(pen, cur.spolygon);
                                    }
                                    else
                                    {
                                        gr.FillPolygon(b, cur.spolygon);
                                        gr.DrawPolygon(pen, cur.spolygon);
                                    }
                                }

                            }
                    }
                }
                // After drawing, one colour is made transparent. For other effect types it is the
                // background Color1, unless the threshold-background flag is set. For the two
                // vectorize effects it is palette entry 0, or entry 1 with Invert.
                if (transparent)
                {
                    if (effectType != EffectType.Vectorize && effectType != EffectType.Vectorize_popArt)
                    {
                        if (!isVectorThresholdBackground)
                        {
                            MyImage.MakeTransparent(srcImg, info.Color1);
                        }
                    }
                    else
                    {
                        MyImage.MakeTransparent(srcImg, (Invert ? this.palette[1] : this.palette[0]));
                    }

                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        #endregion DrawPolygons

        #region GetLayerInfo
        /// <summary>
        /// Disposes the bitmap of every layer before clearing the list, since the list owns those
        /// images.
        /// </summary>
        private void ClearLayerInfo()
        {
            try
            {
                for (int i = 0; i < layerInfo.Count; i++)
                {
                    if (layerInfo[i] != null)
                        Utility.DisposeImage(ref layerInfo[i].bm);
                }
                layerInfo.Clear();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
        /// <summary>
        /// The gap is Spacing percent of the average working side, scaled back to source pixels.
        /// For 1200x900 with Spacing 3: 2100 * 3 / 200 = 31.5, and 63 when sfactor is 2.
        /// </summary>
        public float GetSpace()
        {
            float space = 0;
            if (Spacing > 0)
            {
                space = (width + height) * Spacing / 200f;
                if (scaled) space *= sfactor;
            }
            return space;
        }
        /// <summary>
        /// Reports the output size from the working size and sfactor, resetting sfactor to 1 first
        /// when the image was not scaled. For example, three tiles 1200 wide with sfactor 2 and a
        /// gap of 63 give 3 * (2400 + 63) + 63 = 7452.
        /// </summary>
        public Size GetSize()
        {
            if (!scaled) sfactor = 1;
            if (popart)
            {
                float space = GetSpace();
                return new Size(
                    (int)(MultiplyWidth * (sfactor * width + space) + space),
                    (int)(MultiplyHeight * (sfactor * height + space) + space));
            }
            return  new Size((int)(sfactor * width), (int)(sfactor * height));
        }
        public override List<LayerInfo> GetLayerInfo(int language)
        {
            return this.GetLayerInfo(language, false);
        }
        /// <summary>
        /// For pop-art, layers are rebuilt here only for SVG, one group per tile. Otherwise the
        /// list that DrawPolygons filled during a layered export is returned as it is. The plain
        /// effect always rebuilds one group at the origin. On error null is returned instead of the
        /// list.
        /// </summary>
        public List<LayerInfo> GetLayerInfo(int language, bool isSVG)
        {
            try
            {
                if (popart)
                {
                    if (isSVG)
                    {
                        ClearLayerInfo();
                        // Tiles with no palette, or a palette shorter than ColorCount, get one
                        // first; existing tile palettes are kept.
                        GetPopArtPalettes(false);
                        List<Point> pl = GetIncludedPalettes(false);
                        int counter = 0;
                        float space = GetSpace();
                        int curr = 1;
                        for (int j = 0; j < MultiplyHeight; j++)
                        {
                            for (int i = 0; i < MultiplyWidth; i++)
                            {
                                List<Color> curPalette = orgPalette;
                                if (PopArtColors)
                                {
                                    if (pl != null)
                                    {
                                        if (pl.Count > 0)
                                        {
                                            // Same rotation as in DrawPolygons, so exported tiles
                                            // get the same palettes as the rendered image.
                                            if (i == 0 && MultiplyWidth > 1 && MultiplyWidth % pl.Count == 0) counter = j % 2;
                                            if (counter >= pl.Count) counter = 0;
                                            curPalette = papal[pl[counter].X, pl[counter].Y];
                                            counter++;
                                        }
                                    }
                                    else
                                    {
                                        curPalette = papal[i, j];
                                    }
                                }
                                // Offsets here use the full scaled tile size, sfactor * width plus
                                // the gap, rather than the resized tile size that DrawPolygons may
                                // use.
                                GetLayerInfo(language, (int)(i * (sfactor * width + space) + space), 
                                    (int)(j * (sfactor * height + space) + space), 
                                    curr++, curPalette,
                                    isSVG);
                            }
                        }
                    }
                }
                else
                {
                    ClearLayerInfo();
                    GetLayerInfo(language, 0, 0, 0, this.palette, isSVG);
                }
                return layerInfo;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return null;
        }
        /// <summary>
        /// Adds one vector layer per live segment, moved by (x, y). The count is the tile number
        /// used in layer names, and 0 means no tile part: tile 2's third shape is named with
        /// "_2_3", and a plain shape with "_3".
        /// </summary>
        private void GetLayerInfo(int language, int x, int y, int count, List<Color> curPalette, bool isSVG)
        {
            int counter = 1;
            bool binary = (ColorCount == 2 && TransparentBackground);
            for (int i = 0; i < segments.Count; i++)
                if (!segments[i].removed)
                {
                    if (!isSVG)
                    {
                        // Outside SVG the shared layer list is capped at 5000 entries in total
                        // across all tiles.
                        if (layerInfo.Count  >= 5000)
                        {
                            return;
                        }
                    }
                    Segment cur = segments[i];
                    // In two-colour transparent output, shapes of colour 1 are left out entirely
                    // and do not advance the layer counter.
                    if (binary && cur.color == 1) continue;
                    Color cl = (Color)curPalette[cur.color % curPalette.Count];
                    if (Grayscale)
                    {
                        cl = orgPalette[cur.color % orgPalette.Count];
                        ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(cl);
                        hsb.S = 0;
                        cl = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb);
                    }
                    string strlayer = "_" + (count > 0 ? count.ToString() + "_" : "") + counter.ToString();
                    if (cur.sgraphicsPath != null && this.Curve)
                    {
                        System.Drawing.Drawing2D.GraphicsPath gp = (System.Drawing.Drawing2D.GraphicsPath)cur.sgraphicsPath.Clone();
                        if (x > 0 || y > 0)
                        {
                            using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                            {
                                m.Translate(x, y);
                                gp.Transform(m);
                            }
                        }
                        layerInfo.Add(new LayerInfo(gp, cl, this.Curve, LP.Text(language, LanguageItem.mnuPolygon) + strlayer));
                    }
                    else if (cur.spolygon == null)
                    {
                        if (cur.circle)
                        {
                            // Exported circles get one extra pixel of radius compared with the
                            // drawn ellipse.
                            RectangleF rc = Utility.RectangleFromCenter(cur.scenter,
                                cur.sradius + 1);
                            if (x > 0 || y > 0)
                            {
                                rc.X = x + rc.X;
                                rc.Y = y + rc.Y;
                            }
                            layerInfo.Add(new LayerInfo(rc, cl, LP.Text(language, LanguageItem.filters) + strlayer));
                        }
                    }
                    else
                    {
                        PointF[] pa = cur.spolygon;
                        if (x > 0 || y > 0)
                        {
                            pa = new PointF[cur.spolygon.Length];
                            for (int j = 0; j < pa.Length; j++)
                                pa[j] = new PointF(x + cur.spolygon[j].X, y + cur.spolygon[j].Y);
                        }
                        layerInfo.Add(new LayerInfo(pa, cl, this.Curve, LP.Text(language, LanguageItem.mnuPolygon) + strlayer));

                    }
                    counter++;
                }
        }

        #endregion GetLayerInfo

        #region Remove Points

        /// <summary>
        /// Picks the thinning distance for a pair of segments. A segment with fewer than 100
        /// outline points allows a sixth of its count (at least 1), and a larger one allows
        /// PolygonSize. The smaller value wins, capped at PolygonSize. With outlines of 12 and 200
        /// points and PolygonSize 5, the result is min(2, 5) = 2.
        /// </summary>
        private int DistanceInPixels(int i, int j)
        {
            int res = Math.Min(
                segments[i].points.Count < 100 ? Math.Max(1, segments[i].points.Count / 6) : PolygonSize,
                segments[j].points.Count < 100 ? Math.Max(1, segments[j].points.Count / 6) : PolygonSize);
            if (res > PolygonSize) res = PolygonSize;
            return res;
        }

        /// <summary>
        /// Thins the border two outlines share. Points are marked (-1,-1) rather than removed, so
        /// indices stay valid, and the caller compacts both lists when true is returned. Any
        /// exception ends the pass with the changes made so far.
        /// </summary>
        private bool RemovePoints(List<Point> pi, List<Point> pj, int distanceInPixels, bool[,] doNotRemove)
        {
            bool changed = false;
            try
            {
                List<List<int>> start = new List<List<int>>();
                List<List<int>> end = new List<List<int>>();
                List<int> first = new List<int>();
                List<int> last = new List<int>();
                bool prevfound = false;
                // Collects runs of consecutive pi points that also appear in pj. For each run,
                // first holds the pi indices and last holds the matching pj indices from IndexOf,
                // and a run ends at the first point pj does not contain.
                for (int i = 0; i < pi.Count; i++)
                {
                    if (pi[i].X != -1 && pi[i].Y != -1)
                    {
                        int j = pj.IndexOf(pi[i]);
                        if (j < 0)
                        {
                            if (first.Count > 0)
                            {
                                start.Add(first);
                                end.Add(last);
                                first = new List<int>();
                                last = new List<int>();
                                prevfound = false;
                            }
                        }
                        else
                        {
                            first.Add(i);
                            last.Add(j);
                            prevfound = true;
                        }
                    }
                }
                if (prevfound && first.Count > 0)
                {
                    start.Add(first); end.Add(last);
                }
                int d = distanceInPixels * distanceInPixels;
                for (int i = 0; i < start.Count; i++)
                {
                    first = (List<int>)start[i];
                    last = (List<int>)end[i];
                    // Runs of fewer than 3 points are left alone. In longer runs the first point
                    // is the starting anchor and the last one is never visited, so both ends of
                    // every shared stretch survive.
                    if (first.Count < 3 || last.Count < 3) continue;
                    int previndex = (int)first[0];
                    // A middle point stays if it is a junction, already protected, or at least
                    // distanceInPixels from the last kept point. With a distance of 3 (squared 9)
                    // and the last kept point at (10,10), (12,10) at 4 is dropped and (13,10) at 9
                    // is kept.
                    for (int inx = 1; inx < first.Count - 1; inx++)
                    {
                        int pti = (int)first[inx];
                        int ptix = pi[pti].X;
                        int ptiy = pi[pti].Y;
                        if (ptix < 0 || ptiy < 0) continue;
                        bool ptnotfound = false;
                        if (junctions[ptix, ptiy] || doNotRemove[ptix, ptiy]) ptnotfound = true;
                        else
                        {
                            int X = ptix - pi[previndex].X;
                            int Y = ptiy - pi[previndex].Y;
                            int dist = X * X + Y * Y;
                            if (dist >= d) ptnotfound = true;
                        }
                        if (ptnotfound)
                        {
                            previndex = pti;
                            // Kept points are protected so the other neighbour's pass and the
                            // later single-outline passes do not remove them.
                            doNotRemove[ptix, ptiy] = true;
                        }
                        else
                        {
                            // The same point is dropped from both outlines through the pj index
                            // recorded for it, which keeps the shared border identical on both
                            // sides.
                            pi[pti] = new Point(-1, -1);
                            pj[((int)last[inx])] = new Point(-1, -1);
                            changed = true;
                        }
                    }
                }
            }
            catch { }
            return changed;
        }
        /// <summary>
        /// Single-outline version of the distance thinning, anchored at index 0 and skipping points
        /// already marked. Outlines of 4 points or fewer are left unchanged.
        /// </summary>
        private bool RemovePoints(List<Point> p, int distanceInPixels, bool[,] doNotRemove)
        {
            bool changed = false;
            try
            {
                if (p.Count <= 4) return false;
                int d = distanceInPixels * distanceInPixels;
                int previndex = 0;
                for (int j = 1; j < p.Count; j++)
                {
                    int jx = p[j].X;
                    int jy = p[j].Y;
                    if (jx < 0 || jy < 0) continue;
                    bool ptnotfound = false;
                    if (junctions[jx, jy] || doNotRemove[jx, jy]) ptnotfound = true;
                    else
                    {
                        int X = jx - p[previndex].X;
                        int Y = jy - p[previndex].Y;
                        int dist = X * X + Y * Y;
                        if (dist >= d) ptnotfound = true;
                    }
                    if (ptnotfound)
                    {
                        previndex = j;
                        doNotRemove[jx, jy] = true;
                    }
                    else
                    {
                        p[j] = new Point(-1, -1);
                        changed = true;
                    }
                }
            }
            catch { }
            return changed;
        }
        /// <summary>
        /// Drops middle points of straight runs along the image border: when a point and the two
        /// before it all lie on the same border line, the middle one is marked (-1,-1). For
        /// example, (0,5), (0,6), (0,7) lose (0,6). The loop wraps to point 0 at the end, so a run
        /// across the start is also found.
        /// </summary>
        private bool RemoveEdges(List<Point> p)
        {
            bool changed = false;
            try
            {
                if (p.Count <= 4) return false;
                int prevX2 = -1;
                int prevY2 = -1;
                int prevX1 = -1;
                int prevY1 = -1;
                int x1 = -1, y1 = -1;
                int previndex = -1;
                for (int j = 0; j <= p.Count; j++)
                {
                    if (j == p.Count)
                    {
                        x1 = p[0].X;
                        y1 = p[0].Y;
                    }
                    else
                    {
                        x1 = p[j].X;
                        y1 = p[j].Y;
                    }
                    // Index 0 is never marked, because this test needs a point before it, and the
                    // check at j == 1 sees previndex 0.
                    if (previndex > 0)
                    {
                        if (((x1 == 0 || x1 == width) && (x1 == prevX2 && x1 == prevX1)) ||
                            ((y1 == 0 || y1 == height) && (y1 == prevY2 && y1 == prevY1)))
                        {
                            p[previndex] = new Point(-1, -1);
                            changed = true;
                        }
                    }
                    prevX2 = prevX1;
                    prevY2 = prevY1;
                    prevX1 = x1;
                    prevY1 = y1;
                    previndex = j;
                }
            }
            catch { }
            return changed;
        }
        /// <summary>
        /// Slides a seven-point window around the closed outline and protects the middle point when
        /// three points before it share one axis and three after share the other, which is a
        /// right-angle corner. The loop runs seven steps past the end so that corners near the
        /// start are also seen.
        /// </summary>
        private void FindCornerPoints(List<Point> p, bool[,] doNotRemove)
        {
            try
            {
                int size = 7, middle = 3, last = 6;
                if (p.Count <= size) return;
                int[] x = new int[size];
                int[] y = new int[size];
                for (int i = 0; i < size; i++)
                {
                    x[i] = y[i] = -1;
                }
                // The window moves only on valid points, so points already marked (-1,-1) do not
                // break up a straight run.
                for (int j = 0; j <= p.Count + size; j++)
                {
                    if (j >= p.Count)
                    {
                        x[last] = p[j - p.Count].X;
                        y[last] = p[j - p.Count].Y;
                    }
                    else
                    {
                        x[last] = p[j].X;
                        y[last] = p[j].Y;
                    }

                    if (x[last] != -1 && y[last] != -1)
                    {
                        if ((x[middle] == x[0] && x[middle] == x[1] && x[middle] == x[2] &&
                            y[middle] == y[4] && y[middle] == y[5] && y[middle] == y[6])
                            || (y[middle] == y[0] && y[middle] == y[1] && y[middle] == y[2] &&
                            x[middle] == x[4] && x[middle] == x[5] && x[middle] == x[6]))
                        {
                            doNotRemove[x[middle], y[middle]] = true;
                        }
                        for (int i = 0; i < last; i++)
                        {
                            x[i] = x[i + 1]; y[i] = y[i + 1];
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes points that add no shape. A point goes when it lies on a straight horizontal or
        /// vertical run, or in the middle of a one-pixel diagonal staircase. With elbow, a point
        /// also goes when it is the corner of a single step, where the next point is diagonal to
        /// the one before it. Junctions and protected points always stay.
        /// </summary>
        private bool RemoveIntermediatePoints(List<Point> p, bool[,] doNotRemove, bool elbow = true)
        {
            bool changed = false;
            try
            {
                if (p.Count <= 4) return false;
                int prevX2 = -1;
                int prevY2 = -1;
                int prevX1 = -1;
                int prevY1 = -1;
                int x = -1, x2 = -1, y = -1, y2 = -1;
                int previndex = -1;
                for (int j = 0; j <= p.Count; j++)
                {
                    if (j == p.Count)
                    {
                        x = p[0].X;
                        y = p[0].Y;
                    }
                    else
                    {
                        x = p[j].X;
                        y = p[j].Y;
                    }

                    if (x != -1 && y != -1)
                    {
                        if (previndex > 0)
                        {
                            x2 = p[previndex].X;
                            y2 = p[previndex].Y;
                            if (x2 >= 0 && y2 >= 0 && !(
                                junctions[x2, y2] ||
                                (doNotRemove != null && doNotRemove[x2, y2])))
                            {
                                // Axis case: the previous two points and the current one share x
                                // or share y. Diagonal case: each of the two moves is exactly one
                                // pixel in both axes, in the same direction both times.
                                if (x == prevX2 && x == prevX1 ||
                                    y == prevY2 && y == prevY1)
                                {
                                    p[previndex] = new Point(-1, -1);
                                    changed = true;
                                }
                                else if (
                                    (prevX2 == prevX1 - 1 && x == prevX1 + 1 && prevY2 == prevY1 - 1 && y == prevY1 + 1) ||
                                    (prevX2 == prevX1 - 1 && x == prevX1 + 1 && prevY2 == prevY1 + 1 && y == prevY1 - 1) ||
                                    (prevX2 == prevX1 + 1 && x == prevX1 - 1 && prevY2 == prevY1 - 1 && y == prevY1 + 1) ||
                                    (prevX2 == prevX1 + 1 && x == prevX1 - 1 && prevY2 == prevY1 + 1 && y == prevY1 - 1))
                                {
                                    p[previndex] = new Point(-1, -1);
                                    changed = true;
                                }
                                else if (elbow)
                                {
                                    // Elbow case: from (5,5) over (6,5) to (6,6), the corner (6,5)
                                    // is dropped so the edge runs diagonally. prevX1 is cleared so
                                    // the dropped point is not used as history in the next test.
                                    if ((x == prevX2 + 1 && y == prevY2 + 1) || (x == prevX2 + 1 && y == prevY2 - 1) ||
                                         (x == prevX2 - 1 && y == prevY2 + 1) || (x == prevX2 - 1 && y == prevY2 - 1))
                                    {
                                        p[previndex] = new Point(-1, -1);
                                        prevX1 = -1;
                                        prevY1 = -1;
                                        changed = true;
                                    }
                                }
                            }
                        }
                        previndex = j;
                        prevX2 = prevX1;
                        prevY2 = prevY1;
                        prevX1 = x;
                        prevY1 = y;
                    }
                }
            }
            catch { }
            return changed;
        }

        #endregion
        #region MyRegion
        /// <summary>
        /// Tests whether a segment's outline is close to a circle, and on success stores its centre
        /// and radius. Four points spread over the first half of the outline each find their
        /// farthest outline point; for a circle that is roughly a diameter. Outlines of 13 points
        /// or fewer, and any exception, give false.
        /// </summary>
        private bool FindCircle(int ix)
        {
            bool FoundCircle = false;
            try
            {
                List<Point> p = segments[ix].points;
                if (p.Count <= 13) return false;
                Point[] ptA = new Point[4];
                Point[] ptB = new Point[4];
                int[] ptD = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    // Sample indices are 0, n/8, 2n/8 and 3n/8, so a 40-point outline samples
                    // indices 0, 5, 10 and 15.
                    int jx = i * p.Count / 8;
                    ptA[i] = p[jx];
                    int X = ptA[i].X;
                    int Y = ptA[i].Y;
                    ptD[i] = 0;
                    for (int j = 0; j < p.Count; j++)
                        if (j != jx)
                        {
                            int x = X - p[j].X;
                            int y = Y - p[j].Y;
                            int d = x * x + y * y;
                            if (d > ptD[i])
                            {
                                ptD[i] = d;
                                ptB[i] = p[j];
                            }
                        }
                }
                // The radius is the mean diameter halved, and the tolerance is 1 plus 15 percent
                // of it. Diameters 80, 82, 78 and 80 give r = 320 / 8 = 40, tolerance 1 + 600 /
                // 100 = 7, so the allowed range is 33..47, and each half-diameter must fall inside
                // it.
                int r = (int)((Math.Sqrt(ptD[0]) + Math.Sqrt(ptD[1]) + Math.Sqrt(ptD[2]) + Math.Sqrt(ptD[3])) / 8);
                int toleranz = (1 + (15 * r) / 100);
                int minr = r <= toleranz ? 0 : r - toleranz, maxr = r + toleranz;
                if (Math.Sqrt(ptD[0]) / 2 < minr || Math.Sqrt(ptD[0]) / 2 > maxr ||
                    Math.Sqrt(ptD[1]) / 2 < minr || Math.Sqrt(ptD[1]) / 2 > maxr ||
                    Math.Sqrt(ptD[2]) / 2 < minr || Math.Sqrt(ptD[2]) / 2 > maxr ||
                    Math.Sqrt(ptD[3]) / 2 < minr || Math.Sqrt(ptD[3]) / 2 > maxr) return false;
                for (int i = 0; i < 4; i++)
                {
                    ptA[i].X = ptA[i].X + (ptB[i].X - ptA[i].X) / 2;
                    ptA[i].Y = ptA[i].Y + (ptB[i].Y - ptA[i].Y) / 2;
                }
                // The centre is the average of the four chord midpoints.
                Point center = new Point((ptA[0].X + ptA[1].X + ptA[2].X + ptA[3].X) / 4,
                    (ptA[0].Y + ptA[1].Y + ptA[2].Y + ptA[3].Y) / 4);
                FoundCircle = true;
                // Every outline point must lie within the squared radius range from the centre;
                // for r = 40 that is 1089 to 2209. A single point outside rejects the circle.
                minr = r <= toleranz ? 0 : (r - toleranz) * (r - toleranz);
                maxr = (r + toleranz) * (r + toleranz);
                for (int j = 0; j < p.Count; j++)
                {
                    int x = p[j].X - center.X;
                    int y = p[j].Y - center.Y;
                    int d = x * x + y * y;
                    if (d < minr || d > maxr)
                    {
                        FoundCircle = false;
                        break;
                    }
                }
                if (FoundCircle)
                {
                    segments[ix].circle = true;
                    segments[ix].radius = r;
                    segments[ix].center = center;
                }
            }
            catch
            {
                FoundCircle = false;
            }
            return FoundCircle;
        }
        /// <summary>
        /// Builds a new list starting with point 0 and keeps any point that is a junction, lies on
        /// the image border, follows a marked (-1,-1) point, or is at least distanceInPixels from
        /// the last kept point. It returns null if an exception occurs.
        /// </summary>
        private List<Point> GetPolygonPoints(List<Point> points, int distanceInPixels)
        {
            try
            {
                List<Point> res = new List<Point>();
                int d = distanceInPixels * distanceInPixels;

                int start = 0;
                int previndex = start;
                bool outlinefound = false;
                res.Add(points[start]);
                for (int i = 0; i < points.Count; i++)
                {
                    int j = start + i;
                    if (j >= points.Count) j -= points.Count;
                    if (j < 0) j = points.Count + j;
                    int x = points[j].X;
                    int y = points[j].Y;
                    if (x < 0 || y < 0) //omitted point
                    {
                        outlinefound = true;
                        continue;
                    }
                    if (!outlinefound)
                    {
                        if (junctions[x, y])
                        {
                            outlinefound = true;
                        }
                        else if (x == 0 || x == width || y == 0 || y == height)
                        {
                            outlinefound = true;
                        }
                        else
                        {
                            int X = x - points[previndex].X;
                            int Y = y - points[previndex].Y;
                            int dist = X * X + Y * Y;
                            if (dist >= d)
                            {
                                outlinefound = true;
                            }
                        }
                    }
                    if (outlinefound)
                    {
                        res.Add(points[j]);
                        previndex = j;
                        outlinefound = false;
                    }
                }
                return res;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Compacts a list after marking, by copying only the points with no negative coordinate.
        /// </summary>
        private List<Point> ToListNotNegative(List<Point> pts)
        {
            List<Point> res = new List<Point>();
            for (int j = 0; j < pts.Count; j++)
            {
                if (pts[j].X >= 0 && pts[j].Y >= 0)
                {
                    res.Add(pts[j]);
                }
            }
            return res;
        }
        #endregion
        #region palette
        /// <summary>
        /// The getter has side effects. The first time orgPalette has colours while
        /// initialColorCount is still 0, it builds popartPalette and copies orgPalette into
        /// customPalette. After that it regenerates whichever palette is active if it holds fewer
        /// than ColorCount colours.
        /// </summary>
        private List<Color> palette
        {
            get
            {
                if (initialColorCount == 0 && orgPalette.Count > 0)
                {
                    popartPalette = GetPopArtColors(ColorCount);
                    customPalette = new List<Color>(orgPalette);
                    initialColorCount = ColorCount;
                }
                if (PopArtColors)
                {
                    if (popartPalette.Count < ColorCount)
                    {
                        if (orgPalette.Count > 0)
                            popartPalette = GetPopArtColors(ColorCount);
                    }
                    return popartPalette;
                }
                else
                {
                    if (customPalette.Count < ColorCount)
                    {
                        if (orgPalette.Count > 0)
                            customPalette = new List<Color>(orgPalette);
                    }
                    return customPalette;
                }
            }
        }
        /// <summary>
        /// Returns an empty array while the active palette is still too short; otherwise it returns
        /// a copy trimmed to ColorCount.
        /// </summary>
        public Color[] PaletteToArray
        {
            get
            {
                if ((this.PopArtColors && popartPalette.Count < this.ColorCount) ||
                    (!this.PopArtColors && customPalette.Count < this.ColorCount))
                    return new Color[0];
                List<Color> lp = new List<Color>(this.palette);
                if (lp.Count > ColorCount) lp.RemoveRange(ColorCount, lp.Count - ColorCount);
                return lp.ToArray();
            }
        }
        /// <summary>
        /// Returns null for an index at or beyond MAX_POPART_SIZE, and for a tile with no palette
        /// yet.
        /// </summary>
        public Color[] GetPopArtPalette(int i, int j)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE || papal[i, j] == null)
                return null;
            return papal[i, j].ToArray();
        }
        public bool GetPopArtPaletteIncluded(int i, int j)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE || papal[i, j] == null)
                return false;
            return include[i, j];
        }
        public void SetPopArtPalette(int i, int j)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE)
                return;
            papal[i, j] = GetPopArtColors(ColorCount);
        }
        public void SetPopArtPalette(int i, int j, Color[] colors)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE)
                return;
            // Arrays whose length differs from ColorCount are ignored, so every tile palette keeps
            // one colour per segment colour index.
            if (colors == null || colors.Length != this.ColorCount) return;
            papal[i, j] = new List<Color>(colors);
        }
        public void SetPopArtPalette(int i, int j, bool value)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE)
                return;
            include[i, j] = value;
        }
        public void SetOnlyThisPalette(int i, int j)
        {
            if (i >= MAX_POPART_SIZE || j >= MAX_POPART_SIZE)
                return;
            for (int a = 0; a < MAX_POPART_SIZE; a++)
                for (int b = 0; b < MAX_POPART_SIZE; b++)
                    include[a, b] = false;
            include[i, j] = true;
        }
        public void SetAllPalettes(bool value)
        {
            for (int a = 0; a < MAX_POPART_SIZE; a++)
                for (int b = 0; b < MAX_POPART_SIZE; b++)
                    include[a, b] = value;
        }

        /// <summary>
        /// The colour list is read once and cached, but each call returns a new list, because
        /// GetPopArtColors removes the entries it uses.
        /// </summary>
        List<Color> PopartColorList
        {
            get
            {
                if (popartColorList == null)
                {
                    popartColorList = myPaletteList.GetPalette(0).AllColors;
                }
                return new List<Color>(popartColorList);
            }
        }

        /// <summary>
        /// Fills every tile palette that is missing or too short, and keeps all the others unless
        /// reset is set. The visible grid is filled first from one shared colour list, so
        /// neighbouring tiles tend to get different colours, and the rest of the grid is filled
        /// after it. customPalette ends as a copy of tile (0,0).
        /// </summary>
        private void GetPopArtPalettes(bool reset)
        {
            if (initialPopArtColorCount == 0 || reset)
            {
                papal = new List<Color>[MAX_POPART_SIZE, MAX_POPART_SIZE];
                initialPopArtColorCount = ColorCount; //initial calculation
            }
            List<Color> pclist = this.PopartColorList;
            for (int j = 0; j < this.MultiplyWidth; j++)
                for (int i = 0; i < this.MultiplyHeight; i++)
                {
                    if (papal[j, i] == null || papal[j, i].Count < ColorCount)
                        papal[j, i] = this.GetPopArtColors(ColorCount, ref pclist);
                }
            for (int j = 0; j < MAX_POPART_SIZE; j++)
                for (int i = 0; i < MAX_POPART_SIZE; i++)
                {
                    if (j >= this.MultiplyWidth || i >= this.MultiplyHeight)
                    {
                        if (papal[j, i] == null || papal[j, i].Count < ColorCount)
                            papal[j, i] = this.GetPopArtColors(ColorCount, ref pclist);
                    }
                }
            customPalette = new List<Color>(papal[0, 0]);
        }

        private List<Color> GetPopArtColors(int count)
        {
            List<Color> pclist = this.PopartColorList;
            return this.GetPopArtColors(count, ref pclist);
        }

        /// <summary>
        /// Builds count colours, one for each orgPalette colour (the last one repeats if orgPalette
        /// is shorter). The source list is refilled when it has fewer than count + 2 entries.
        /// </summary>
        private List<Color> GetPopArtColors(int count, ref List<Color> pclist)
        {
            List<Color> res = new List<Color>();
            if (orgPalette.Count == 0) return res;

            if (pclist == null || pclist.Count < 2 + count) pclist = PopartColorList;
            bool black = false; bool white = false;
            for (int i = 0; i < count; i++)
            {
                Color cl = (Color)this.orgPalette[Math.Min(i, this.orgPalette.Count - 1)];
                ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(cl);
                int newcol = 0;
                if (pclist.Count == 1)
                    newcol = 0;
                else if (pclist.Count == 2)
                    newcol = rand.Next(2);
                else if (pclist.Count == 3)
                    newcol = 2;
                else
                {
                    // Entries 0 and 1 are shared and never removed. A dark source colour
                    // (brightness at most 0.3) takes entry 0, and a second one takes entry 1; once
                    // both have been used, dark colours are picked like the rest. Any other colour
                    // takes a random entry from index 2 upwards, which is then removed so no other
                    // colour repeats it. Source brightnesses 0.1, 0.2 and 0.8 give entry 0, entry
                    // 1 and one random removed entry.
                    if (!(black && white) && hsb.B <= 0.3)
                    {
                        newcol = (black) ? 1 : 0;
                    }
                    else
                    {
                        newcol = 2 + rand.Next(pclist.Count - 2);
                    }
                }
                res.Add(pclist[newcol]);
                if (newcol == 0)
                    black = true;
                else if (newcol == 1)
                    white = true;
                else
                    pclist.RemoveAt(newcol);
            }
            return res;
        }

        /// <summary>
        /// True only when pop-art colours are on, grayscale is off, spacing is zero and every tile
        /// of the visible grid is included, so each thumbnail tile shows the same palette as the
        /// full render.
        /// </summary>
        public bool IsCleanThumb()
        {
            if (!PopArtColors || Grayscale || Spacing > 0) return false;
            for (int i = 0; i < this.MultiplyWidth; i++)
                for (int j = 0; j < this.MultiplyHeight; j++)
                    if (!include[i, j]) return false;
            return true;
        }
        /// <summary>
        /// Does nothing until colours exist. With refresh set, or when the pop-art palette is
        /// short, new colours are drawn; pop-art draws them for the tile grid, the plain effect for
        /// its single palette. Otherwise a longer list is trimmed to ColorCount. Passing false only
        /// switches PopArtColors off.
        /// </summary>
        public void SetPalette(bool popartcolors, bool refresh)
        {
            if (orgPalette.Count == 0) return;
            PopArtColors = popartcolors;
            if (popartcolors)
            {
                int count = this.ColorCount;
                if (refresh || popartPalette.Count < count)
                {
                    if (popart)
                    {
                        GetPopArtPalettes(refresh);
                    }
                    else
                    {
                        popartPalette = GetPopArtColors(count);
                    }
                }
                else if (popartPalette.Count > count)
                    popartPalette.RemoveRange(count, popartPalette.Count - count);
            }
        }
        /// <summary>
        /// Overwrites customPalette entry by entry, in place, from index 0 on, skipping any index
        /// at or beyond MAX_COLORS. Before any colours exist, and for a null or empty array,
        /// nothing changes.
        /// </summary>
        public void SetPalette(Color[] newColors)
        {
            if (orgPalette.Count == 0) return;
            if (newColors == null || newColors.Length == 0) return;
            for (int i = 0; i < newColors.Length; i++)
            {
                if (i < MAX_COLORS)
                {
                    customPalette[i] = newColors[i];
                }
            }
        }
        #endregion
        #region preview
        /// <summary>
        /// Shows the segmentation progress: each live segment's raw outline is filled with
        /// half-transparent white and outlined in black on a copy of the reduced image.
        /// </summary>
        private Bitmap GetPreviewImg(Bitmap srcImg)
        {
            Bitmap preview = (Bitmap)srcImg.Clone();
            using (Graphics gr = Graphics.FromImage(preview))
            {
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                using (SolidBrush b = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
                {
                    for (int i = 0; i < segments.Count; i++)
                    {
                        if (!segments[i].removed)
                        {
                            Point[] pa = segments[i].points.ToArray();
                            gr.FillPolygon(b, pa);
                            gr.DrawPolygon(System.Drawing.Pens.Black, pa);
                        }
                    }
                }
            }
            return preview;
        }
        #endregion
    }

}
