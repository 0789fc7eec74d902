/*
 * Draws a list of phrases over an image as one of four word-art styles, chosen by the effect type:
 * Grammy art, typographic portrait, business word art or plain word art. InitParams derives style
 * flags from the effect type and registers the filter's parameters. RandomColors, RandomValues and
 * the preset methods then adjust those settings. Split and the Text property convert between the
 * pipe-separated phrase string and an array. ApplyText builds a mask of free pixels, precomputes a
 * text path for each size tier and phrase, and places phrases from the largest tier to the
 * smallest, marking each placed box as used so later words fill the gaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// InitParams reads effectType, so that value has to be set before it runs; the four flags it
    /// derives choose the branch in every method below.
    /// </summary>
    public abstract class WordArtBase : Filter
    {
        /// <summary>
        /// Five phrases separated by '|'; Split turns this into an array of five entries.
        /// </summary>
        protected string default_text = "Smile|Don't Worry|Be Happy|Love|Live";

        /// <summary>
        /// The flags are assigned first because the parameter lists built next use them. c1 to c5
        /// become the starting values of the first five color parameters, and the sixth starts as
        /// white.
        /// </summary>
        protected void InitParams(Color c1, Color c2, Color c3, Color c4, Color c5)
        {
            isGrammyArt = effectType == EffectType.GrammyArt;
            isTypographicPortrait = effectType == EffectType.TypographicPortrait;
            isBusinessWordArt = effectType == EffectType.BusinessWordArt;
            isWordArt = effectType == EffectType.WordArt;

            info.Initialize(effectType, false, false, true, new IntParameter[] {
                new IntParameter(LanguageItem.Gradient, LanguageItem.Size, isBusinessWordArt),
                new IntParameter(LanguageItem.Thickness, 2, 0, 100, LanguageItem.TextSpacing, "%"),
                new IntParameter(LanguageItem.Skew, 0, -100, 100, LanguageItem.Position2, "%")
            }, new BoolParameter[] {
                new BoolParameter(LanguageItem.HorizontalVertical,isBusinessWordArt, LanguageItem.Code),
                new BoolParameter(LanguageItem.NormalizeFontSize, effectType!=EffectType.BusinessWordArt, LanguageItem.Readability),
                new BoolParameter(LanguageItem.RotateRandomly, effectType == EffectType.WordArt || isBusinessWordArt, LanguageItem.Rotation),
                new BoolParameter(LanguageItem.UniquePhrases,false,LanguageItem.Phrases,isTypographicPortrait || isBusinessWordArt),
                new BoolParameter(LanguageItem.UseFourColorGradient,false, LanguageItem.ColorGradient, isTypographicPortrait || isGrammyArt),
                new BoolParameter(LanguageItem.UseTheBackground,true,LanguageItem.Background, effectType!=EffectType.WordArt),
                new BoolParameter(LanguageItem.AutoContrast,false,LanguageItem.MakeTypeAutomaticallyLargeEnough,isTypographicPortrait || isGrammyArt)
            }, new ColorParameter[] {
                new ColorParameter(LanguageItem.Color1, c1, LanguageItem.Black, isTypographicPortrait),
                new ColorParameter(LanguageItem.Color2, c2, LanguageItem.Grey, isTypographicPortrait),
                new ColorParameter(LanguageItem.Color3, c3, LanguageItem.Red, isTypographicPortrait),
                new ColorParameter(LanguageItem.Color4, c4, LanguageItem.Green, isTypographicPortrait),
                new ColorParameter(LanguageItem.Color, c5, LanguageItem.White),
                new ColorParameter(LanguageItem.Color5, Color.White, LanguageItem.White, !isWordArt)
            });

            // The phrase list is registered as a text parameter, with Arial at size 10 regular as
            // the default font. ApplyText later reads the phrases back through the Text property.
            info.InitializeString(new StringParameter(LanguageItem.Text, default_text, LanguageItem.Description), Fonts.ArialFontFamilyName, 10, FontStyle.Regular);
        }

        /// <summary>
        /// Each style has its own color scheme. Grammy art gets dark outer colors and random middle
        /// colors. Typographic portrait changes only Color5. The other styles may switch to
        /// sampling colors from the original image, pick a light/dark pair, or use the base colors.
        /// </summary>
        public override void RandomColors()
        {
            base.RandomColors();

            if (isGrammyArt)
            {
                // Colors 1 and 4 are dark picks and 2 and 3 are random picks. ApplyText gives
                // Grammy art no brushes, so these are not used for its text.
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color2 = ColorSpace.PMS.RandomColor(rand, true);
                info.Color3 = ColorSpace.PMS.RandomColor(rand, true);
                info.Color4 = ColorSpace.PMS.GetDarkColor(rand);

                info.Color5 = Color.White;
                info.Color6 = Color.White;
            }
            else if (isTypographicPortrait)
            {
                // Next(100) > 33 holds for 34 through 99, so the background is black about 66% of
                // the time and white otherwise.
                info.Color5 = rand.Next(100) > 33 ? Color.Black : Color.White;
            }
            else
            {
                // Next(100) > 75 gives a 24% chance. When Bool7 is set (and the style is not
                // Grammy art), ApplyText paints each word with the original image's pixel color at
                // the word's corner.
                info.Bool7 = rand.Next(100) > 75;
                if (info.Bool7)
                {
                    info.Color6 = rand.Next(100) > 25 ? Color.White : Color.Black;
                }
                else
                {
                    // With a 24% chance, all four text colors become one light color on a dark
                    // Color5, or one dark color on a light Color5, at even odds. Color6 then
                    // copies Color5.
                    if (rand.Next(100) > 75)
                    {
                        if (rand.Next(100) > 50)
                        {
                            info.Color1 = info.Color2 = info.Color3 = info.Color4 = ColorSpace.PMS.GetLightColor(rand);
                            info.Color5 = ColorSpace.PMS.GetDarkColor(rand);
                        }
                        else
                        {
                            info.Color1 = info.Color2 = info.Color3 = info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
                            info.Color5 = ColorSpace.PMS.GetLightColor(rand);
                        }
                        info.Color6 = info.Color5;
                    }
                    else
                    {
                        base.RandomColors();
                        // Color6 becomes the value of one of the first four color parameters,
                        // picked at random.
                        info.Color6 = info.colorPar[rand.Next(4)].Value;
                    }
                    // The two overrides run in order, so the second one wins. Color6 becomes white
                    // with a 33% chance, then becomes Color5 with a 66% chance, which replaces any
                    // white set just before.
                    if (rand.Next(100) > 66)
                        info.Color6 = Color.White;
                    if (rand.Next(100) > 33)
                        info.Color6 = info.Color5;
                }
            }
        }

        /// <summary>
        ///     Sets up this effect, randomly with the current colors.
        /// </summary>
        public override void RandomValues()
        {
            // Next(100) > 90 holds only for 91 to 99, so about 9% of calls reset everything
            // through Init. Other calls keep the current parameters and randomize only colors and
            // flags.
            if (rand.Next(100) > 90)
            {
                Init();
            }
            else
            {
                RandomColors();
                // Bool1 uppercases phrases in ApplyText, with about 74% odds for typographic
                // portraits and 49% otherwise. Bool2 picks a random font family for each path.
                // Bool3 allows words to turn 90 degrees. Clearing Bool7 turns off coloring from
                // the original image.
                info.Bool1 = rand.Next(100) > (isTypographicPortrait ? 25 : 50);
                info.Bool2 = rand.Next(100) > (isTypographicPortrait ? 75 : 50);
                info.Bool3 = rand.Next(100) > 33;
                info.Bool5 = false;
                info.Bool7 = false;
            }
        }

        #region parameters
        /// <summary>
        /// For Grammy art and typographic portraits, preset 2 maps to Int1 = 80 + 20 * 2 = 120 in
        /// SetParam.
        /// </summary>
        public override int GetParamMainIndex()
        {
            if (isGrammyArt || isTypographicPortrait) { return 2; } else return 0;
        }

        /// <summary>
        /// Grammy art and typographic portraits have five threshold presets. Business word art has
        /// 20 presets. Word art has one preset per path in gp, plus five threshold presets.
        /// </summary>
        public override int GetParamCount()
        {
            if (isGrammyArt || isTypographicPortrait) { return 5; } else if (isBusinessWordArt) { return 20; } else return gp.Count + 5;
        }

        /// <summary>
        /// Int1 is the threshold ApplyText uses to build the free-pixel mask. Presets 0 to 4 give
        /// 80, 100, 120, 140 and 160.
        /// </summary>
        public override void SetParam(int index)
        {
            if (isGrammyArt || isTypographicPortrait)
            {
                info.Int1 = 80 + 20 * index;
            }
            else if (isBusinessWordArt)
            {
                // Preset 0 restores defaults; every other index only rerolls colors, so those
                // presets differ only by randomness.
                if (index == 0) { Init(); }
                else RandomColors();
            }
            else
            {
                if (index == 0) { Init(); }
                else RandomColors();

                // For word art, indices past the paths set thresholds. For example, with three
                // paths, index 5 clears Bool6 and gives Int1 = 80 + 10 * 2 = 100. Lower indices
                // set Bool6, so ApplyText takes the mask straight from the source image's red
                // channel, and they store the index in Int4.
                if (index >= gp.Count)
                {
                    info.Bool6 = false;
                    info.Int1 = 80 + 10 * (index - gp.Count);
                }
                else
                {
                    info.Bool6 = true;
                    info.Int4 = index;
                }
            }
        }

        public override string GetParamName(int language, int index)
        {
            // Naming a preset applies it first, so calling this changes the filter's current
            // settings as a side effect.
            SetParam(index);
            if (isGrammyArt || isTypographicPortrait)
            {
                // Returns a label such as "Size = 120", using the text for LanguageItem.Size in
                // the given language. Other styles return an empty name.
                return LP.Text(language, LanguageItem.Size) + " = " + info.Int1.ToString();
            }
            else return "";
        }
        #endregion


        /// <summary>
        /// Drops entries that are empty or only whitespace but keeps the other entries untrimmed.
        /// For example, "Love| |Live|" yields ["Love", "Live"]. The split runs outside the try, so
        /// a null value still throws.
        /// </summary>
        public static string[] Split(string value)
        {
            char split_char = '|';

            List<string> split_list = new List<string>();
            string[] array = value.Split(split_char);
            try
            {
                foreach (string s in array)
                {
                    if (!string.IsNullOrEmpty(s.Trim()))
                    {
                        split_list.Add(s);
                    }
                }
            } catch { }

            return split_list.ToArray();
        }

        #region properties
        /// <summary>
        /// The getter parses String1 again on every read, so changes made to the returned array are
        /// not stored.
        /// </summary>
        public string[] Text
        {
            get
            {
                return WordArtBase.Split(this.info.String1);
            }
            // The setter joins the non-blank words with '|'; for example, {"A", "", "B"} becomes
            // "A|B". A null element throws on Trim, the catch swallows it, and String1 keeps its
            // old value.
            set
            {
                try
                {
                    string s = "";
                    foreach (string word in value)
                    {
                        if (!string.IsNullOrEmpty(word.Trim()))
                        {
                            s += (s == "" ? "" : "|") + word;
                        }
                    }
                    info.String1 = s;
                }
                catch { }
            }
        }
        #endregion

        #region ApplyText

        /// <summary>
        /// Filled the first time ApplyText runs, with the installed font families. If that fails, a
        /// single Arial family is used instead. Later calls reuse whatever is cached here.
        /// </summary>
        public FontFamily[] fontFamilies = null;
        /// <summary>
        /// orgImg supplies pixel colors for sampled-color text, srcImg supplies the free-space
        /// mask, and the text is drawn into dstImg, which is returned. With no phrases or no fonts,
        /// a clone of srcImg is returned and nothing is drawn.
        /// </summary>
        protected unsafe Bitmap ApplyText(Bitmap orgImg, Bitmap srcImg, Bitmap dstImg)
        {
            int width = srcImg.Width, height = srcImg.Height;

            SolidBrush[] colors = null;
            // Grammy art gets no brushes, so the fill call falls back to black for it.
            if (!isGrammyArt)
            {
                colors = new SolidBrush[4];
                colors[0] = new SolidBrush(this.info.Color1);
                colors[1] = new SolidBrush(this.info.Color2);
                colors[2] = new SolidBrush(this.info.Color3);
                colors[3] = new SolidBrush(this.info.Color4);
            }

            StringFormat format = new StringFormat();

            if (fontFamilies == null) { try { fontFamilies = FontFamily.Families; } catch (Exception err) { RenleZa.MyMsgBox.ErrorBoxDev(err); } }
            if (fontFamilies == null) { try { fontFamilies = new FontFamily[1]; fontFamilies[0] = Fonts.ArialFontFamily; } catch (Exception err) { RenleZa.MyMsgBox.ErrorBoxDev(err); } }

            string[] arr_text = Text;
            if (arr_text.Length == 0 || fontFamilies == null) { return (Bitmap)srcImg.Clone(); }

            // isFree[x, y] is true where a word may still be placed. It starts fully free for
            // business word art, comes from the source image for natural shapes, and otherwise
            // comes from a thresholded copy.
            bool[,] isFree = new bool[width, height];
            if (isBusinessWordArt)
            {
                for (int posY = 0; posY < height; posY++)
                {
                    for (int posX = 0; posX < width; posX++)
                    {
                        isFree[posX, posY] = true;
                    }
                }
            }
            else if ((effectType == EffectType.WordArt && info.Bool6)) //natural background shapes
            {
                // In Format32bppArgb memory, each pixel is stored as blue, green, red, alpha, so
                // srcPt[2] is the red byte. srcOfs skips any padding at the end of each stride
                // row.
                BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int srcOfs = srcData.Stride - width * 4;
                byte* srcPt = (byte*)srcData.Scan0.ToPointer();
                for (int posY = 0; posY < height; posY++)
                {
                    for (int posX = 0; posX < width; posX++)
                    {
                        isFree[posX, posY] = (srcPt[2] == 0);
                        srcPt += 4;
                    }
                    srcPt += srcOfs;
                }
                srcImg.UnlockBits(srcData);
            }
            else
            {
                // Pixels whose red byte is zero in the thresholded copy are marked free. The
                // temporary bitmap is then unlocked and disposed.
                Threshold threshold = new Threshold(info.Int1);
                Bitmap bWorg = threshold.Apply(srcImg);

                BitmapData srcData = bWorg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int srcOfs = srcData.Stride - width * 4;
                byte* srcPt = (byte*)srcData.Scan0.ToPointer();
                for (int posY = 0; posY < height; posY++)
                {
                    for (int posX = 0; posX < width; posX++)
                    {
                        isFree[posX, posY] = (srcPt[2] == 0);
                        srcPt += 4;
                    }
                    srcPt += srcOfs;
                }
                bWorg.UnlockBits(srcData);
                Utility.DisposeImage(ref bWorg);
            }

            bool[,] isFreeOrg = null;
            // A typographic portrait keeps the inverted mask for the second pass, which then fills
            // the region that the first pass treated as occupied.
            if (isTypographicPortrait)
            {
                isFreeOrg = new bool[width, height];
                for (int posY = 0; posY < height; posY++)
                {
                    for (int posX = 0; posX < width; posX++)
                    {
                        isFreeOrg[posX, posY] = !isFree[posX, posY];
                    }
                }
            }

            using (Graphics graphics = Graphics.FromImage(dstImg))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

                // Tier sizes shrink from one word height down to 6 px. For example, height 600
                // gives word_height 100 and sizes 100, 66, 50, 33, 25, 16, 11, 10, 10, 8 and 6.
                int word_height = height / 6;
                if (isBusinessWordArt) word_height = height / 5;
                int[] fontSize = {
                        Math.Max(12, word_height), Math.Max(12, word_height*2/3), Math.Max(12, word_height/2),
                        Math.Max(12, word_height/3), Math.Max(12, word_height/4), Math.Max(12, word_height/6),
                        Math.Max(11, word_height/9), Math.Max(10, word_height/12), 10,8,6,
                    };

                // Caps on placements per tier. The checks use counter > cap, so a tier can place
                // one word beyond its cap; tier 0 allows up to 5.
                int[] fontSizeCount = {
                        4,8,64,128,256,512,1024,2048,4096,int.MaxValue,int.MaxValue
                    };

                // Scales every size by Int3/110. For example, Int3 = 55 turns 100 into 100 + 100 *
                // 55 / 110 = 150, and no size drops below 6.
                if (info.Int3 != 0)
                {
                    for (int i = 0; i < fontSize.Length; i++)
                    {
                        fontSize[i] = Math.Max(6, fontSize[i] + fontSize[i] * info.Int3 / 110);
                    }
                }

                // arr[str_i] chooses which phrase fills slot str_i, so the paths for every tier
                // follow the same phrase order.
                int[] arr = RenleZa.MyMath.Shuffle(arr_text.Length, rand);

                int arr_count = fontSize.Length;
                int[] counter = new int[arr_count];
                System.Drawing.Drawing2D.GraphicsPath[,] arr_gp = new System.Drawing.Drawing2D.GraphicsPath[arr_count, arr_text.Length];
                RectangleF[,] arr_rect = new RectangleF[arr_count, arr_text.Length];

                // Builds one bold, pixel-sized path per tier and phrase, in a random family when
                // Bool2 is set. The trailing space adds a gap after each word. The last argument
                // limits the layout to the smaller of 1.5 image widths and ten times the font
                // size. Bounds are cached so placement tests need no re-measuring.
                for (int ft_i = 0; ft_i < arr_count; ft_i++)
                {
                    counter[ft_i] = 0;
                    for (int str_i = 0; str_i < arr_text.Length; str_i++)
                    {
                        string s = arr_text[arr[str_i]];
                        Font f = Fonts.GetFont(info.Bool2 ? Fonts.RandomFontFamily(fontFamilies, rand, false).Name : info.FamilyName, fontSize[ft_i], System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);

                        arr_gp[ft_i, str_i] = RenleZa.MyGraphics.GetNormalizedGraphicsPath((info.Bool1 ? s.ToUpper() : s) + " ", f, format, Math.Min(width * 3 / 2, fontSize[ft_i] * 10));

                        arr_rect[ft_i, str_i] = arr_gp[ft_i, str_i].GetBounds();
                        f.Dispose();
                        f = null;
                    }
                }

                // Pass 1 runs only for typographic portraits, after reloading the inverted mask;
                // other styles stop after pass 0.
                for (int nt = 0; nt < 2; nt++)
                {
                    if (nt == 1)
                    {
                        if (isTypographicPortrait)
                        {
                            for (int posY = 0; posY < height; posY++)
                            {
                                for (int posX = 0; posX < width; posX++)
                                {
                                    isFree[posX, posY] = isFreeOrg[posX, posY];
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    for (int ft_i = 0; ft_i < fontSize.Length; ft_i++)
                    {
                        int ft = fontSize[ft_i];
                        // Rows are one font size tall, so height 600 at size 100 gives 7 rows.
                        // isEmpty marks rows already visited in this tier.
                        int maxRows = (height / ft + 1);
                        int start = 0;

                        bool[] isEmpty = new bool[maxRows];
                        int startRow;
                        for (int j = 0; j < maxRows; j++) isEmpty[j] = false;
                        startRow = 0;

                        for (int n = 0; n < maxRows; n++)
                        {
                            int row = n;
                            if (ft_i < 1 || (ft_i < 4 && isBusinessWordArt))
                            {
                                if (ft_i == 0) row = rand.Next(1 + maxRows / 2); else row = rand.Next(maxRows);
                            }

                            if (counter[ft_i] > fontSizeCount[ft_i])
                            {
                                break;
                            }

                            // Starts at a random offset from the last row and steps forward to the
                            // next unvisited row. If every row has been visited, it stays where
                            // the probe ended.
                            int gy = (startRow + Utility.Rand(rand, maxRows)) % maxRows;
                            int next = 0;
                            while (isEmpty[gy])
                            {
                                gy = (gy + 1) % maxRows;
                                next++;
                                if (next == maxRows) { break; }
                            }

                            startRow = gy;
                            isEmpty[gy] = true;

                            int posY = gy * ft;
                            if (posY < 0 || posY >= height) { }
                            else
                            {
                                // Scans the row for a free starting pixel. Tier 0, and business
                                // word art up to tier 3, pick random x positions instead, with
                                // tier 0 limited to the left half. isFilled stops those top tiers
                                // after one word per row. loop stops a row after four rotated
                                // words.
                                bool isFilled = false;
                                int loop = 0;
                                for (int i = 0; i < width; i++)
                                {
                                    int posX = i;
                                    if (ft_i < 1 || (ft_i < 4 && isBusinessWordArt))
                                    {
                                        if (ft_i == 0) posX = rand.Next(width / 2); else posX = rand.Next(width);
                                    }

                                    if (isFilled || loop >= 4) break;

                                    if (counter[ft_i] > fontSizeCount[ft_i])
                                    {
                                        break;
                                    }

                                    if (isFree[posX, posY])
                                    {
                                        // Tries phrases in turn, beginning after the last one
                                        // placed, until one fits at this spot.
                                        for (int n2 = 0; n2 < arr_text.Length; n2++)
                                        {
                                            try
                                            {
                                                int k = (start + n2) % arr_text.Length;

                                                // A 50% chance to turn the word, only when Bool3 is
                                                // set and never for the largest tier. A turned
                                                // word's box swaps its width and height.
                                                bool turnTo90deg = this.info.Bool3 && ft_i > 0 && rand.Next(100) < 50;
                                                PointF pt = new PointF(posX, posY);

                                                RectangleF thisRect = turnTo90deg ? new RectangleF(0, 0, arr_rect[ft_i, k].Height, arr_rect[ft_i, k].Width) : arr_rect[ft_i, k];

                                                // A quick reject: the pixel below the box's left
                                                // edge must be free, or lie beyond the bottom of the
                                                // image, before the full grid test runs.
                                                int s1 = posY + (int)thisRect.Height;
                                                if (s1 >= height || isFree[posX, s1])
                                                {
                                                    // Samples a grid of 9 by 9 or 15 by 15 points across
                                                    // the box, clamped to the image. For example, a 300
                                                    // px wide box with 9 samples checks every 37.5 px.
                                                    // Any occupied sample rejects this phrase here.
                                                    arr_count = (!this.info.Bool3 || turnTo90deg) ? 9 : 15;
                                                    int[] colArr = new int[arr_count];
                                                    int[] rowArr = new int[arr_count];

                                                    for (int i2 = 0; i2 < arr_count; i2++)
                                                    {
                                                        colArr[i2] = Math.Min(width - 1, posX + (int)(i2 * thisRect.Width / (arr_count - 1)));
                                                        rowArr[i2] = Math.Min(height - 1, posY + (int)(i2 * thisRect.Height / (arr_count - 1)));
                                                    }

                                                    bool filled = false;
                                                    for (int h = 0; h < arr_count; h++)
                                                    {
                                                        if (filled) { break; }

                                                        for (int w = 0; w < arr_count; w++)
                                                        {
                                                            if (!isFree[colArr[h], rowArr[w]])
                                                            {
                                                                filled = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    if (filled == false)
                                                    {
                                                        // Moves the origin to the box corner. For a turned
                                                        // word it also shifts right by the box width, then
                                                        // rotates 90 degrees clockwise, so the path runs
                                                        // downward inside the box.
                                                        graphics.TranslateTransform(pt.X, pt.Y);
                                                        if (turnTo90deg)
                                                        {
                                                            graphics.TranslateTransform(thisRect.Width, 0);
                                                            graphics.RotateTransform(90);
                                                        }

                                                        try
                                                        {
                                                            // Typographic portraits, and the other non-Grammy
                                                            // styles with Bool7 set, use the original image's
                                                            // color at the box corner. Otherwise a random one of
                                                            // the four brushes is used. Drawing errors are
                                                            // swallowed.
                                                            if (isTypographicPortrait || (!isGrammyArt && this.info.Bool7))
                                                            {
                                                                using (SolidBrush sb = new SolidBrush(orgImg.GetPixel(posX, posY)))
                                                                {
                                                                    graphics.FillPath(sb, arr_gp[ft_i, k]);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                graphics.FillPath(colors == null ? Brushes.Black : colors[rand.Next(colors.Length)], arr_gp[ft_i, k]);
                                                            }
                                                        }
                                                        catch { }

                                                        // The transform is reset before the next word,
                                                        // because the translations build on each other.
                                                        graphics.ResetTransform();

                                                        isFilled = ft_i < 4;
                                                        if (turnTo90deg) loop++;

                                                        // Marks the box plus a margin as used. The margin is
                                                        // Int2 percent of half the box's perimeter; for
                                                        // example, Int2 = 2 on a 200 by 50 box gives 2 * 250
                                                        // / 200 = 2 px. The outer loop walks horizontal
                                                        // offsets and the inner loop walks vertical offsets,
                                                        // clipped to the image.
                                                        int margin = (int)((info.Int2 * (thisRect.Width + thisRect.Height)) / 200);
                                                        for (int y1 = -margin; y1 < thisRect.Width + margin; y1++)
                                                        {
                                                            for (int x = -margin; x < thisRect.Height + margin; x++)
                                                            {
                                                                int x1 = (int)(pt.X + y1);
                                                                int y = (int)(pt.Y + x);
                                                                if (x1 >= 0 && y >= 0 && x1 < width && y < height)
                                                                {
                                                                    isFree[x1, y] = false;
                                                                }
                                                            }
                                                        }

                                                        counter[ft_i]++;
                                                        // Moves start to the phrase after the one just
                                                        // placed, so neighboring words rotate through the
                                                        // list.
                                                        start = (start + n2 + 1) % arr_text.Length;
                                                        posX += (int)thisRect.Width;

                                                        break;
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Disposes every cached path. The loop bound is fontSize.Length because arr_count
                // is reassigned inside the placement loop.
                for (int ft_i = 0; ft_i < fontSize.Length; ft_i++)
                {
                    counter[ft_i] = 0;
                    for (int str_i = 0; str_i < arr_text.Length; str_i++)
                    {
                        arr_gp[ft_i, str_i].Dispose();
                        arr_gp[ft_i, str_i] = null;
                    }
                }
            }

            return dstImg;
        }
        #endregion ApplyText

        FourColorGradient fourColorGradient2 = new FourColorGradient(EffectType.FourColorGradient);

        /// <summary>
        /// The number of paths sets how many word-art presets exist, and indices below the count
        /// select the natural-shape mask in SetParam.
        /// </summary>
        public List<GraphicsPath> gp = new List<GraphicsPath>();

        /// <summary>
        /// These stay false until InitParams runs, so before that every method takes its final else
        /// branch.
        /// </summary>
        bool isGrammyArt = false;
        bool isTypographicPortrait = false;
        bool isBusinessWordArt = false;
        bool isWordArt = false;
    }
}
