/*
 * Paints the source over with a grid of small, randomly varied ellipses, softens the result and
 * blends it back through the shared brush step. Apply walks a square grid of side Int1 and draws
 * an ellipse at each point in the point's jittered source colour. Each ellipse is turned toward
 * the neighbouring grey value that best matches the point's own brightness. A second pass adds
 * extra ellipses at random points. The painting is then blurred, given the source's alpha and
 * handed to ApplyBrush.
 */
using System;
using System.Linq;
using RenleZa;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    #region Pointillism Filter

    public class Pointillism : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Pointillism;
            // Int1 is the dot size in pixels, from 1 to 10 with a default of 3. Int2 is the colour
            // jitter, from 0 to 255 with a default of 20.
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.SizeX, 3, 1, 10, LanguageItem.UnitPixel, "px"),
                new IntParameter(LanguageItem.ColorOffset, 20, 0, 255, LanguageItem.UnitPercent, "%"));
        }

        public override IFilter Clone()
        {
            return base.Clone(new Pointillism());
        }

        public override int GetParamCount()
        {
            return 8 * 3;
        }

        /// <summary>
        /// The presets pair sizes 1–8 with jitters of 20, 40 and 60. For example, index 13 gives
        /// Int1 = 1 + 13 % 8 = 6, and since 13 falls in 8–15 it gives Int2 = 40.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 1 + index % 8;
            info.Int2 = index < 8 ? 20 : index < 16 ? 40 : 60;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        public Pointillism()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int sz = info.Int1;
            int colorOffset = info.Int2;

            // Drawing goes onto a copy of the source, so any gaps between ellipses show the
            // original pixels.
            Bitmap dstImg = (Bitmap)srcImg.Clone();

            Grayscale grayscale = new Grayscale();
            Bitmap mapImg = grayscale.Apply(srcImg);

            int sx = sz;
            int sy = sx;
            // The grid has cx by cy cells. The loops run to cx and cy inclusive, so a point is
            // also placed on the last partial row and column.
            int cx = dstImg.Width / sx;
            int cy = dstImg.Height / sy;

            Graphics g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            SolidBrush br = new SolidBrush(Color.White);
            Pen pen = new Pen(Color.Black, 1);

            // Pass 0 draws every grid point. Pass 1 revisits only those points where Rand(rand,
            // 100) < 10 and draws a second ellipse that varies less in size.
            for (int p = 0; p < 2; p++)
            {
                for (int i = 0; i < cx + 1; i++)
                {
                    for (int j = 0; j < cy + 1; j++)
                    {
                        if (p == 0 || Utility.Rand(rand, 100) < 10)
                        {
                            Color c = Utility.GetPixel(srcImg, i * sx, j * sy);

                            // Each channel moves by up to ±colorOffset and is clamped to 0–255.
                            // For example, R = 250 with offset 20 becomes 230 + Rand(rand, 41),
                            // and anything above 255 is held at 255.
                            br.Color = Color.FromArgb(
                                Math.Min(255, Math.Max(0, c.R - colorOffset + Utility.Rand(rand, 2 * colorOffset + 1))),
                                Math.Min(255, Math.Max(0, c.G - colorOffset + Utility.Rand(rand, 2 * colorOffset + 1))),
                                Math.Min(255, Math.Max(0, c.B - colorOffset + Utility.Rand(rand, 2 * colorOffset + 1)))
                                );

                            int r = p == 0 ? Utility.Rand(rand, sz) : Utility.Rand(rand, sz / 2);
                            int w = sz + r + Utility.Rand(rand, sz / 2); // 1~2sz
                            int h = 2 * sz + r + Utility.Rand(rand, sz); // 2~4sz

                            // The ellipse is drawn at (0, 0) in a frame moved to the grid point.
                            // ResetTransform at the end of the step undoes this, otherwise
                            // translations would pile up from one point to the next.
                            g.TranslateTransform(i * sx, j * sy);

                            int ix = Math.Min(dstImg.Width - 1, i * sx);
                            int iy = Math.Min(dstImg.Height - 1, j * sy);

                            Color cTL = Utility.GetPixel(mapImg, ix - sx, iy - sy);
                            Color cTC = Utility.GetPixel(mapImg, ix, iy - sy);
                            Color cTR = Utility.GetPixel(mapImg, ix + sx, iy - sy);
                            Color cCL = Utility.GetPixel(mapImg, ix - sx, iy);
                            Color cCR = Utility.GetPixel(mapImg, ix + sx, iy);
                            Color cBL = Utility.GetPixel(mapImg, ix - sx, iy + sy);
                            Color cBC = Utility.GetPixel(mapImg, ix, iy + sy);
                            Color cBR = Utility.GetPixel(mapImg, ix + sx, iy + sy);
                            // The luminance of the sampled colour is compared with the R channel
                            // of the eight grey neighbours. The angle follows the neighbour whose
                            // grey value is closest. Because the tests use strict <, ties keep the
                            // earlier neighbour, and the default of 45 comes from the top-left
                            // one.
                            float mapc = 0.2125f * c.R + 0.7154f * c.G + 0.0721f * c.B;
                            float angle = 45;
                            float tmp = Math.Abs(cTL.R - mapc);
                            if (Math.Abs(cTC.R - mapc) < tmp) { tmp = Math.Abs(cTC.R - mapc); angle = 90; }
                            if (Math.Abs(cTR.R - mapc) < tmp) { tmp = Math.Abs(cTR.R - mapc); angle = 135; }
                            if (Math.Abs(cCL.R - mapc) < tmp) { tmp = Math.Abs(cCL.R - mapc); angle = 0; }
                            if (Math.Abs(cCR.R - mapc) < tmp) { tmp = Math.Abs(cCR.R - mapc); angle = 0; }
                            if (Math.Abs(cBL.R - mapc) < tmp) { tmp = Math.Abs(cBL.R - mapc); angle = 135; }
                            if (Math.Abs(cBC.R - mapc) < tmp) { tmp = Math.Abs(cBC.R - mapc); angle = 90; }
                            if (Math.Abs(cBR.R - mapc) < tmp) { tmp = Math.Abs(cBR.R - mapc); angle = 45; }
                            g.RotateTransform(angle + Utility.Rand(rand, 1));


                            g.FillEllipse(br, 0, 0, w, h);

                            // About half of the ellipses also get an outline. Its colour is
                            // jittered from the fill by at most 20 per channel, so it stays close
                            // to the fill.
                            if (Utility.Rand(rand, 2) == 0)
                            {
                                int colorOffset2 = Math.Min(colorOffset, 20);
                                pen.Width = Utility.Rand(rand, 1, sz / 2);
                                pen.Color = Color.FromArgb(
                                    Math.Min(255, Math.Max(0, br.Color.R - colorOffset2 + Utility.Rand(rand, 2 * colorOffset2 + 1))),
                                    Math.Min(255, Math.Max(0, br.Color.G - colorOffset2 + Utility.Rand(rand, 2 * colorOffset2 + 1))),
                                    Math.Min(255, Math.Max(0, br.Color.B - colorOffset2 + Utility.Rand(rand, 2 * colorOffset2 + 1)))
                                    );
                                g.DrawEllipse(pen, 0, 0, w, h);
                            }

                            g.ResetTransform();
                        }
                    }
                }
            }

            g.Dispose(); g = null;
            br.Dispose(); br = null;
            pen.Dispose(); pen = null;
            Utility.DisposeImage(ref mapImg);

            // The blur merges the dots. The source alpha is copied back afterwards, and the source
            // and result go together to ApplyBrush.
            GaussianBlur gaussianBlur = new GaussianBlur(5);
            Bitmap dstImg2 = gaussianBlur.Apply(dstImg);
            Utility.DisposeImage(ref dstImg);
            MyImage.CopyAlpha(srcImg, dstImg2);

            return ApplyBrush(srcImg, dstImg2);
        }
    }


    #endregion 
}
