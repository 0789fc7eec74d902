/*
 * Splits the image into a grid of square cells with thin gutter lines and randomly clears,
 * repaints or lifts out cells to give a broken-tile look. Apply turns or mirrors the input by
 * info.List1, runs ApplyEffect and undoes that turn, so the effect's left-to-right gradient can
 * start from another side. ApplyEffect paints gutters and cells from two gamma-corrected copies,
 * records cleared cells in one grid and lifted tiles in another, joins the gutters between
 * neighbouring cleared cells, and, when Bool2 is set, pastes resized cube-processed tiles at
 * jittered positions. When layers are exported, tiles go into layerInfo instead of being drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Shatter : Filter
    {
        private GammaCorrection gammaCorrection1 = new GammaCorrection(120);
		private GammaCorrection gammaCorrection2 = new GammaCorrection(60);
        private Cube cube = new Cube();
		
		public Shatter(){ Init(); }
		
		public override IFilter Clone()
        {
			return Clone(new Shatter());
		}
        public override int GetParamCount()
        {
            return 24;
        }
        public override int GetParamMainIndex()
        {
            return 6;
        }
        /// <summary>
        /// Indexes 0-11 and 12-23 give the same column counts 8 to 30 in steps of 2, differing only
        /// in Bool2, e.g. index 13 gives Int1 = 10 with Bool2 false, and the main index 6 gives
        /// Int1 = 20 with Bool2 true.
        /// </summary>
        public override void SetParam(int index)
        {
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
            return info.TextInt1Bool1(language,1,2);
        }
		
		public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }
		
        /// <summary>
        /// List1 0 mirrors horizontally, 2 and 3 rotate by 90 or 270 degrees, and each inverse
        /// transform restores the original orientation. 1 runs directly. For any other value dstImg
        /// stays null and null is returned.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            Bitmap tmpImg = null;
            Bitmap tmpImg2 = null;
            Bitmap dstImg = null;
            if (info.List1 == 0)
            {
                tmpImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX)).Apply(srcImg);
                tmpImg2 = ApplyEffect(tmpImg, language);
                dstImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX)).Apply(tmpImg2);
            }
            else if (info.List1 == 1)
            {
                dstImg = ApplyEffect(srcImg, language);
            }
            else if (info.List1 == 2)
            {
                tmpImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone)).Apply(srcImg);
                tmpImg2 = ApplyEffect(tmpImg, language);
                dstImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone)).Apply(tmpImg2);
            }
            else if (info.List1 == 3)
            {
                tmpImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone)).Apply(srcImg);
                tmpImg2 = ApplyEffect(tmpImg, language);
                dstImg = (new RenleZa.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone)).Apply(tmpImg2);
            }

            // Both intermediates are released here; they stay null in the unrotated case.
            RenleZa.Utility.DisposeImage(ref tmpImg);
            RenleZa.Utility.DisposeImage(ref tmpImg2);
            return dstImg;
        }

        Bitmap ApplyEffect(Bitmap srcImg, LanguageType language)
        {
            // Layers are rebuilt on every run, so a previous result's tiles never remain.
            layerInfo.Clear();
            int width = srcImg.Width, height = srcImg.Height;
            cube.info.Bool1 = true;

            Bitmap dstImg = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.None;

            // Int1 is the wanted column count, e.g. 800x600 with Int1 = 10 gives n = 80 pixel
            // cells, gutter bh = 5, bw2 = 1 + 7 = 8 rows, and bw becomes 11 columns after the
            // increment.
            int bw = info.Int1;
            float n = Math.Max(8f, (float)width / bw);
            int bh = (int)Math.Max(2, n / 14.0f);
            int eh = bh / 2;
            int bw2 = 1 + (int)((float)height / n);
            bw++;


            // gammaCorrection1 supplies the gutter texture and gammaCorrection2 supplies the
            // repainted cells; a TextureBrush tiles from the image origin, so each cell shows the
            // matching pixels of its copy.
            Bitmap tmpImg = gammaCorrection1.Apply(srcImg);
            Bitmap tmpImg2 = gammaCorrection2.Apply(srcImg);

            TextureBrush brush = new TextureBrush(tmpImg);
            SolidBrush brush2 = new SolidBrush(info.Color1);

            // Iterating to the larger count of columns and rows lets one loop draw both vertical
            // and horizontal gutters across the whole image.
            for (int i = 0; i < Math.Max(bw, bw2); i++)
            {
                g.FillRectangle(brush, i * n, 0, bh, height);
                g.FillRectangle(brush, 0, i * n, width, bh);
            }

            brush.Dispose(); 
			brush = new TextureBrush(tmpImg2);
            // tmpArr marks cells whose source tile is lifted and pasted later, while tmpArr2 marks
            // cells cleared by DrawBlackHole for the gutter-joining pass.
            bool[,] tmpArr = new bool[bw, bw2];
            bool[,] tmpArr2 = new bool[bw, bw2];
            // Int2 is a percentage splitting the columns, e.g. Int2 = 50 with bw = 11 gives prob =
            // 5 columns on the left and prob2 = 6 on the right.
            int prob = info.Int2 * bw / 100;
            int prob2 = bw - prob;

            for (int i = 0; i < bw; i++)
            {
                for (int j = 0; j < bw2; j++)
                {
                    tmpArr[i, j] = false;
                    tmpArr2[i, j] = false;

                    if (i > prob)
                    {
                        // Each test draws a fresh random number, and columns farther right pass
                        // more thresholds, e.g. with prob 5 and prob2 6 the limits are columns 6,
                        // 8 and 9.
                        if ((i >= prob + 3 * prob2 / 4 && Utility.Rand(rand, 100) > 50)
                            || (i >= prob + 2 * prob2 / 4 && Utility.Rand(rand, 100) > 60)
                            || (i >= prob + 1 * prob2 / 4 && Utility.Rand(rand, 100) > 70)
                            || Utility.Rand(rand, 100) > 80)
                        {
                            DrawBlackHole(g, brush2, dstImg, i * n + bh, j * n + bh, n - bh, n - bh);
                            tmpArr2[i, j] = true;
                        }
                        else
                        {
                            // A tile is lifted only if the cells left, above and below weren't
                            // lifted, which also keeps column 0 and the top and bottom rows from
                            // ever being marked in tmpArr.
                            if ((i > 0 && !tmpArr[i - 1, j]) && (j > 0 && !tmpArr[i, j - 1]) && (j < bw2 - 1 && !tmpArr[i, j + 1]))
                            {
                                if (info.Bool2 && (Utility.Rand(rand, 100) > 20 || i >= prob + 2 * prob2 / 4))
                                {
                                    DrawBlackHole(g, brush2, dstImg, i * n + bh, j * n + bh, n - bh, n - bh);
                                    tmpArr2[i, j] = true;
                                    tmpArr[i, j] = true;
                                }
                                else if (info.ExportAsLayers && exportLayers && !isPreview)
                                {
                                    DrawBlackHole(g, brush2, dstImg, i * n + bh, j * n + bh, n - bh, n - bh);
                                    tmpArr2[i, j] = true;
                                    try
                                    {
                                        Bitmap tmpBitmapForTile = MyImage.Clone(srcImg, new RectangleF(i * n, j * n, n, n));
										if (tmpBitmapForTile != null)
                                        {
                                            layerInfo.Add(new LayerInfo(tmpBitmapForTile, LP.Text((int)language, LanguageItem.LAYER_TILE) + (layerInfo.Count + 1).ToString(), (int)(i * n), (int)(j * n), 0f, 100));
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Left of the split, cells near the split become holes sometimes; the
                        // others are mostly left untouched.
                        if (i >= 3 * (int)prob / 4 && Utility.Rand(rand, 100) > 75)
                        {
                            DrawBlackHole(g, brush2, dstImg, i * n + bh, j * n + bh, n - bh, n - bh);
                            tmpArr2[i, j] = true;
                        }
                        else
                        {
                            // The cell is skipped when every test holds; the closer a column sits
                            // to prob, the more random tests must pass, so more cells are
                            // repainted with the second gamma texture.
                            if ((i < 3 * prob / 4 || Utility.Rand(rand, 100) <= 80)
                                && (i < 2 * prob / 4 || Utility.Rand(rand, 100) <= 85)
                                && (i < 1 * prob / 4 || Utility.Rand(rand, 100) <= 90)
                                && Utility.Rand(rand, 100) <= 95)
                                continue;

                            g.FillRectangle(brush, i * n + bh, j * n + bh, n - bh, n - bh);
                        }
                    }
                }
            }

            // Cleared cells sharing a side get the gutter between them cleared too, cells in
            // column 0 or row 0 extend to the image edge, and a corner square is cleared only
            // where four cleared cells meet, so neighbouring holes merge into one area.
            for (int i = 0; i < bw; i++)
            {
                for (int j = 0; j < bw2; j++)
                {
                    if (tmpArr2[i, j])
                    {
                        if (i == 0 && j == 0) DrawBlackHole(g, brush2, dstImg, 0, 0, bh, bh);
                        if (i == 0) DrawBlackHole(g, brush2, dstImg, 0, j * n + bh, bh, n - bh);
                        if (i == 0 && j < bw2 - 1 && tmpArr2[i, j + 1]) DrawBlackHole(g, brush2, dstImg, 0, j * n + n, bh, bh);
                        if (j == 0) DrawBlackHole(g, brush2, dstImg, i * n + bh, 0, n - bh, bh);
                        if (j == 0 && i < bw - 1 && tmpArr2[i + 1, j]) DrawBlackHole(g, brush2, dstImg, i * n + n, 0, bh, bh);
                        if (i < bw - 1 && tmpArr2[i + 1, j]) DrawBlackHole(g, brush2, dstImg, i * n + n, j * n + bh, bh, n - bh);
                        if (j < bw2 - 1 && tmpArr2[i, j + 1]) DrawBlackHole(g, brush2, dstImg, i * n + bh, j * n + n, n - bh, bh);
                        if (i < bw - 1 && j < bw2 - 1 && tmpArr2[i + 1, j] && tmpArr2[i, j + 1] && tmpArr2[i + 1, j + 1]) DrawBlackHole(g, brush2, dstImg, i * n + n, j * n + n, bh, bh);
                    }
                }
            }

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

                for (int i = 0; i < bw; i++)
                {
                    for (int j = 0; j < bw2; j++)
                    {
                        if (!tmpArr[i, j])
                        {
                            continue;
                        }

                        try
                        {
                            // Each tile's side is scaled by a random factor, shrinking it by up to
                            // about a quarter or enlarging it by up to 39 percent; the second
                            // branch draws its own random number.
                            float down1 = n;
                            if (Utility.Rand(rand, 100) > 25)
                            {
                                down1 = n / (1.0f + rand.Next(34) / 100f);
                            }
                            else if (Utility.Rand(rand, 100) > 50)
                            {
                                down1 = n * (1.0f + rand.Next(20) / 100f);
                            }
                            else
                            {
                                down1 = n * (1.0f + rand.Next(40) / 100f);
                            }

                            Bitmap tmpBitmap = MyImage.Clone(srcImg, new Rectangle((int)(i * n), (int)(j * n), (int)down1, (int)down1));
                            if (tmpBitmap == null)
                            {
                                continue;
                            }

                            // The paste point is jittered inside the cell, and for a few draws it
                            // moves to an earlier column and row; i and j are at least 1 here
                            // because of the neighbour rule.
                            float tmpXX = i * n + rand.Next((int)n);
                            float tmpYY = j * n + rand.Next((int)n);

                            float tmpVal = 0;

                            if (rand.Next(100) > 95)
                            {
                                tmpXX = rand.Next(i) * n + rand.Next((int)n);
                                tmpYY = rand.Next(j) * n + rand.Next((int)n);
                            }

                            cube.Apply(ref tmpBitmap);

                            if (info.Bool1)
                            {
                                // Rotation is a whole angle from -20 to 20 degrees.
                                tmpVal = (-20 + rand.Next(41));

                                if (info.ExportAsLayers && exportLayers && !isPreview)
                                {
                                    // The exported tile is kept by layerInfo together with its
                                    // position and angle instead of being drawn, so it isn't
                                    // disposed here.
                                    layerInfo.Add(new LayerInfo(tmpBitmap, LP.Text((int)language, LanguageItem.LAYER_FRAME) + (layerInfo.Count + 1).ToString(), (int)tmpXX, (int)tmpYY, tmpVal, 100));
                                }
                                else
                                {
                                    MyImage.CloneWithEdge2(ref tmpBitmap);
                                    // The tile is drawn at the origin of the transform
                                    // RotateGraphics sets for the target rectangle, and
                                    // ResetTransform stops the rotation carrying over to the next
                                    // tile.
                                    MyMath.RotateGraphics(g, new RectangleF(tmpXX, tmpYY, tmpBitmap.Width, tmpBitmap.Height), tmpVal);
                                    g.DrawImage(tmpBitmap, 0, 0);
                                    g.ResetTransform();
                                    Utility.DisposeImage(ref tmpBitmap);
                                }
                            }
                            else
                            {
                                if (info.ExportAsLayers && exportLayers && !isPreview)
                                {
                                    layerInfo.Add(new LayerInfo(tmpBitmap, LP.Text((int)language, LanguageItem.LAYER_FRAME) + (layerInfo.Count + 1).ToString(), (int)tmpXX, (int)tmpYY, tmpVal, 100));
                                }
                                else
                                {
                                    g.DrawImage(tmpBitmap, tmpXX, tmpYY);
                                    Utility.DisposeImage(ref tmpBitmap);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }

            brush.Dispose();
            brush2.Dispose();

            Utility.DisposeImage(ref tmpImg);
            Utility.DisposeImage(ref tmpImg2);

            return ApplyBrush(srcImg, dstImg);
        }

        /// <summary>
        /// Bool3 turns the cleared rectangle transparent, widened by one pixel each way, instead of
        /// filling it with Color1; any error leaves that rectangle unchanged.
        /// </summary>
        private void DrawBlackHole(Graphics g, SolidBrush solidBrush, Bitmap dstImg, float x, float y, float w, float h)
        {
            try
            {
                if (info.Bool3)
                {
                    MyImage.MakeTransparent(dstImg, new RectangleF(x, y, w + 1, h + 1));
                }
                else
                {
                    g.FillRectangle(solidBrush, x, y, w, h);
                }
            }
            catch { }
        }
    }
}
