/*
 * Breaks the picture into a grid of square bricks and removes, fills or lifts them, with more
 * damage past a split column. Apply draws textured grout lines, then walks the grid column by
 * column. Columns past the split get holes with rising probability and may mark cells in vs, while
 * earlier columns get only occasional holes or fills. A second pass, when Bool2 is set, cuts each
 * marked cell from the source, shapes it with Cube, resizes it and sometimes moves or tilts it,
 * then paints it or exports it as a layer. DrawBlackHole paints holes in Color1 or makes them
 * transparent.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class Shatter : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Shatter;
            // Int1 is the number of columns and Int2 the split position in percent; Bool1 tilts
            // lifted bricks, Bool2 lifts bricks out of holes, Bool3 makes holes transparent and
            // Color1 colours them.
            info.Initialize(effectType, false, true, true,
                new IntParameter(LanguageItem.NumberOfBricks, 20, 2, 100, LanguageItem.Number, ""),
                new IntParameter(LanguageItem.BrickTransparency, 50, 0, 100, LanguageItem.PerCent, "%"), null, null,
                new BoolParameter(LanguageItem.RotateBricks, true, LanguageItem.Set_Rotate_random_brick_tilt_angle),
                new BoolParameter(LanguageItem.DigBrickWhereMissing, true, LanguageItem.DigBrickIfNotPresent),
                new BoolParameter(LanguageItem.TransparentBackground, false, LanguageItem.BackgroundBecomesTransparent),
                null,
                new ColorParameter(LanguageItem.BackgroundColor, Color.Black, LanguageItem.ColorOfMissingBricks),
                null, null, null, null
            );
            info.ExportAsLayers = true;
        }

        public override IFilter Clone()
        {
            return Clone(new Shatter());
        }

        public override int GetParamCount()
        {
            return 6 * 4;
        }

        public override int GetParamMainIndex()
        {
            return 6;
        }

        public override void SetParam(int index)
        {
            // Presets 0..11 and 12..23 share brick counts of 8 to 30 in steps of 2; only the first
            // half lifts bricks.
            if (index < 12)
            {
                info.Int1 = 8 + 2 * index;
                info.Bool2 = true;
            }
            else
            {
                info.Int1 = 8 + 2 * (index - 12);
                info.Bool2 = false;
            }
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 2);
        }

        /// <summary>
        /// Two gamma-adjusted copies of the source: the first textures the grout lines, the second
        /// fills occasional cells on the intact side.
        /// </summary>
        private GammaCorrection gammaCorrection1 = new GammaCorrection(120);
        private GammaCorrection gammaCorrection2 = new GammaCorrection(60);
        private Cube cube = new Cube();

        public Shatter()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.Inglés);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            layerInfo.Clear();
            int width = srcImg.Width, height = srcImg.Height;
            cube.info.Bool1 = true;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.None;
            int size = info.Int1;
            // Cell side in pixels, at least 8: 800 px wide with 20 bricks gives 40. reduce is the
            // grout width (40 / 14 truncates to 2) and offset is half of it, which keeps fills
            // inside the lines.
            float wh = Math.Max(8, (float)width / size);
            int reduce = (int)Math.Max(2, wh / 14);
            int offset = reduce / 2;
            // The grid has size + 1 columns and enough rows to pass the bottom; 600 px high with
            // cell 40 gives 16 rows.
            int h = 1 + (int)(height / wh), w = size + 1;
            Bitmap img1 = gammaCorrection1.Apply(srcImg), img2 = gammaCorrection2.Apply(srcImg);
            TextureBrush brush = new TextureBrush(img1);
            SolidBrush solidBrush = new SolidBrush(info.Color1);
            // Lines run to max(w, h) so both directions cover the image whichever side is longer.
            for (int i = 0; i < Math.Max(w, h); i++)
            {
                g.FillRectangle(brush, i * wh, (float)0, (float)reduce, (float)height);
                g.FillRectangle(brush, (float)0, i * wh, (float)width, (float)reduce);
            }
            brush.Dispose();

            brush = new TextureBrush(img2);

            // vs marks cells whose brick is lifted in the second pass.
            bool[,] vs = new bool[w, h];
            // percent is the split column: Int2 50 with 21 columns gives 10, leaving 11 columns
            // with quarter thresholds at 12, 15 and 18.
            int percent = info.Int2 * w / 100, left = w - percent;
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    vs[i, j] = false;
                    if (i > percent)
                    {
                        // Clauses are tried in turn, so a column in the last quarter gets up to
                        // four chances at a hole, and any column past the split gets at least the
                        // last one.
                        if (i >= percent + (3 * left / 4) && Utility.Rand(rand, 100) > 50 ||
                            i >= percent + (2 * left / 4) && Utility.Rand(rand, 100) > 60 ||
                            i >= percent + (1 * left / 4) && Utility.Rand(rand, 100) > 70 ||
                            Utility.Rand(rand, 100) > 80
                            )
                        {
                            DrawBlackHole(g, solidBrush, dstImg, i, j, wh);
                        }
                        else if (
                            i > 0 && !vs[i - 1, j]
                            && j > 0 && !vs[i, j - 1]
                            && j < h - 1 && !vs[i, j + 1]
                            )
                        {
                            // With Bool2 the cell is dug and marked for lifting, always in the
                            // second half of the broken side and otherwise by chance.
                            if (info.Bool2 && (Utility.Rand(rand, 100) > 20 || i >= percent + (2 * left / 4)))
                            {
                                DrawBlackHole(g, solidBrush, dstImg, i, j, wh);
                                vs[i, j] = true;
                            }
                            else if (info.ExportAsLayers && exportLayers && !isPreview)
                            {
                                // For layer export, the cell is dug and its source pixels become a
                                // layer at the same place, so the layer fills the hole.
                                DrawBlackHole(g, solidBrush, dstImg, i, j, wh);
                                try
                                {
                                    Bitmap image = MyImage.Clone(srcImg, new RectangleF(i * wh, j * wh, wh, wh));
                                    if (image != null)
                                    {
                                        layerInfo.Add(new LayerInfo(image, LP.Text((int)language, LanguageItem.Brick) + (layerInfo.Count + 1).ToString(), (int)(i * wh), (int)(j * wh), 0, (int)(100)));
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    else
                    {
                        // On the intact side, holes appear only from three quarters of the split
                        // onward, and fills from the second gamma copy grow rarer toward the left
                        // edge; both are offset by half the grout width.
                        if (i >= 3 * percent / 4 && Utility.Rand(rand, 100) > 75)
                        {
                            DrawBlackHole(g, solidBrush, dstImg, i * wh + offset, j * wh + offset, wh);
                        }
                        else if (
                            i >= 3 * percent / 4 && Utility.Rand(rand, 100) > 80 ||
                            i >= 2 * percent / 4 && Utility.Rand(rand, 100) > 85 ||
                            i >= 1 * percent / 4 && Utility.Rand(rand, 100) > 90 ||
                            Utility.Rand(rand, 100) > 95)
                        {
                            g.FillRectangle(brush, i * wh + offset, j * wh + offset, wh, wh);
                        }
                    }
                }
            }
            // Second pass over the marked cells; anti-aliasing is only turned on when bricks are
            // rotated.
            if (info.Bool2)
            {
                if (info.Bool1)
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                }
                else
                {
                    g.SmoothingMode = SmoothingMode.None;
                }
                for (int i = 0; i < w; i++)
                {
                    for (int j = 0; j < h; j++)
                    {
                        if (vs[i, j])
                        {
                            try
                            {
                                float mw = wh;

                                // The brick side is usually shrunk to wh / (1 + 0..0.33), so 40 /
                                // 1.33 ≈ 30, and otherwise enlarged by up to 19% or 39%.
                                if (Utility.Rand(rand, 100) > 25)
                                {
                                    mw = wh / (1 + rand.Next(34) / 100f);
                                }
                                else if (Utility.Rand(rand, 100) > 50)
                                {
                                    mw = wh * (1 + rand.Next(20) / 100f);
                                }
                                else
                                {
                                    mw = wh * (1 + rand.Next(40) / 100f);
                                }
                                // The cut starts at the cell's corner, and a null cut skips this
                                // brick.
                                Bitmap image = MyImage.Clone(srcImg, new Rectangle((int)(i * wh), (int)(j * wh), (int)mw, (int)mw));
                                if (image == null) continue;

                                float x = i * wh, y = j * wh, angle = 0;
                                // Rarely, the brick is placed at a position drawn by Utility.Rand
                                // with i and j as bounds instead of at its own cell.
                                if (Utility.Rand(rand, 100) > 95)
                                {
                                    x = Utility.Rand(rand, i) * wh; y = Utility.Rand(rand, j) * wh;
                                }

                                cube.Apply(ref image);

                                if (info.Bool1)
                                {
                                    // Tilt of -15..15 degrees.
                                    angle = -15 + rand.Next(31);
                                    if (info.ExportAsLayers && exportLayers && !isPreview)
                                    {
                                        // Exported bricks stay alive inside layerInfo; painted
                                        // ones are disposed right after drawing.
                                        layerInfo.Add(new LayerInfo(image, LP.Text((int)language, LanguageItem.NormalBrick) + (layerInfo.Count + 1).ToString(), (int)(x), (int)(y), angle, (int)(100)));
                                    }
                                    else
                                    {
                                        MyImage.CloneWithEdge2(ref image);
                                        // g is transformed to the brick's rectangle and angle, the
                                        // brick is drawn at the origin, and the transform is reset
                                        // for the next brick.
                                        MyMath.RotateGraphics(g, new RectangleF(x, y, image.Width, image.Height), angle);
                                        g.DrawImage(image, 0, 0);
                                        g.ResetTransform();
                                        Utility.DisposeImage(ref image);
                                    }
                                }
                                else
                                {
                                    if (info.ExportAsLayers && exportLayers && !isPreview)
                                    {
                                        layerInfo.Add(new LayerInfo(image, LP.Text((int)language, LanguageItem.NormalBrick) + (layerInfo.Count + 1).ToString(), (int)(x), (int)(y), angle, (int)(100)));
                                    }
                                    else
                                    {
                                        g.DrawImage(image, x, y);
                                        Utility.DisposeImage(ref image);
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            // Only the brushes and gamma copies are freed; dstImg goes on to ApplyBrush and the
            // caller.
            brush.Dispose();
            solidBrush.Dispose();
            Utility.DisposeImage(ref img1);
            Utility.DisposeImage(ref img2);
            return ApplyBrush(srcImg, dstImg);
        }

        private void DrawBlackHole(Graphics g, SolidBrush solidBrush, Bitmap dstImg, int i, int j, float w)
        {
            // Converts cell indices to pixel coordinates.
            DrawBlackHole(g, solidBrush, dstImg, i * w, j * w, w);
        }

        private void DrawBlackHole(Graphics g, SolidBrush solidBrush, Bitmap dstImg, float x, float y, float w)
        {
            try
            {
                // Transparent holes cover one extra pixel in each direction, while coloured holes
                // cover exactly one cell; failures are ignored so one bad cell does not stop the
                // effect.
                if (info.Bool3)
                {
                    MyImage.MakeTransparent(dstImg, new RectangleF(x, y, w + 1, w + 1));
                }
                else
                {
                    g.FillRectangle(solidBrush, x, y, w, w);
                }
            }
            catch
            {

            }
        }
    }
}
