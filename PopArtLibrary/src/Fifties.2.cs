/*
 * Paints a pattern of repeated circles, arches and stripes in up to five palette colors over a
 * background, then passes the source and the drawing to ApplyBrush. Init declares one int
 * (columns), one bool (square output), five colors and a list value that picks the layout;
 * RandomValues and SetParam fill these, and Apply reads them through info. Apply derives a square
 * cell size from the image width and column count, chooses a layout by List1, and builds every
 * layout from the three private DrawCircle overloads or direct FillEllipse calls. In all layouts,
 * shapes drawn later cover earlier ones, so the drawing order decides which color shows.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary {
    public class Fifties : Filter {

        public override void Init() {
            effectType = EffectType.Fifties;
            info.Initialize(effectType, false, true, true,
                new IntParameter[] { new IntParameter(LanguageItem.MINIMUM_SIDE, 6, 1, 100, LanguageItem.NUMBER_OF_CIRCLES, "") },
                new BoolParameter[] { new BoolParameter(LanguageItem.SQUARE, false, LanguageItem.CHECK_BOX_IF_NEED_SQUARE_SHAPE) },
                new ColorParameter[] {
                    new ColorParameter(Color.White, LanguageItem.BACKGROUND_COLOR_2),
                    new ColorParameter(Color.FromArgb(246, 145, 27), LanguageItem.CIRCLE_COLOR_1),
                    new ColorParameter(Color.FromArgb(253, 192, 13), LanguageItem.CIRCLE_COLOR_2),
                    new ColorParameter(Color.FromArgb(200, 218, 41), LanguageItem.CIRCLE_COLOR_3),
                    new ColorParameter(Color.FromArgb(162, 59, 26), LanguageItem.CIRCLE_COLOR_4) },
                new ListParameter[] { new ListParameter(LanguageItem.TYPE_OF_EFFECT, 0, 0, 6, LanguageItem.TYPE_OF_EFFECT_2, "") });
        }

        /// <summary>
        /// After the generic randomization, this sets the column count, makes square output rare
        /// (Rand over 100 must exceed 90), and replaces all five colors with one random palette so
        /// that they match each other.
        /// </summary>
        public override void RandomValues() {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 1, 10);
            info.Bool1 = Utility.Rand(rand, 100) > 90;
            Color[] colors = MyPaletteList.RandomPalette(rand, 5);
            for (int i = 0; i < 5; i++) {
                info.colorPar[i].Value = colors[i];
            }
        }

        public override IFilter Clone() {
            return Clone(new Fifties());
        }

        public override int GetParamCount() {
            // There are six column counts for each of seven layouts, 42 presets in all, which
            // SetParam decodes.
            return 7 * 6;
        }

        public override int GetParamMainIndex() {
            return 3;
        }

        /// <summary>
        /// Decodes a preset index into a column count and a layout. For example, index 20 gives
        /// Int1 = 1 + 20 % 6 = 3 and List1 = 20 / 6 = 3; square output is always turned off.
        /// </summary>
        public override void SetParam(int index) {
            info.RandomValues(rand);
            info.Int1 = 1 + index % 6;
            info.Bool1 = false;
            info.List1 = index / 6;
        }

        public override string GetParamName(int language, int index) {
            // Only the layout number is shown, so the six presets of one layout share the same
            // name.
            return info.listPar[0].GetName(language) + " = " + (index / 6).ToString();
        }

        public Fifties() {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int cols = info.Int1;
            int rows = cols;
            float block;
            // Cell size in pixels is the image width divided by the column count, and never below
            // 1. For example, width 600 with 6 columns gives block 100.
            block = block = Math.Max(1, (float)width / (float)cols);

            Bitmap imgDst;
            // In square mode the canvas is width by width and rows equals cols, so cols cells of
            // size block fill it exactly.
            if (info.Bool1) {
                imgDst = MyImage.NewImage(srcImg, width, width, info.Color1);
            } else {
                // Otherwise one row is added to cover the partial last row. For example, height
                // 450 with block 100 gives (int)4.5 + 1 = 5 rows.
                rows = (int)Math.Max(1, height / block) + 1;
                imgDst = MyImage.NewImage(srcImg, info.Color1);
            }
            Graphics g = Graphics.FromImage(imgDst);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush brush1 = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);
            SolidBrush brush3 = new SolidBrush(info.Color3);
            SolidBrush brush4 = new SolidBrush(info.Color4);
            SolidBrush brush5 = new SolidBrush(info.Color5);

            int type = info.List1;
            // size2 is half a cell and size8 an eighth. The stripe layouts step their shapes in
            // size8 units and use size2 as the shape height.
            float size2 = block / 2;
            float size8 = block / 8;
            // Layouts 2 and 3 split each cell into two half-height bands. The top band stacks
            // shapes from offset 4 down to 0 eighths, and the bottom band stacks them from 0 up to
            // 4 with the colors reversed, so the colors run in opposite directions in the two
            // bands.
            if (type == 2 || type == 3) {
                for (int j = 0; j < rows; j++) {
                    for (int i = 0; i < cols; i++) {
                        float x = i * block;
                        float y = j * block;
                        DrawCircle(g, brush2, x, y, size2, size8, 4, 1);
                        DrawCircle(g, brush3, x, y, size2, size8, 3, 1);
                        DrawCircle(g, brush4, x, y, size2, size8, 2, 1);
                        DrawCircle(g, brush5, x, y, size2, size8, 1, 1);
                        DrawCircle(g, brush1, x, y, size2, size8, 0, 1);
                        y = j * block + size2;
                        DrawCircle(g, brush5, x, y, size2, size8, 0, 2);
                        DrawCircle(g, brush4, x, y, size2, size8, 1, 2);
                        DrawCircle(g, brush3, x, y, size2, size8, 2, 2);
                        DrawCircle(g, brush2, x, y, size2, size8, 3, 2);
                        DrawCircle(g, brush1, x, y, size2, size8, 4, 2);
                        // Layout 2 also puts four concentric circles in the top-left quarter and,
                        // with the color order reversed, in the bottom-right quarter. Each inner
                        // offset is half of what it trims from the diameter (7/40 against 13/20,
                        // 6/20 against 8/20), which keeps the circles centered.
                        if (type == 2) {
                            // The outer circle is 8/9 of the quarter and is centered in it. For
                            // example, block 90 gives size2 45, blockSize 40 and an inset of 2.5.
                            float blockSize = size2 * 8f / 9f;
                            x = i * block + (size2 - blockSize) / 2;
                            y = j * block + (size2 - blockSize) / 2;
                            g.FillEllipse(brush2, x, y, blockSize, blockSize);
                            g.FillEllipse(brush3, x + blockSize * 7f / 40f, y + blockSize * 7f / 40f, blockSize * 13f / 20f, blockSize * 13f / 20f);
                            g.FillEllipse(brush4, x + blockSize * 6f / 20f, y + blockSize * 6f / 20f, blockSize * 8f / 20f, blockSize * 8f / 20f);
                            g.FillEllipse(brush5, x + blockSize * 8f / 20f, y + blockSize * 8f / 20f, blockSize * 4f / 20f, blockSize * 4f / 20f);
                            x += size2;
                            y += size2;
                            g.FillEllipse(brush5, x, y, blockSize, blockSize);
                            g.FillEllipse(brush4, x + blockSize * 7f / 40f, y + blockSize * 7f / 40f, blockSize * 13f / 20f, blockSize * 13f / 20f);
                            g.FillEllipse(brush3, x + blockSize * 6f / 20f, y + blockSize * 6f / 20f, blockSize * 8f / 20f, blockSize * 8f / 20f);
                            g.FillEllipse(brush2, x + blockSize * 8f / 20f, y + blockSize * 8f / 20f, blockSize * 4f / 20f, blockSize * 4f / 20f);
                        }
                    }
                }
            } else if (type == 4) {
                SolidBrush[] brushArray = { brush1, brush2, brush3, brush4, brush5 };
                // draw horizontal bands
                for (int j = 0; j < rows; j++) {
                    float y = j * block;
                    int i = 0;
                    float x;
                    // The loop runs until the shape lies wholly past the left edge (x < -size2),
                    // and it leaves x there for the return pass.
                    for (x = width; x >= -size2; ) {
                        DrawCircle(g, brushArray[i % 5], x, y, size2, size8, 0, 1);
                        x -= size8;
                        i++;
                    }
                    y = j * block + size2;
                    // Remaps the counter so that brushArray[4 - i % 5] starts with the brush last
                    // used on the way left and then steps backward through the palette. For
                    // example, 7 shapes leave i = 7 and last index 1; i becomes 4 - 1 = 3, which
                    // gives indexes 1, 0, 4, 3 and so on.
                    i = i - 1;
                    i = i % 5;
                    i = 4 - i;
                    while (x <= width) {
                        DrawCircle(g, brushArray[4 - i % 5], x, y, size2, size8, 0, 2);
                        x += size8;
                        i++;
                    }
                }
            } else if (type == 5 || type == 6) {
                for (int j = -1; j < rows; j++) {
                    for (int i = -1; i < cols; i++) {
                        // The two outer circles are centered on the cell's bottom-right corner: x
                        // + blockSize / 2 works out to i * block + size2 + block / 2, which equals
                        // (i + 1) * block.
                        float blockSize = block * 96 / 100;
                        float x = i * block + size2 + (block - blockSize) / 2;
                        float y = j * block + size2 + (block - blockSize) / 2;
                        g.FillEllipse(brush2, x, y, blockSize, blockSize);
                        blockSize = block * 45 / 60;
                        x = i * block + size2 + (block - blockSize) / 2;
                        y = j * block + size2 + (block - blockSize) / 2;
                        g.FillEllipse(brush3, x, y, blockSize, blockSize);
                        // Sizes and offsets are in 122nds of a block, so a block of 122 px uses
                        // the numerators as pixels. The first group drifts toward the cell's
                        // top-left corner, and the second (offset 66 plus size 56 equals 122)
                        // touches the far corner. Layouts 5 and 6 differ only in the colors of the
                        // second group.
                        if (j >= 0 && i >= 0) {
                            blockSize = block * 84f / 122f;
                            x = i * block;
                            y = j * block;
                            g.FillEllipse(brush5, x, y, blockSize, blockSize);
                            blockSize = block * 58f / 122f;
                            x = i * block + block * 8f / 122f;
                            y = j * block + block * 8f / 122f;
                            g.FillEllipse(brush2, x, y, blockSize, blockSize);
                            blockSize = block * 36f / 122f;
                            x = i * block + block * 14f / 122f;
                            y = j * block + block * 14f / 122f;
                            g.FillEllipse(brush3, x, y, blockSize, blockSize);
                            blockSize = block * 22f / 122f;
                            x = i * block + block * 18f / 122f;
                            y = j * block + block * 18f / 122f;
                            g.FillEllipse(brush1, x, y, blockSize, blockSize);
                            blockSize = block * 56f / 122f;
                            x = i * block + block * 66f / 122f;
                            y = j * block + block * 66f / 122f;
                            g.FillEllipse(type == 5 ? brush5 : brush4, x, y, blockSize, blockSize);
                            blockSize = block * 36f / 122f;
                            x = i * block + block * 80f / 122f;
                            y = j * block + block * 80f / 122f;
                            g.FillEllipse(type == 5 ? brush2 : brush1, x, y, blockSize, blockSize);
                            blockSize = block * 22f / 122f;
                            x = i * block + block * 90f / 122f;
                            y = j * block + block * 90f / 122f;
                            g.FillEllipse(type == 5 ? brush1 : brush5, x, y, blockSize, blockSize);
                        }
                    }
                }
            } else {
                for (int j = -1; j < rows; j++) {
                    // One extra column and the j = -1 row let the shifted copies reach the left
                    // and top edges, while the unshifted shapes are limited to the real cells.
                    for (int i = 0; i < cols + 1; i++) {
                        if (j >= 0 && i < cols) DrawCircle(g, brush1, brush2, brush3, brush4, i * block, j * block, block);
                        // Layout 0 swaps the second and fourth brushes in the shifted copies, so
                        // they differ in color from the main grid.
                        if (type == 0)
                            DrawCircle(g, brush1, brush4, brush3, brush2, i * block - size2, j * block + size2, block);
                        else
                            DrawCircle(g, brush1, brush2, brush3, brush4, i * block - size2, j * block + size2, block);
                    }
                }
            }
            brush1.Dispose();
            brush2.Dispose();
            brush3.Dispose();
            brush4.Dispose();
            brush5.Dispose();
            g.Dispose(); g = null;

            return ApplyBrush(srcImg, imgDst);
        }

        /// <summary>
        /// Builds one arch from nine nested shapes. Each one is smaller by the given percentage,
        /// and brush1 is repeated between the colors so that background-colored gaps separate the
        /// rings.
        /// </summary>
        private void DrawCircle(Graphics g, SolidBrush brush1, SolidBrush brush2, SolidBrush brush3, SolidBrush brush4, float x, float y, float s) {
            DrawCircle(g, brush1, x, y, s, 0);
            DrawCircle(g, brush2, x, y, s, 8);
            DrawCircle(g, brush1, x, y, s, 30);
            DrawCircle(g, brush3, x, y, s, 35);
            DrawCircle(g, brush1, x, y, s, 45);
            DrawCircle(g, brush3, x, y, s, 50);
            DrawCircle(g, brush1, x, y, s, 66);
            DrawCircle(g, brush4, x, y, s, 70);
            DrawCircle(g, brush1, x, y, s, 78);
        }

        /// <summary>
        /// Draws a circle shrunk by percentage and centered in an s-by-s square, plus a rectangle
        /// of the same width running from the circle's middle down one full size. For example, s
        /// 100 and 30% give a 70x70 circle at (15,15) and a 70x100 rectangle at (15,50).
        /// </summary>
        private void DrawCircle(Graphics g, SolidBrush solidBrush, float x, float y, float size, float percentage) {
            float blockSize = size * percentage / 100;
            float d2 = blockSize / 2;
            g.FillEllipse(solidBrush, x + d2, y + d2, size - blockSize, size - blockSize);
            g.FillRectangle(solidBrush, x + d2, y + d2 + (size - blockSize) / 2, size - blockSize, size);
        }

        /// <summary>
        /// Draws a circle of width s2 shifted d1 eighths to the right, plus an eighth-wide strip a
        /// further d2 eighths along. The shape reaches half a pixel above and below the band, so
        /// bands placed next to each other overlap.
        /// </summary>
        private void DrawCircle(Graphics g, SolidBrush solidBrush, float x, float y, float s2, float s8, int d1, int d2) {
            g.FillEllipse(solidBrush, x + d1 * s8, y - 0.5f, s2, s2 + 1);
            g.FillRectangle(solidBrush, x + d1 * s8 + d2 * s8, y - 0.5f, s8, s2 + 1);
        }

    }
}
