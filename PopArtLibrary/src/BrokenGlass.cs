/*
 * Cuts the image into a count × count grid and redraws each cell as a scaled, jittered and
 * optionally rotated piece over a background, with an optional shadow and a frame. Pieces grow
 * with their distance from the grid centre on both axes, and all randomness comes from the shared
 * rand field. When layer export is active and this is not a preview, each piece is rendered into
 * its own bitmap and added to layerInfo with its position and angle instead of being drawn. A
 * final pass copies source alpha into the strongly opaque destination pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    public class BrokenGlass : Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.StainedGlass;
            // Apply reads Int1 as the grid count, Int2 as the size variation, Bool1 as rotation,
            // Bool2 as the shadow, Bool3 as a transparent background, Color1 as the background and
            // Color2 as the frame colour.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.PieceSize, 16, 2, 50, LanguageItem.pixels, ""), new IntParameter(LanguageItem.VariousSize, 60, 0, 100, LanguageItem.percents, "px"), null, null, new BoolParameter(LanguageItem.Rotate, true, LanguageItem.RotatePieces), new BoolParameter(LanguageItem.ShowFrame, true, LanguageItem.DrawFrame), new BoolParameter(LanguageItem.Transparent, false, LanguageItem.Transparency), null, new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackgroundColorHint), new ColorParameter(LanguageItem.ShadowColor, Color.White, LanguageItem.ShadowColorHint), null, null, null);
            // Turns on the per-piece layer branch in Apply, which still also needs exportLayers
            // set and isPreview false.
            info.ExportAsLayers = true;
        }

        public override void RandomValues()
        {
            base.RandomValues();
            info.Int1 = Utility.Rand(rand, 5, 21);
            info.Int2 = Utility.Rand(rand, 20, 81);
            // When the random draw exceeds 75, the frame colour is set to the background colour.
            if (Utility.Rand(rand, 100) > 75) info.Color2 = info.Color1;
        }

        public override IFilter Clone()
        {
            return base.Clone(new BrokenGlass());
        }

        public override int GetParamCount()
        {
            return 16;
        }

        public override void SetParam(int index)
        {
            // Index 0 to 15 gives Int1 from 5 to 20 pieces per side.
            info.Int1 = 5 + index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrokenGlass"/> class.
        /// </summary>
        public BrokenGlass()
        {
            Init();
        }
        #endregion

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        #region Methods

        public override unsafe Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // Clears layers left from the previous run, because the layer branch appends to this
            // list.
            layerInfo.Clear();

            int count = info.Int1;
            int variousSize = info.Int2;

            float cellWidth = (float)srcImg.Width / (float)count;
            float cellHeight = (float)srcImg.Height / (float)count;
            // Example: width 800 and count 16 give cellWidth 50; variousSize 60 gives pieceWidth =
            // 50 * 80 / 120 ≈ 33.3.
            float pieceWidth = cellWidth * (20 + variousSize) / 120f;
            float pieceHeight = cellHeight * (20 + variousSize) / 120f;
            // Shadow offset is at least 4 px, otherwise a tenth of the smaller piece side; 33.3 /
            // 10 rounds up to the 4 px floor.
            int shadowOffset = (int)Math.Max(4f, Math.Min(pieceWidth, pieceHeight) / 10f);

            Bitmap destImg = info.Bool3 ? RenleZa.MyImage.NewImage(srcImg) : RenleZa.MyImage.NewImage(srcImg, info.Color1);
            Graphics g = Graphics.FromImage(destImg);
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;

            float x1 = 0; float y1 = 0; float x3 = 0; float y3 = 0;

            // Half the gap between cell and base piece, which centres an unscaled piece in its
            // cell.
            float rx = (cellWidth - pieceWidth) / 2;
            float ry = (cellHeight - pieceHeight) / 2;

            SolidBrush brShadow = new SolidBrush(Color.FromArgb(50, Color.Black));

            // shadowOffset / 3 is integer division, so an offset of 4 gives a 1 px frame.
            Pen pFrame = new Pen(info.Color2, (float)Math.Max(1, shadowOffset / 3));

            Matrix mx = new Matrix();

            for (int ix = 0; ix < count; ix++)
            {
                x1 = ix * cellWidth;
                x3 = ix * cellWidth + rx;

                for (int iy = 0; iy < count; iy++)
                {
                    try
                    {
                        y1 = iy * cellHeight;
                        y3 = iy * cellHeight + ry;

                        float xm = Math.Abs((count / 2) - ix);
                        float ym = Math.Abs((count / 2) - iy);

                        // Equals (count/2)^4, the largest possible xm²·ym² for an even count. The
                        // growth term therefore reaches 1 at the grid corners, roughly doubling
                        // the piece width there, and is 0 on the middle row and column.
                        float xmymRatio = (float)count * count * count * count / 16;

                        float w = pieceWidth + pieceWidth * xm * xm * ym * ym / xmymRatio + Utility.Rand(rand, (int)pieceWidth);

                        // Keeps the pieceWidth : pieceHeight aspect ratio for the scaled piece.
                        float h = (w * pieceHeight) / pieceWidth;

                        int x = (int)(x3 - w / 4 + Utility.Rand(rand, (int)(w / 2)));
                        int y = (int)(y3 - h / 2 + Utility.Rand(rand, (int)(h / 2)));

                        // The angle starts at -xm*ym and has a random span of twice that, so
                        // pieces farther out on both axes tilt more.
                        float angle = -xm * ym + Utility.Rand(rand, (int)(xm * ym * 2));

                        if (info.ExportAsLayers && exportLayers && !isPreview)
                        {
                            Bitmap bmp = null;
                            if (info.Bool2)
                            {
                                // With a shadow the layer is transparent and larger by
                                // shadowOffset; without one it is filled with Color2.
                                bmp = RenleZa.MyImage.NewImage(srcImg, (int)(w + 2 * pFrame.Width + shadowOffset), (int)(h + 2 * pFrame.Width + shadowOffset));
                            }
                            else
                            {
                                bmp = RenleZa.MyImage.NewImage(srcImg, (int)(w + 2 * pFrame.Width), (int)(h + 2 * pFrame.Width), info.Color2);
                            }
                            Graphics g1 = Graphics.FromImage(bmp);

                            if (info.Bool2)
                            {
                                brShadow.Color = Color.FromArgb(50, Color.Black);
                                // Clears the whole layer to translucent black, then covers all but
                                // a shadowOffset-wide strip on the right and bottom with Color2,
                                // which leaves a shadow.
                                g1.Clear(brShadow.Color);
                                brShadow.Color = info.Color2;
                                g1.FillRectangle(brShadow, 0, 0, w + 2 * pFrame.Width, h + 2 * pFrame.Width);
                            }

                            // Draws the cell inset by the pen width, so the uncovered border acts
                            // as the frame.
                            g1.DrawImage(srcImg, new Rectangle((int)(pFrame.Width), (int)pFrame.Width, (int)w, (int)h), x1, y1, cellWidth, cellHeight, GraphicsUnit.Pixel);

                            g1.Dispose();
                            g1 = null;
                            // The layer name is the localized text followed by a 1-based index
                            // taken from the current layer count.
                            layerInfo.Add(new LayerInfo(bmp, LP.Text((int)language, LanguageItem.Piece) + (layerInfo.Count + 1), x, y, angle, 100));
                        }
                        else
                        {
                            // With Bool1 on, a piece is rotated only when the random draw is 0,
                            // about its own centre.
                            if (info.Bool1 && Utility.Rand(rand, 2) == 0)
                            {
                                mx.Reset();

                                mx.RotateAt(angle, new PointF(x + w / 2, y + h / 2));

                                g.Transform = mx;
                                g.SmoothingMode = SmoothingMode.AntiAlias;
                            }
                            else
                            {
                                g.SmoothingMode = SmoothingMode.None;
                            }

                            if (info.Bool2) g.FillRectangle(brShadow, new Rectangle(x + shadowOffset, y + shadowOffset, (int)w, (int)h));

                            g.DrawImage(srcImg, new Rectangle(x, y, (int)w, (int)h), x1, y1, cellWidth, cellHeight, GraphicsUnit.Pixel);

                            g.DrawRectangle(pFrame, new Rectangle(x, y, (int)w, (int)h));

                            // Removes the rotation so the next piece is drawn untransformed.
                            if (info.Bool1) g.ResetTransform();
                        }
                    }
                    catch (Exception err)
                    {
                        // A failing piece is reported and the loop continues with the next one.
                        MyMsgBox.ErrorBoxDev(err);
                    }
                }
            }

            brShadow.Dispose();
            brShadow = null;
            pFrame.Dispose();
            pFrame = null;
            mx.Dispose();
            mx = null;
            g.Dispose();
            g = null;

            int w2 = srcImg.Width;
            int h2 = srcImg.Height;

            BitmapData data1 = RenleZa.Utility.LockBits(destImg, w2, h2);
            BitmapData data2 = RenleZa.Utility.LockBits(srcImg, w2, h2, ImageLockMode.ReadOnly);

            int p4 = data2.Stride - w2 * 4;

            byte* p = (byte*)data2.Scan0.ToPointer();
            byte* q = (byte*)data1.Scan0.ToPointer();

            for (int v = 0; v < h2; v++)
            {
                for (int u = 0; u < w2; u++, p += 4, q += 4)
                {
                    // Where a piece left a mostly opaque pixel, alpha is replaced by the source's
                    // alpha at the same position.
                    if (q[3] > 128) q[3] = p[3];
                }

                p += p4;
                q += p4;
            }

            RenleZa.Utility.UnlockBits(destImg, data1);
            RenleZa.Utility.UnlockBits(srcImg, data2);

            return base.ApplyBrush(srcImg, destImg);
        }
        #endregion
    }
}
