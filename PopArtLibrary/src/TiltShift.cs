/*
 * Produces a tilt-shift look by keeping a horizontal band sharp and blurring the rows above and
 * below it. The band is centred at Int1 percent of the height and is Int2 percent tall. The blur
 * radius grows with the square of the distance from the band, scaled by Int3, and Bool1 first
 * applies an S-shaped Curves pass. Init precomputes the kernel table and the curve points. Apply
 * runs a horizontal pass from the source into a scratch copy, then a vertical pass from that copy
 * into the result.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary {
    using RenleZa;
    public class TiltShift : Filter {
        public override void Init() {
            effectType = EffectType.TiltShift;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.position, 50, 1, 100, LanguageItem.blurPosition_comment, "%"),
                new IntParameter(LanguageItem.strength, 10, 1, 100, LanguageItem.blurStrength_comment, "%"),
                new IntParameter(LanguageItem.rate, 40, 1, 100, LanguageItem.blurRate_comment), null,
                new BoolParameter(LanguageItem.curves, true, LanguageItem.curves_comment), null, null, null,
                null, null, null, null, null);

            // Row R of kernels holds half of a Gaussian-shaped kernel for radius R. Weight i is
            // about 22.76 * exp(-3.125 * i^2 / R^2), truncated and at least 1, for i from 0 to R -
            // 1, and the rest of the row stays zero; row 4, for example, reads 22, 18, 10, 3.
            for (int R = 0; R < kernels.GetLength(0); ++R) {
                for (int C = 0; C < kernels.GetLength(1); ++C) {
                    kernels[R, C] = 0;
                }

                int nf2 = R; // Width / 2
                double v = 32 * nf2 * nf2;
                double max = Math.Exp((double)((nf2 * nf2 * 100.0) / v));

                for (int i = 0; i < nf2; ++i) {
                    int val = Math.Max(1, (int)(max * Math.Exp((double)((-i * i * 100.0) / v))));
                    kernels[R, i] = val;
                }
            }

            // The same four points go on all three channels: 64 maps to 51 and 179 to 204, so
            // shadows darken and highlights brighten while both ends stay fixed.
            try {
                int chan = 3;
                curves.controlPointsRgb = new SortedList<int, int>[chan];

                for (int i = 0; i < chan; ++i) {
                    curves.controlPointsRgb[i] = new SortedList<int, int>();
                    curves.controlPointsRgb[i].Add(0, 0);
                    curves.controlPointsRgb[i].Add(64, 51);
                    curves.controlPointsRgb[i].Add(179, 204);
                    curves.controlPointsRgb[i].Add(255, 255);
                }
            }
            catch {
            }
        }

        public override IFilter Clone() {
            return base.Clone(new TiltShift());
        }

        public override int GetParamCount() {
            return 12;
        }
        public override int GetParamMainIndex() {

            return 3;
        }

        /// <summary>
        /// The 12 presets change only the blur rate Int3, from 10 to 65 in steps of 5.
        /// </summary>
        public override void SetParam(int index) {
            info.Int3 = 10 + 5 * index; // rate
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1(language, 3); // rate
        }

        Curves curves = new Curves();
        int[,] kernels = new int[100, 100];

        public TiltShift() {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg) {
            unsafe {
                int width = srcImg.Width;
                int height = srcImg.Height;

                Bitmap tmp = srcImg;
                bool dispose = false;
                if (info.Bool1) {
                    tmp = curves.Apply(srcImg);
                    dispose = true;
                }

                // Both outputs start as copies of tmp, so band rows, which both passes skip,
                // already hold unblurred pixels. The vertical pass reads them as neighbours, and
                // the returned image keeps them unchanged.
                Bitmap dstImg = (Bitmap)tmp.Clone();
                Bitmap dstImg2 = (Bitmap)tmp.Clone();

                BitmapData dstData = Utility.LockBits(dstImg2, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                BitmapData dstData2 = Utility.LockBits(dstImg, width, height);
                BitmapData srcData = Utility.LockBits(tmp, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                int srcStride = srcData.Stride;
                int dstOffset = srcStride - width * 4;

                // For example, with height 1000, Int1 = 50 and Int2 = 10, p is 500, top 450 and
                // bot 550, so rows 451 to 549 are left untouched.
                int p = info.Int1 * height / 100;
                int top = Math.Max(0, p - info.Int2 * height / 200);
                int bot = Math.Min(height, p + info.Int2 * height / 200);

                // arr keeps each row's radius from the horizontal pass so that the vertical pass
                // blurs that row with the same radius.
                int[] arr = new int[height];

                int n = 1;
                int ind = 0;
                byte* dstPtr = (byte*)dstData.Scan0.ToPointer();
                byte* srcPtr = (byte*)srcData.Scan0.ToPointer();
                byte* dst2Ptr = (byte*)dstData2.Scan0.ToPointer();

                for (int row = 0; row < height; ++row) {
                    if (row > top && row < bot) continue;

                    double val = 1.0;
                    // With Int3 = 40 the radius is 2 at the band edge and 2 + 38.8 = 40.8,
                    // truncated to 40, at the image border. When the band touches the border, that
                    // border row stays at radius 1.
                    if (row <= top) {
                        if (top > 0) val = 2.0 + ((97.0 * info.Int3 * (top - row) * (top - row)) / 100 / (top * top));
                    }
                    else {
                        if (bot < height) val = 2.0 + ((97.0 * info.Int3 * (row - bot) * (row - bot)) / 100 / ((height - bot) * (height - bot)));
                    }

                    val = Utility.Clamp(val, 1, 99);

                    arr[row] = (int)val;
                    n = (int)val;

                    for (int col = 0; col < width; ++col) {
                        ind = 0;
                        int a = 0;
                        int r = 0;
                        int g = 0;
                        int b = 0;
                        // Taps that fall outside the row are skipped, and the sum is divided only
                        // by the weights actually used. Fully transparent taps add their weight
                        // but no colour, which pulls the result toward transparent.
                        for (int i = -n; i <= n; ++i) {
                            if (col + i < 0 || col + i >= width) continue;
                            int kern = kernels[n, i < 0 ? -i : i];
                            ind += kern;
                            // In 32bpp ARGB memory the bytes run blue, green, red, alpha, hence
                            // indices 2, 1, 0 and 3 for r, g, b and a.
                            byte* dstPtr2 = (byte*)srcPtr + srcData.Stride * (row) + (col + i) * 4;
                            if (dstPtr2[3] > 0) {
                                r += kern * dstPtr2[2];
                                g += kern * dstPtr2[1];
                                b += kern * dstPtr2[0];
                                a += kern * dstPtr2[3];
                            }
                        }
                        if (ind != 0) {
                            r /= ind;
                            g /= ind;
                            b /= ind;
                            a /= ind;
                        }
                        byte* p1 = (byte*)dstData.Scan0 + row * dstData.Stride + 4 * col;
                        p1[2] = Utility.ClampToByte(r);
                        p1[1] = Utility.ClampToByte(g);
                        p1[0] = Utility.ClampToByte(b);
                        p1[3] = Utility.ClampToByte(a);
                    }
                }

                // This pass applies the same weighting down each column, reading the horizontally
                // blurred scratch image and writing into dstImg.
                for (int row = 0; row < height; ++row) {
                    if (row > top && row < bot) continue;

                    n = arr[row];

                    for (int col = 0; col < width; ++col) {
                        ind = 0;
                        int a = 0;
                        int r = 0;
                        int g = 0;
                        int b = 0;
                        for (int i = -n; i <= n; ++i) {
                            if (row + i < 0 || row + i >= height) continue;
                            int kern = kernels[n, i < 0 ? -i : i];
                            ind += kern;
                            byte* dstPtr2 = (byte*)dstPtr + dstData.Stride * (row + i) + (col) * 4;
                            if (dstPtr2[3] > 0) {
                                r += kern * dstPtr2[2];
                                g += kern * dstPtr2[1];
                                b += kern * dstPtr2[0];
                                a += kern * dstPtr2[3];
                            }
                        }
                        if (ind != 0) {
                            r /= ind;
                            g /= ind;
                            b /= ind;
                            a /= ind;
                        }
                        byte* p1 = (byte*)dst2Ptr + row * dstData2.Stride + 4 * col;
                        p1[2] = Utility.ClampToByte(r);
                        p1[1] = Utility.ClampToByte(g);
                        p1[0] = Utility.ClampToByte(b);
                        p1[3] = Utility.ClampToByte(a);
                    }
                }

                // dstImg2 was only the intermediate buffer and is disposed; tmp is disposed only
                // when Curves created it, never when it is the caller's source.
                Utility.UnlockBits(dstImg2, dstData);
                Utility.UnlockBits(dstImg, dstData2);
                tmp.UnlockBits(srcData);
                Utility.DisposeImage(ref dstImg2);

                if (dispose) Utility.DisposeImage(ref tmp);

                return dstImg;
            }
        }
    }
}
