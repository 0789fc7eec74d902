/*
 * Cuts the source into a grid of Int1 columns by Int2 rows and may run each tile through a filter
 * with that tile's own settings. The tiles are redrawn on a Color1 background with Int3-pixel
 * gaps, and ApplyBrush then merges the result with the source. Per-tile settings live in 20 by 20
 * int or colour grids, which Init allocates by effect type and RandomColors fills. Apply creates
 * the filter for the type once, sets new values for each tile, and disposes it at the end.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Panels: Arranges several images to a grid. The kinds the filter collection builds
    /// share the tile filters: PanelsCtrCtr Hue, PanelsOneFour HSLCorrection, PanelsStacked
    /// NeonArt, PanelsTripleS UnsharpMask, PanelsTwoPice Psychedelic, PanelsUpDown BlackWhite;
    /// PanelsCenter keeps the tiles as they are.</summary>
    /// <category>Pop Art</category>
    public class Panels : Filter
    {
        /// <summary>
        /// This is the upper bound for columns and rows and also the side of the per-tile settings
        /// grids.
        /// </summary>
        const int MAX_SIZE = 20;

        public override void Init()
        {
            // Int1 and Int2 are the column and row counts, default 4 with range 1 to 20. Int3 is
            // the gap in pixels, 0 to 200. Color1 is the background.
            info.Initialize(base.effectType, false, false, true, new IntParameter((LanguageItem)796, 4, 1, MAX_SIZE, (LanguageItem)346), new IntParameter((LanguageItem)893, 4, 1, MAX_SIZE, (LanguageItem)659),
                new IntParameter((LanguageItem)791, 0, 0, 200, (LanguageItem)334, "px"), null, null, null, null, null,
                new ColorParameter(Color.White, (LanguageItem)205), null, null, null, null);

            // Only the grids that the type's tile filter reads are allocated: two int grids for
            // the Psychedelic kinds, one int grid for the hue kinds, and two colour grids for the
            // colour kinds.
            if (base.effectType == EffectType.PAPP_Panels_Psychedelic || base.effectType == EffectType.PanelsTwoPice)
            {
                info.SetInts(ref info.ints1, MAX_SIZE);
                info.SetInts(ref info.ints2, MAX_SIZE);
            }
            else if (base.effectType == EffectType.PAPP_Panels_Hue || base.effectType == EffectType.PanelsCtrCtr
                || base.effectType == EffectType.PAPP_Panels_HSLCorrection || base.effectType == EffectType.PanelsOneFour)
            {
                info.SetInts(ref info.ints1, MAX_SIZE);
            }
            else if (base.effectType == EffectType.PAPP_Panels_NeonArt || base.effectType == EffectType.PanelsStacked
                || base.effectType == EffectType.PAPP_Panels_UnsharpMask || base.effectType == EffectType.PanelsTripleS
                || base.effectType == EffectType.PAPP_Panels_BlackWhite || base.effectType == EffectType.PanelsUpDown)
            {
                info.SetColors(ref info.colors1, MAX_SIZE);
                info.SetColors(ref info.colors2, MAX_SIZE);
            }
            // RandomColors reads Int1 and Int2, so it must run after Initialize has set them.
            RandomColors();
        }
        public override void RandomValues()
        {
            // Columns and rows get the same count, 2 to 10; the gap is either 0 or a value from 0
            // to 10 pixels.
            info.Int1 = info.Int2 = 2 + rand.Next(9);
            info.Int3 = Utility.Rand(rand, 100) > 50 ? 0 : rand.Next(11);
            RandomColors();
        }
        public override void RandomColors()
        {
            int n = info.Int1;
            int m = info.Int2;

            // color gradient
            int firstHue = Utility.Rand(rand, 361);

            // The whole 20 by 20 grid is filled, not just n by m, so a later change of counts
            // still finds values.
            for (int y = 0; y < MAX_SIZE; y++)
            {
                for (int x = 0; x < MAX_SIZE; x++)
                {
                    if (base.effectType == EffectType.PAPP_Panels_Psychedelic || base.effectType == EffectType.PanelsTwoPice)
                    {
                        info.SetInt1(Utility.Rand(rand, MAX_SIZE, 81), x, y);
                        // The upper bound of the second value depends on whether the first value
                        // exceeds 50.
                        info.SetInt2(Utility.Rand(rand, 8, info.GetInt1(x, y) > 50 ? 13 : 33), x, y);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_HSLCorrection || base.effectType == EffectType.PanelsOneFour)
                    {
                        // The hue grows with the product of the 1-based column and row. With n = m
                        // = 2 and firstHue 10, tile (0,0) gets 100, (1,0) gets 190, and (1,1) gets
                        // 370 mod 360 = 10. n and m are at least 1 by their parameter range.
                        info.SetInt1((firstHue + ((x + 1) * (y + 1) * 360) / (n * m)) % 360, x, y);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_Hue || base.effectType == EffectType.PanelsCtrCtr)
                    {
                        // Each tile gets a random hue shift from -180 to 180.
                        info.SetInt1(-180 + Utility.Rand(rand, 361), x, y);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_NeonArt || base.effectType == EffectType.PanelsStacked
                         || base.effectType == EffectType.PAPP_Panels_UnsharpMask || base.effectType == EffectType.PanelsTripleS
                         || base.effectType == EffectType.PAPP_Panels_BlackWhite || base.effectType == EffectType.PanelsUpDown)
                    {
                        info.SetColor1(ColorSpace.PMS.RandomColor(rand, true), x, y);
                        info.SetColor2(ColorSpace.PMS.RandomColor(rand, true), x, y);
                    }
                }
            }
        }
        public override IFilter Clone()
        {
            return base.Clone(new Panels(base.effectType));
        }

        /// <summary>
        /// There are nine preview presets, matching SetParam indexes 0 to 8.
        /// </summary>
        public override int GetParamCount()
        {
            return 9;
        }
        /// <summary>
        /// Indexes 0 to 8 give square grids of 2 to 10. The gap is 5 pixels for indexes 0 to 2, 2
        /// for 3 to 6, and 1 for 7 and 8.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 2 + index;
            info.Int2 = 2 + index;
            info.Int3 = 5;
            if (index > 2)
                info.Int3 = 2;
            if (index > 6)
                info.Int3 = 1;
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        public Panels(EffectType effectType)
        {
            base.effectType = effectType;
            Init();
        }

        /// <summary>Arranges several images to a grid.</summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            int horizontalCount = info.Int1;
            int verticalCount = info.Int2;
            int borderSize = info.Int3;

            // The canvas grows by one gap per inner seam in each direction; a 3 by 3 grid with gap
            // 5 adds 10 pixels each way.
            Bitmap bgImg = MyImage.NewImage(srcImg, srcImg.Width + (horizontalCount - 1) * borderSize,
                srcImg.Height + (verticalCount - 1) * borderSize, info.Color1);
            Graphics g = Graphics.FromImage(bgImg);

            // Filter
            Psychedelic filterPsychedelic = null;
            Hue filterHue = null;
            HSLCorrection filterHSLCorrection = null;
            NeonArt filterNeonArt = null;
            UnsharpMask filterUnsharpMask = null;
            Threshold filterThreshold = null;

            if (base.effectType == EffectType.PAPP_Panels_Psychedelic || base.effectType == EffectType.PanelsTwoPice)
            {
                filterPsychedelic = new Psychedelic();
            }
            else if (base.effectType == EffectType.PAPP_Panels_Hue || base.effectType == EffectType.PanelsCtrCtr)
            {
                filterHue = new Hue();
            }
            else if (base.effectType == EffectType.PAPP_Panels_HSLCorrection || base.effectType == EffectType.PanelsOneFour)
            {
                filterHSLCorrection = new HSLCorrection();
            }
            else if (base.effectType == EffectType.PAPP_Panels_NeonArt || base.effectType == EffectType.PanelsStacked)
            {
                filterNeonArt = new NeonArt();
            }
            else if (base.effectType == EffectType.PAPP_Panels_UnsharpMask || base.effectType == EffectType.PanelsTripleS)
            {
                filterUnsharpMask = new UnsharpMask(EffectType.PAPP_NeonGlow);
                // Every tile uses this fixed strength; only Color1 changes per tile.
                filterUnsharpMask.info.Int1 = MAX_SIZE;
            }
            else if (base.effectType == EffectType.PAPP_Panels_BlackWhite || base.effectType == EffectType.PanelsUpDown)
            {
                filterThreshold = new Threshold();
                filterThreshold.info.Int1 = 128;
            }
            else   // Panels_Original
            { }

            // create new image with horizontalCount x verticalCount images
            int singleImgWidth = srcImg.Width / horizontalCount + 1;
            // Tiles are one pixel larger than an even share, so the last tile takes the remainder:
            // width 100 in 3 columns gives 34, 34 and 32.
            int singleImgHeight = srcImg.Height / verticalCount + 1;

            Bitmap dstImg = null, resultImage = null;
            for (int y = 0; y < verticalCount; y++)
            {
                // Row heights follow the same rule as column widths.
                int imgHeight = y == (verticalCount - 1) ? srcImg.Height - y * singleImgHeight : singleImgHeight;
                for (int x = 0; x < horizontalCount; x++)
                {
                    // The remainder can be zero: width 12 in 4 columns gives tiles of 4, 4, 4 and
                    // 0, so the fourth column is skipped and stays background.
                    int imgWidth = x == (horizontalCount - 1) ? srcImg.Width - x * singleImgWidth : singleImgWidth;

                    // make sure that images are larger than zero or else the exception "SystemArgumentException: Parameter is not valid".
                    if (imgWidth <= 0 || imgHeight <= 0)
                        continue;

                    // Each tile is a separate copy, disposed after it is drawn.
                    dstImg = MyImage.Clone(srcImg, new Rectangle(x * singleImgWidth, y * singleImgHeight, imgWidth, imgHeight));

                    // apply cool stuff
                    if (base.effectType == EffectType.PAPP_Panels_Psychedelic || base.effectType == EffectType.PanelsTwoPice)
                    {
                        filterPsychedelic.info.Int1 = info.GetInt1(x, y);
                        filterPsychedelic.info.Int2 = info.GetInt2(x, y);
                        resultImage = filterPsychedelic.Apply(dstImg);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_Hue || base.effectType == EffectType.PanelsCtrCtr)
                    {
                        filterHue.info.Int1 = info.GetInt1(x, y);
                        resultImage = filterHue.Apply(dstImg);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_HSLCorrection || base.effectType == EffectType.PanelsOneFour)
                    {
                        filterHSLCorrection.info.Int1 = info.GetInt1(x, y);
                        resultImage = filterHSLCorrection.Apply(dstImg);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_NeonArt || base.effectType == EffectType.PanelsStacked)
                    {
                        // Each tile takes its own colour pair from the grids at (x, y).
                        filterNeonArt.Color1 = info.GetColor1(x, y);
                        filterNeonArt.Color2 = info.GetColor2(x, y);
                        resultImage = filterNeonArt.Apply(dstImg);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_UnsharpMask || base.effectType == EffectType.PanelsTripleS)
                    {
                        filterUnsharpMask.info.Color1 = info.GetColor1(x, y);
                        resultImage = filterUnsharpMask.Apply(dstImg);
                    }
                    else if (base.effectType == EffectType.PAPP_Panels_BlackWhite || base.effectType == EffectType.PanelsUpDown)
                    {
                        filterThreshold.Color1 = info.GetColor1(x, y);
                        filterThreshold.Color2 = info.GetColor2(x, y);
                        resultImage = filterThreshold.Apply(dstImg);
                    }
                    else   // Panels_Original
                    {
                        resultImage = dstImg;
                    }

                    if (resultImage != null)
                    {
                        // Tiles are drawn at their own size, not stretched; each position adds one
                        // gap for every earlier column or row.
                        g.DrawImage(resultImage, new Rectangle(x * singleImgWidth + (x > 0 ? x * borderSize : 0),
                            y * singleImgHeight + (y > 0 ? y * borderSize : 0), resultImage.Width, resultImage.Height),
                            0, 0, resultImage.Width, resultImage.Height, GraphicsUnit.Pixel);

                        Utility.DisposeImage(ref resultImage);
                    }

                    Utility.DisposeImage(ref dstImg);
                }
            }

            // Only the filter created for this type is non-null, so only that one is disposed.
            if (filterPsychedelic != null)
                filterPsychedelic.Dispose();
            if (filterHue != null)
                filterHue.Dispose();
            if (filterHSLCorrection != null)
                filterHSLCorrection.Dispose();
            if (filterNeonArt != null)
                filterNeonArt.Dispose();
            if (filterUnsharpMask != null)
                filterUnsharpMask.Dispose();
            if (filterThreshold != null)
                filterThreshold.Dispose();

            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, bgImg);
        }
    }
}
