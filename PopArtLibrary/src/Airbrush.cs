/*
 * Paints one airbrush dab in place onto a 32-bit ARGB bitmap, blending the brush color into each
 * covered pixel by a weight. The caller sets FillSize for the dab position and tip size,
 * BrushColor and Hardness, sets Start, and then calls the two-argument Apply once per dab; the
 * one-argument Apply only returns a copy. Weights come from the custom brushFactors grid when
 * there is one, and otherwise from a round or square falloff based on hardness. Round and square
 * weights go into the inherited factors cache on the first dab and are reused by later dabs until
 * a hardness, size or tip change, or a clipped dab, clears the cache.
 */
namespace PopArtLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using RenleZa;

    /// <summary>
    /// Airbrush tool.
    /// </summary>
    public class Airbrush : BasicBrush
    {
        /// <summary>
        /// Perform filter specific cleanup.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.Airbrush;
        }

        /// <summary>
        /// Filter clone
        /// </summary>
        /// <returns>New filter.</returns>
        public override IFilter Clone()
        {
            // The base constructor copies brushFactors element by element, so the clone gets its
            // own grid; the factors cache and Start state are not carried over.
            return new Airbrush(BrushTip, Hardness, FillSize, BrushColor, brushFactors);
        }

        /// <summary>
        /// Create filter.
        /// </summary>
        /// <param name="b">Brush type.</param>
        /// <param name="h">Hardness.</param>
        /// <param name="fillSize">Brush size rectangle.</param>
        /// <param name="brushColor">Color.</param>
        /// <param name="brushFactors">Custom brush factors.</param>
        public Airbrush(BrushTipType b, int h, Rectangle fillSize, Color brushColor, int[,] brushFactors)
            : base(b, h, 0, Color.White, brushFactors)
        {
            // The base constructor receives tolerance 0 and White as the start color. FillSize
            // goes through the base setter, which clears the factors cache when width or height
            // changes.
            Init();
            FillSize = fillSize;
            BrushColor = brushColor;
        }

        /// <summary>
        /// Brush color.
        /// </summary>
        public Color BrushColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
            }
        }

        /// <summary>
        /// Apply filter.
        /// </summary>
        /// <param name="srcImg">Source bitmap.</param>
        /// <returns>Cloned bitmap.</returns>
        public override Bitmap Apply(Bitmap srcImg)
        {
            return (Bitmap)srcImg.Clone();
        }

        /// <summary>
        /// Apply filter.
        /// </summary>
        /// <param name="srcImg">Image to modify.</param>
        /// <param name="orgImg">Original image. Same as src for most filters.</param>
        public override unsafe void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            // Nothing is painted unless Start has been set to true.
            if (!start) return;

            try
            {
                // The tip covers size1 by size1 pixels, starting at (size.X, size.Y) as its
                // top-left corner.
                int size1 = size.Width;
                int x = size.X;
                int y = size.Y;

                // size1 maintains size of square tip
                size1++;
                // size2 is the tip radius and size3 is its square. For example, Width 9 gives
                // size1 10, size2 5 and size3 25.
                double size2 = size1 / 2.0;
                double size3 = size2 * size2;
                // At hardness 100 this gives 100 * 10 / 1000 = 1.0, and at 50 it gives about
                // 0.354. It is only used below 100, where it is the weight at the tip center.
                double hmul = hardness * Math.Sqrt((double)hardness) / 1000.0;

                bool bCreateFactors = false;
                bool bClipped = false;

                if (brushTip == BrushTipType.Custom && brushFactors != null)
                {
                    // A custom grid twice the tip width is centered on (size.X, size.Y) instead of
                    // starting there.
                    if (brushFactors.GetLength(0) == 2 * size.Width)
                    {
                        x = size.X - size.Width / 2;
                        y = size.Y - size.Height / 2;
                        size1 = 2 * size.Width;
                    }
                }
                else
                {
                    // When no cache exists, one is allocated, and this dab fills it while
                    // painting.
                    if (factors == null)
                    {
                        factors = new double[size1, size1];
                        bCreateFactors = true;
                    }
                }

                // Locked as 32bppArgb, so each pixel is 4 bytes in B, G, R, A order, which the
                // indexes p[0] to p[3] rely on.
                BitmapData srcData = Utility.LockBits(srcImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* pSrc = (byte*)srcData.Scan0.ToPointer();

                // Rows and columns outside the bitmap are skipped. They are recorded in bClipped
                // because their cache entries never get written.
                for (int k = 0; k < size1; k++)
                {
                    if (y + k < 0 || y + k >= srcImg.Height)
                    {
                        bClipped = true;
                        continue;
                    }

                    double k1 = (k - size2) * (k - size2);

                    for (int m = 0; m < size1; m++)
                    {
                        if (x + m < 0 || x + m >= srcImg.Width)
                        {
                            bClipped = true;
                            continue;
                        }

                        byte* p = pSrc + srcData.Stride * (y + k) + (x + m) * 4;

                        if (brushTip == BrushTipType.Custom && brushFactors != null)
                        {
                            // Grid cells outside the grid, or with value 0 or less, leave the
                            // pixel untouched.
                            if (m >= 0 && m < brushFactors.GetLength(0) && k >= 0 && k < brushFactors.GetLength(1) && brushFactors[m, k] > 0)
                            {
                                // Hardness 100 with a grid value of 255 gives a weight of 1.0,
                                // which fully replaces the pixel with the brush color.
                                double fg = ((double)hardness * (double)brushFactors[m, k]) / 25500.0;
                                double bg = 1.0 - fg;

                                p[2] = (byte)Math.Min(255, fg * foreColor.R + bg * (int)p[2]);
                                p[1] = (byte)Math.Min(255, fg * foreColor.G + bg * (int)p[1]);
                                p[0] = (byte)Math.Min(255, fg * foreColor.B + bg * (int)p[0]);
                                // Alpha moves toward 255 by the same weight, plus 1, and is capped
                                // at 255.
                                p[3] = (byte)Math.Min(255, fg * 255.0 + bg * (int)p[3] + 1.0);
                            }
                        }
                        else if (brushTip == BrushTipType.Round || brushFactors == null)
                        {
                            // m1 is the squared distance from the tip center, so only pixels
                            // within radius size2 are painted.
                            double m1 = (m - size2) * (m - size2) + k1;
                            double m2 = Math.Sqrt(m1);

                            if (m2 <= size2)
                            {
                                double fg = 1.0;

                                if (hardness < 100)
                                {
                                    if (bCreateFactors)
                                    {
                                        // The weight falls off with squared distance. With size2 5
                                        // and hmul h, a pixel 4 from the center gets h * (1 -
                                        // 16/25) = 0.36h.
                                        double foreground = hmul - hmul * m1 / size3;

                                        fg = Math.Min(1.0, foreground);

                                        // Pixels in the outermost one-pixel ring are scaled down
                                        // by their distance to the edge. A pixel exactly at radius
                                        // 5 ends with weight 0.
                                        if (m2 > (size2 - 1))
                                        {
                                            fg = fg * (size2 - m2);
                                        }

                                        factors[m, k] = fg;
                                    }
                                    else
                                    {
                                        // At hardness 100 or more the cache is never read or
                                        // written, and the weight stays 1.0.
                                        fg = factors[m, k];
                                    }
                                }

                                double bg = 1.0 - fg;

                                p[2] = (byte)Math.Min(255, fg * foreColor.R + bg * (int)p[2]);
                                p[1] = (byte)Math.Min(255, fg * foreColor.G + bg * (int)p[1]);
                                p[0] = (byte)Math.Min(255, fg * foreColor.B + bg * (int)p[0]);
                                p[3] = (byte)Math.Min(255, fg * 255.0 + bg * (int)p[3] + 1.0);
                            }
                        }
                        else
                        {
                            double fg = 1.0;

                            if (hardness < 100)
                            {
                                if (bCreateFactors)
                                {
                                    // Square tip: the weight falls off linearly with the larger of
                                    // the horizontal and vertical distances, so it reaches 0 at
                                    // the square's edge.
                                    double foreground = hmul - hmul * Math.Max(Math.Abs(m - size2), Math.Abs(k - size2)) / size2;
                                    fg = Math.Min(1.0, foreground);
                                    factors[m, k] = fg;
                                }
                                else
                                {
                                    fg = factors[m, k];
                                }
                            }

                            double bg = 1.0 - fg;

                            p[2] = (byte)Math.Min(255, fg * foreColor.R + bg * (int)p[2]);
                            p[1] = (byte)Math.Min(255, fg * foreColor.G + bg * (int)p[1]);
                            p[0] = (byte)Math.Min(255, fg * foreColor.B + bg * (int)p[0]);
                            p[3] = (byte)Math.Min(255, fg * 255.0 + bg * (int)p[3] + 1.0);
                        }
                    }
                }

                // If an exception is thrown inside the loop, this unlock is skipped.
                Utility.UnlockBits(srcImg, srcData);

                // A cache filled by a clipped dab is incomplete, so it is rebuilt on the next dab.
                if (bCreateFactors && bClipped)
                {
                    factors = null;
                }
            }
            catch (Exception e)
            {
                // Errors are passed to MyMsgBox.ErrorBoxDev and are not rethrown to the caller.
                MyMsgBox.ErrorBoxDev(e);
            }
        } // Apply
    } // class Airbrush
} // namespace
