/*
 * Finds red-eye pupils and recolours them. Apply marks each pixel as a red candidate by comparing
 * red with green and blue, scaled by the threshold. Analyze then flood-fills each untested
 * candidate region through IsCirkel. Regions of at least 16 pixels whose outline stays at a steady
 * distance from their median centre are marked in glow, together with a disc around that centre. A
 * repaint tints glow pixels with the chosen pupil colour, blends boundary pixels with the
 * original, and in previews can paint raw candidates red. The mask arrays are instance fields
 * shared by the private methods and reallocated on each Apply call.
 */
using RenleZa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class RedEyeRemoval : Filter
    {
        /// <summary>
        /// This is the candidate mask from the colour test in Apply, indexed [x, y].
        /// </summary>
        bool[,] red;
        /// <summary>
        /// These are the pixels to recolour: regions that passed the roundness test plus the disc
        /// around each one's centre.
        /// </summary>
        bool[,] glow;
        /// <summary>
        /// These pixels already belong to an analysed region, so each region seeds IsCirkel only
        /// once.
        /// </summary>
        bool[,] doNotTest;
        /// <summary>
        /// Holds the region found by the latest flood fill; each IsCirkel call clears and rebuilds
        /// it.
        /// </summary>
        bool[,] antiAliasingMask;
        /// <summary>
        /// Holds the flood-fill marks, including non-red pixels that were already checked; it is
        /// also cleared on each IsCirkel call.
        /// </summary>
        bool[,] visited;
        int width;
        int height;
        /// <summary>
        /// Collects boundary pixels from IsCirkel, which the repaint blends with the source; it is
        /// emptied at the start of each Apply.
        /// </summary>
        List<Point> edgePixels = new List<Point>();

        #region Init
        public override void Init()
        {
            effectType = EffectType.RedEyeRemoval;
            // Int1 is the colour threshold (1-128, default 50) and Int2 the darkness percent
            // (default 50). Bool1 turns on candidate marking, and List1 is the pupil colour: 0
            // blue, 1 brown, 2 hazel, 3 gray.
            info.Initialize(effectType, false, false, fill20:true,
                new IntParameter(LanguageItem.IntThreshold, 50, 1, 128, LanguageItem.IntLevels),
                new IntParameter(LanguageItem.IntDarkness, 50, 0, 100, LanguageItem.IntPercent),
                null,
                null,
                null,
                null,
                new BoolParameter(LanguageItem.BoolInvert, false, LanguageItem.BoolMarkEffects),
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                new ListParameter(LanguageItem.ListPupilColor, 0, LanguageItem.ListPupilColorText, "", false,
                    new LanguageItem[] { LanguageItem.ListBlue, LanguageItem.ListBrown, LanguageItem.ListHazel, LanguageItem.ListGray }),
                null,
                null);
        }
        #endregion

        #region public override IFilter Clone()
        public override IFilter Clone()
        {
            return Clone(new RedEyeRemoval());
        }
        #endregion

        public RedEyeRemoval()
        {
            Init();
        }

        #region LinearFloodFill4
        /// <summary>
        /// Marks in antiAliasingMask the 4-connected red region that contains (x, y). The row and
        /// column through the seed are walked first, then every red, unvisited neighbour of that
        /// cross is pushed as a seed for another fill, kept on an explicit stack.
        /// </summary>
        private void LinearFloodFill4(int x, int y)
        {
            Stack<Point> pending = new Stack<Point>();
            pending.Push(new Point(x, y));
            while (pending.Count > 0)
            {
            Point seed = pending.Pop();
            x = seed.X;
            y = seed.Y;
            // A pixel can be pushed more than once before it is processed, so later copies are
            // skipped here.
            if (visited[x, y])
            {
                continue;
            }
            // The seed is always red, because IsCirkel starts from a red pixel and only red pixels
            // are pushed below.
            antiAliasingMask[x, y] = red[x, y];
            visited[x, y] = true;
            // Move left
            int left = x;
            // Each arm copies red into the mask and stops just past the first non-red pixel, or at
            // the image edge or a visited pixel. The increment after it brings the index back to
            // the last pixel of the run.
            do
            {
                left--;
                if (left < 0 || visited[left, y])
                {
                    break;
                }
                antiAliasingMask[left, y] = red[left, y];
                visited[left, y] = true;
            } while (antiAliasingMask[left, y]);
            left++;
            // Move right
            int right = x;
            do
            {
                right++;
                if (right >= width || visited[right, y])
                {
                    break;
                }
                antiAliasingMask[right, y] = red[right, y];
                visited[right, y] = true;
            } while (antiAliasingMask[right, y]);
            right--;
            // Move up
            int up = y;
            do
            {
                up--;
                if (up < 0 || visited[x, up])
                {
                    break;
                }
                antiAliasingMask[x, up] = red[x, up];
                visited[x, up] = true;
            } while (antiAliasingMask[x, up]);
            up++;
            // Move down
            int down = y;
            do
            {
                down++;
                if (down >= height || visited[x, down])
                {
                    break;
                }
                antiAliasingMask[x, down] = red[x, down];
                visited[x, down] = true;
            } while (antiAliasingMask[x, down]);
            down--;
            // look for nieighbours
            for (int i = left; i <= right; i++)
            {
                // For the pixels above and below the row run, red ones become new seeds. Non-red
                // ones are marked visited so they are never checked again.
                if (y > 0 && !visited[i, y - 1])
                {
                    if (red[i, y - 1])
                    {
                        pending.Push(new Point(i, y - 1));
                    }
                    else
                    {
                        visited[i, y - 1] = true;
                    }
                }
                if (y < height - 1 && !visited[i, y + 1])
                {
                    if (red[i, y + 1])
                    {
                        pending.Push(new Point(i, y + 1));
                    }
                    else
                    {
                        visited[i, y + 1] = true;
                    }
                }
            }
            for (int i = up; i <= down; i++)
            {
                // The left and right neighbours of the column run are checked the same way.
                // Together the two scans reach every 4-connected red pixel.
                if (x > 0 && !visited[x - 1, i])
                {
                    if (red[x - 1, i])
                    {
                        pending.Push(new Point(x - 1, i));
                    }
                    else
                    {
                        visited[x - 1, i] = true;
                    }
                }
                if (x < width - 1 && !visited[x + 1, i])
                {
                    if (red[x + 1, i])
                    {
                        pending.Push(new Point(x + 1, i));
                    }
                    else
                    {
                        visited[x + 1, i] = true;
                    }
                }
            }
            }
        }
        #endregion

        #region CenterOfMass
        /// <summary>
        /// Returns the first column (when isX is true) or row at which the running count of region
        /// pixels exceeds tot; with tot = n/2 this is the median coordinate, not the mean. For
        /// example, with 5 pixels in column 10, 5 in column 11 and tot 5, the count passes 5 at
        /// column 11. It returns 0 if the count never exceeds tot.
        /// </summary>
        private int CenterOfMass(bool isX, int tot)
        {
            int n = 0;
            if (isX)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (antiAliasingMask[x, y])
                        {
                            n++;
                        }
                        if (n > tot)
                        {
                            return x;
                        }
                    }
                }
            }
            else
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (antiAliasingMask[x, y])
                        {
                            n++;
                        }
                        if (n > tot)
                        {
                            return y;
                        }
                    }
                }
            }
            return 0;
        }
        #endregion

        #region IsCirkel
        /// <summary>
        /// Flood-fills the region containing (i, j) and, if its outline is round enough, adds it to
        /// glow. The masks are cleared over the whole image first, because the fill relies on both
        /// starting empty. The region always ends up in doNotTest, whatever the test decides, so
        /// Analyze does not seed from it again. Any exception is reported through
        /// MyMsgBox.ErrorBoxDev and the remaining steps are skipped.
        /// </summary>
        private void IsCirkel(int i, int j)
        {
            // get parameters
            int intThreshold = info.Int1;
            int x;
            int y;
            try
            {
                // reset arrays
                for (x = 0; x < width; x++)
                {
                    for (y = 0; y < height; y++)
                    {
                        antiAliasingMask[x, y] = false;
                        visited[x, y] = false;
                    }
                }
                LinearFloodFill4(i, j);
                int n = 0;
                for (x = 0; x < width; x++)
                {
                    for (y = 0; y < height; y++)
                    {
                        if (antiAliasingMask[x, y])
                        {
                            n++;
                        }
                    }
                }
                // if pupil is large enough
                if (n >= 16)
                {
                    int mx = CenterOfMass(true, n / 2);
                    int my = CenterOfMass(false, n / 2);
                    List<double> list = new List<double>();
                    List<Point> list2 = new List<Point>();
                    for (x = 0; x < width; x++)
                    {
                        for (y = 0; y < height; y++)
                        {
                            // Boundary pixels are region pixels on the image border or with a
                            // 4-neighbour outside the region. Their distances to the median centre
                            // go into list, with the points at the same index in list2.
                            if (antiAliasingMask[x, y]
                                /* check surrounding pixels */
                                && (x == 0 || (x > 0 && !antiAliasingMask[x - 1, y])
                                || x == width - 1 || (x < width - 1 && !antiAliasingMask[x + 1, y])
                                || y == 0 || (y > 0 && !antiAliasingMask[x, y - 1])
                                || y == height - 1 || (y < height - 1 && !antiAliasingMask[x, y + 1])))
                            {
                                list.Add(Math.Sqrt((x - mx) * (x - mx) + (y - my) * (y - my)));
                                list2.Add(new Point(x, y));
                            }
                        }
                    }
                    /*
                     * calculate mean distance from center to pixels
                     */
                    double mean_dist = 0;
                    int i2;
                    for (i2 = 0; i2 < list.Count; i2++)
                    {
                        mean_dist += list[i2];
                    }
                    double mean = mean_dist / list.Count; // mean distance
                    // Boundary pixels closer than two thirds of the mean distance are treated as
                    // outliers.
                    double limit = 2 * mean / 3;

                    // remove outlr
                    mean_dist = 0;
                    int n2 = 0;
                    int n3 = 0;
                    for (int i3 = 0; i3 < list.Count; i3++)
                    {
                        // A pixel is kept if it lies beyond limit, or once more than n/9 near
                        // pixels have been dropped. Kept pixels go to edgePixels and into a new
                        // mean, even if the region later fails the test.
                        if (list[i3] > limit || n3 > n / 9) // remove outliers
                        {
                            edgePixels.Add(list2[i3]);
                            mean_dist += list[i3];
                            n2++;
                        }
                        else
                        {
                            n3++;
                        }
                    }
                    mean = mean_dist / n2;
                    double sumSquares = 0;
                    n2 = 0;
                    // The spread is measured only over pixels beyond limit, around the new mean.
                    for (int i4 = 0; i4 < list.Count; i4++)
                    {
                        if (list[i4] > limit) // remove outliers
                        {
                            double diff = list[i4] - mean;
                            sumSquares += diff * diff;
                            n2++;
                        }
                    }
                    // The roundness test requires the standard deviation to be below mean/5 times
                    // sqrt(1 + (50 - T)^2/100), with integer division. T = 50 gives mean/5. T = 30
                    // gives sqrt(1 + 400/100) = sqrt(5), about 0.45 mean. Thresholds further from
                    // 50 therefore accept looser outlines.
                    if (Math.Sqrt(sumSquares / n2) < (mean / 5.0 * Math.Sqrt(1 + (50 - intThreshold) * (50 - intThreshold) / 100)))
                    {
                        for (int i5 = 0; i5 < width; i5++)
                        {
                            for (int i6 = 0; i6 < height; i6++)
                            {
                                if (antiAliasingMask[i5, i6])
                                {
                                    glow[i5, i6] = true;
                                }
                                else
                                {
                                    // Besides the region itself, every pixel within three quarters
                                    // of the mean distance from the centre is marked, so non-red
                                    // pixels near the centre are recoloured too.
                                    double dist = MyMath.Pythagoras(i5 - mx, i6 - my);
                                    if (dist <= (3 * mean / 4))
                                    {
                                        glow[i5, i6] = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // The region is marked here whether or not it passed, so later seeds inside it are
                // skipped.
                for (int i2 = 0; i2 < width; i2++)
                {
                    for (int i3 = 0; i3 < height; i3++)
                    {
                        if (antiAliasingMask[i2, i3])
                        {
                            doNotTest[i2, i3] = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MyMsgBox.ErrorBoxDev(exception);
            }
        }
        #endregion

        #region Analyze
        /// <summary>
        /// Scans column by column, and each red pixel not yet covered by an earlier region seeds
        /// one IsCirkel call. An exception ends the scan and is shown through MyMsgBox.ErrorBoxDev.
        /// </summary>
        private void Analyze()
        {
            try
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        if (red[i, j] && !doNotTest[i, j])
                        {
                            IsCirkel(i, j);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MyMsgBox.ErrorBoxDev(exception);
            }
        }
        #endregion
        #region Apply

        #region Apply
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            // Candidate marking is forced off outside previews, overwriting the stored setting, so
            // the final output never contains the red marker.
            if (!isPreview)
            {
                info.Bool1 = false;
            }

            width = srcImg.Width;
            height = srcImg.Height;

            // The masks are reallocated at the image size on every call and edgePixels is emptied,
            // so nothing carries over from a previous image.
            red = new bool[width, height];
            glow = new bool[width, height];
            doNotTest = new bool[width, height];
            antiAliasingMask = new bool[width, height];
            visited = new bool[width, height];
            edgePixels.Clear();

            // The source stays locked until the end, and the repaint reads it through this same
            // BitmapData.
            BitmapData srcBitmapData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

            int remain = srcBitmapData.Stride - width * 4;
            byte* p = (byte*)srcBitmapData.Scan0.ToPointer();
            int i, j;
            for (j = 0; j < height; j++)
            {
                for (i = 0; i < width; i++)
                {
                    red[i, j] = false;
                    glow[i, j] = false;
                    doNotTest[i, j] = false;
                    // A pixel is a candidate when red exceeds 32 and is at least 150*(100-T)/5000
                    // times green and 140*(100-T)/5000 times blue, in integer arithmetic. T = 50
                    // gives 1.5 and 1.4, so 120, 60, 50 passes because 120 >= 90 and 120 >= 70.
                    // From T = 100 upwards both bounds are zero or negative, so any red above 32
                    // passes.
                    if (*(p + 2) > 32 && *(p + 2) >= 150 * (100 - info.Int1) * *(p + 1) / 5000
                        && p[2] >= 140 * (100 - info.Int1) * *p / 5000)
                    {
                        red[i, j] = true;
                    }
                    p += 4;
                }
                p += remain;
            }

            // Analyze fills glow, doNotTest and edgePixels before the repaint reads them.
            Analyze();

            // repaint
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstBitmapData = Utility.LockBits(dstImg, width, height);
            byte* bsp = (byte*)srcBitmapData.Scan0.ToPointer();
            byte* bdp = (byte*)dstBitmapData.Scan0.ToPointer();

            for (j = 0; j < height; j++)
            {
                for (i = 0; i < width; i++)
                {
                    // Glow pixels are recoloured. Other candidates are set to 192, 0, 0 only while
                    // Bool1 is on, and every remaining pixel keeps the cloned source value.
                    if (glow[i, j])
                    {
                        // Darkness D scales the luma by 0.8*(100-D)/50, giving 0.8 at D = 50 and
                        // 1.6 at D = 0. For example, gray 100 at D = 50 gives num = 80, which the
                        // blue option turns into r = g = 66.7, b = 80.
                        float gray = 0.2125f * *(bsp + 2) + 0.7154f * *(bsp + 1) + 0.0721f * *(bsp);
                        var num = 0.8f * (100 - info.Int2) / 50.0f * gray;
                        // Pixels brighter than 220 become plain gray with no tint.
                        if (gray > 220)
                        {
                            *(bdp + 2) = *(bdp + 1) = *(bdp) = (byte)gray;
                        }
                        else
                        {
                            float r, g, b;
                            // The channel ratios depend on the pupil colour. Blue scales red and
                            // green to 5/6, brown scales green to 3/4 and blue to 2/3, hazel
                            // scales blue to 5/6, and gray keeps all three equal.
                            if (info.List1 == 0)
                            {
                                r = 5.0f * num / 6.0f;
                                g = 5.0f * num / 6.0f;
                                b = num;
                            }
                            else if (info.List1 == 1)
                            {
                                r = num;
                                g = 3f * num / 4.0f;
                                b = 2.0f * num / 3.0f;
                            }
                            else if (info.List1 == 2)
                            {
                                r = num;
                                g = num;
                                b = 5.0f * num / 6.0f;
                            }
                            else
                            {
                                r = num;
                                g = num;
                                b = num;
                            }
                            // Brighter pixels keep more of their gray. Above 200 the mix is two
                            // parts gray to one part tint, above 180 it is equal parts, above 160
                            // one part gray to two parts tint, and otherwise tint alone.
                            if (gray > 200)
                            {
                                *(bdp + 2) = (byte)Math.Min(255f, (2.0f * gray + r) / 3.0f);
                                *(bdp + 1) = (byte)Math.Min(255f, (2.0f * gray + g) / 3.0f);
                                *(bdp) = (byte)Math.Min(255f, (2.0f * gray + b) / 3.0f);
                            }
                            else if (gray > 180)
                            {
                                *(bdp + 2) = (byte)Math.Min(255f, (gray + r) / 2.0f);
                                *(bdp + 1) = (byte)Math.Min(255f, (gray + g) / 2.0f);
                                *(bdp) = (byte)Math.Min(255f, (gray + b) / 2.0f);
                            }
                            else if (gray > 160)
                            {
                                *(bdp + 2) = (byte)((gray + 2.0f * r) / 3.0f);
                                *(bdp + 1) = (byte)((gray + 2.0f * g) / 3.0f);
                                *(bdp) = (byte)((gray + 2.0f * b) / 3.0f);
                            }
                            else
                            {
                                *(bdp + 2) = (byte)r;
                                *(bdp + 1) = (byte)g;
                                *(bdp) = (byte)b;
                            }
                        }
                        // Boundary pixels from IsCirkel are averaged with the original source
                        // pixel to soften the edge of the recoloured area.
                        if (edgePixels.Contains(new Point(i, j)))
                        {
                            *(bdp + 2) = (byte)((*(bdp + 2) + *(bsp + 2)) / 2);
                            *(bdp + 1) = (byte)((*(bdp + 1) + *(bsp + 1)) / 2);
                            *(bdp) = (byte)((*(bdp) + *bsp) / 2);
                        }
                    }
                    else if (red[i, j] && info.Bool1)
                    {
                        *(bdp + 2) = 192;
                        *(bdp + 1) = 0;
                        *(bdp) = 0;
                    }
                    bsp += 4;
                    bdp += 4;
                }
                bsp += remain;
                bdp += remain;
            }
            Utility.UnlockBits(dstImg, dstBitmapData);
            Utility.UnlockBits(srcImg, srcBitmapData);
            return ApplyBrush(srcImg, dstImg);
        }
        #endregion
        #endregion
    }
}
