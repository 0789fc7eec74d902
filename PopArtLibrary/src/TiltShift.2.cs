/*
 * Blurs the bands above and below a sharp horizontal strip, and the blur grows stronger with
 * distance from the strip. Init fills a table of integer weights for each radius and sets up a
 * three-channel curve. Apply can first run that curve, then blurs the rows of the chosen image
 * horizontally into one copy, then blurs the columns of that copy vertically into a second copy,
 * which it returns. Rows inside the strip are skipped in both passes, so they keep the pixels of
 * the image the copies were made from.
 */
using System;
using System.Collections.Generic;
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class TiltShift : Filter
    {
        Curves curves = new Curves();
        /// <summary>
        /// Row i holds the weights for radius i. Only offsets 0 to i-1 get a value, and the rest of
        /// the row stays 0.
        /// </summary>
        int[,] kernels = new int[100, 100];

        public TiltShift() { Init(); }

        public override void Init()
        {
            this.effectType = EffectType.TiltShift;
            info.Initialize(this.effectType, false, false, true, new IntParameter(LanguageItem.radius, 50, 1, 100, LanguageItem.forPer, "%"), new IntParameter(LanguageItem.NumberRange, 10, 1, 100, LanguageItem.begin, "%"),
                new IntParameter(LanguageItem.level, 40, 1, 100, LanguageItem.larger, ""), null,
                new BoolParameter(LanguageItem.color_rise, true, LanguageItem.color), null, null, null, null, null, null, null, null);

            for (int i = 0; i < kernels.GetLength(0); i++)
            {
                for (int j = 0; j < kernels.GetLength(1); j++)
                {
                    kernels[i, j] = 0;
                }
                int radius = i;
                // Since radiusSquared is 32*r*r, each weight works out to exp(3.125*(1 -
                // x*x/(r*r))). That is about 22 at x = 0 and falls toward 1 near r. For r = 10 and
                // x = 5 it gives about 10. For radius 0 no entries are written, so row 0 stays all
                // zero.
                double radiusSquared = 32 * radius * radius;
                double b = Math.Exp(radius * radius * 100.0 / radiusSquared);
                for (int x = 0; x < radius; x++)
                {
                    // The floor of 1 means every offset inside the radius keeps some weight.
                    int val = Math.Max(1, (int)(b * Math.Exp(-x * x * 100.0 / radiusSquared)));

                    kernels[i, x] = val;
                }
            }
            // Each of the three channels gets the same curve: 0 to 0, 64 to 51, 179 to 204 and 255
            // to 255. This lowers darker values and raises lighter ones.
            try
            {
                int count = 3;
                curves.controlPointsRgb = new SortedList<int, int>[count];
                for (int i = 0; i < count; i++)
                {
                    curves.controlPointsRgb[i] = new SortedList<int, int>();
                    curves.controlPointsRgb[i].Add(0, 0);
                    curves.controlPointsRgb[i].Add(64, 51);
                    curves.controlPointsRgb[i].Add(179, 204);
                    curves.controlPointsRgb[i].Add(255, 255);
                }
            }
            catch { }
        }

        public override IFilter Clone()
        {
            return Clone(new TiltShift());
        }

        public override int GetParamCount()
        {
            return 12;
        }

        public override int GetParamMainIndex()
        {
            return 3;
        }

        public override void SetParam(int index)
        {
            // The presets vary Int3 from 10 to 65 in steps of 5, and GetParamMainIndex reports 3.
            info.Int3 = 10+5*index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language,3);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap curveBitmap = srcImg;
            Boolean isCalCurve = false;
            // When Bool1 is set, the curve runs first. isCalCurve records that curveBitmap is a
            // new image to dispose at the end, not the caller's srcImg.
            if (info.Bool1)
            {
                curveBitmap = (Bitmap)curves.Apply(srcImg);
                isCalCurve = true;
            }

            // bm2 takes the horizontal pass, and bm1 takes the vertical pass and is returned. Both
            // are copies of curveBitmap, so rows the passes skip keep the curve-adjusted pixels.
            Bitmap bm1 = (Bitmap)curveBitmap.Clone();
            Bitmap bm2 = (Bitmap)curveBitmap.Clone();
            // bm2 and curveBitmap are locked as 32bpp ARGB. bm1 is locked through the default
            // overload, and the code writes 4 bytes per pixel into it.
            BitmapData blurData = Utility.LockBits(bm2, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData imageData1 = Utility.LockBits(bm1, width, height);
            BitmapData curveData = Utility.LockBits(curveBitmap, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int stride = curveData.Stride;

            // Int1 is the strip centre as a percent of the height, and Int2 is the strip's total
            // height as a percent, split half on each side. For example, a height of 1000 with
            // Int1 50 and Int2 10 puts the strip centre at 500 and the strip edges at 450 and 550.
            int focusHeight = info.Int1 * height / 100;
            int topBlurBegin = Math.Max(0, focusHeight - (info.Int2 * height) / 200);
            int bottomBlurBegin = Math.Min(height, focusHeight + (info.Int2 * height) / 200);

            int[] newRadius = new int[height];
            int radius = 1;
            int weight = 0;
            int kernel = 0; //convolutionKernel

            // Initial setup is done in the Init routine

            unsafe
            {
                byte* blurPixels = (byte*)blurData.Scan0.ToPointer();
                byte* curvePixels = (byte*)curveData.Scan0.ToPointer();
                byte* srcPixels = (byte*)imageData1.Scan0.ToPointer();
                for (int y = 0; y < height; y++)
                {
                    // The comparisons are strict, so the rows exactly at topBlurBegin and
                    // bottomBlurBegin are blurred.
                    if (y > topBlurBegin && y < bottomBlurBegin)
                        continue;

                    double bluramount = 1.0;
                    if (y <= topBlurBegin)
                    {
                        // The blur grows with the square of the distance from the strip edge: 2 at
                        // the edge and 2 + 0.97*Int3 at the image edge. With Int3 40 the top row
                        // gets 40.8, which gives radius 40. If topBlurBegin is 0, only row 0 falls
                        // here and it stays at 1.
                        if (topBlurBegin > 0)
                            bluramount = 2 + 97.0 * info.Int3 * (topBlurBegin - y) * (topBlurBegin - y) / 100.0 / (topBlurBegin * topBlurBegin);
                    }
                    else if (bottomBlurBegin < height)
                        bluramount = 2 + 97.0 * info.Int3 * (y - bottomBlurBegin) * (y - bottomBlurBegin) / 100.0 / ((height - bottomBlurBegin) * (height - bottomBlurBegin));
                    // The clamp keeps the radius between 1 and 99, so it always indexes a row of
                    // the 100-row table. At radius 1 only the centre weight is nonzero.
                    bluramount = Utility.Clamp(bluramount, 1.0, 99.0);
                    // The radius is stored per row so the vertical pass uses the same radius for
                    // that row.
                    newRadius[y] = radius = (int)bluramount;
                    for (int x = 0; x < width; x++)
                    {
                        weight = 0;
                        kernel = 0;
                        // Sum up the pixels within the horizontal 1-D Kernel
                        int red = 0, green = 0, blue = 0, alpha = 0;
                        for (int i = -radius; i <= radius; i++)
                        {
                            
                            if (x + i >= 0 && x + i < width)
                            {
                                // Weights are looked up by absolute offset, and the taps at plus
                                // or minus radius read 0. Taps that fall outside the image are
                                // skipped, so pixels near the sides average over fewer neighbours.
                                kernel = kernels[radius, i >= 0 ? i : -i];
                                weight += kernel;
                                int offsetcor = y * curveData.Stride + (x + i) * 4;
                                byte* p = curvePixels + offsetcor;
                                // A transparent neighbour still adds to weight but adds nothing to
                                // the sums, so it pulls the averaged colour and alpha toward zero.
                                if (p[3] > 0)
                                {
                                    red += kernel * p[2];
                                    green += kernel * p[1];
                                    blue += kernel * p[0];
                                    alpha += kernel * p[3];
                                }
                            }
                        }
                        // Calculate a weighted average for this pixel
                        if (weight != 0)
                        {
                            red = red / weight;
                            green = green / weight;
                            blue = blue / weight;
                            alpha = alpha / weight;
                        }
                        byte* q = blurPixels + y * blurData.Stride + 4 * x;
                        q[2] = Utility.ClampToByte(red);
                        q[1] = Utility.ClampToByte(green);
                        q[0] = Utility.ClampToByte(blue);
                        q[3] = Utility.ClampToByte(alpha);
                    }
                }
                // The vertical pass reads bm2, the horizontal result, and writes into bm1, so
                // together the two passes make a 2-D blur. Near the strip, the vertical taps also
                // pick up rows of bm2 that were never blurred.
                for (int y = 0; y < height; y++)
                {
                    if (y > topBlurBegin && y < bottomBlurBegin)
                        continue;

                    radius = newRadius[y];
                    for (int x = 0; x < width; x++)
                    {
                        weight = 0;
                        kernel = 0;
                        // Sum up the pixels within the vertical 1-D Kernel
                        int red = 0, green = 0, blue = 0, alpha = 0;
                        for (int i = -radius; i <= radius; i++)
                        {
                            if (y + i >= 0 && y + i < height)
                            {
                                kernel = kernels[radius, i >= 0 ? i : -i];
                                weight += kernel;
                                byte* p = (byte*)blurData.Scan0 + blurData.Stride * (y + i) + x * 4;
                                if (p[3] > 0)
                                {
                                    red += kernel * p[2];
                                    green += kernel * p[1];
                                    blue += kernel * p[0];
                                    alpha += kernel * p[3];
                                }
                            }
                        }
                        // Calculate a weighted average for this pixel
                        if (weight != 0)
                        {
                            red = red / weight;
                            green = green / weight;
                            blue = blue / weight;
                            alpha = alpha / weight;
                        }
                        byte* q = srcPixels + y * imageData1.Stride + 4 * x;
                        q[2] = Utility.ClampToByte(red);
                        q[1] = Utility.ClampToByte(green);
                        q[0] = Utility.ClampToByte(blue);
                        q[3] = Utility.ClampToByte(alpha);
                    }
                }
            }

            // The intermediate bm2 is unlocked and then disposed. curveBitmap is only unlocked
            // here, because it may be the caller's srcImg.
            Utility.UnlockBits(bm2, blurData);
            Utility.UnlockBits(bm1, imageData1);
            curveBitmap.UnlockBits(curveData);

            Utility.DisposeImage(ref bm2);
            // Only a curve result made inside this method is disposed. The caller's srcImg is left
            // alone.
            if (isCalCurve)
                Utility.DisposeImage(ref curveBitmap);
            return bm1;
        }
    }
}
