/*
 * Flood-fills an image region starting from a seed pixel and then paints it, or only reports which
 * pixels belong to it. Apply reads the seed colour and builds per-channel tolerance bounds. It
 * then marks qualifying pixels in pixelsChecked, either by a connected fill (LinearFloodFill4) or
 * by testing every pixel (global mode), with CheckPixel deciding membership. FillBitmap then
 * writes a solid colour, a brush pattern or transparency over the marked pixels. For the
 * PaintBucketInt and VectorRegion types the source bitmap is analysed in place and nothing is
 * painted; callers read pixelsChecked and the pixelsX/pixelsY lists instead.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using RenleZa;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class PaintBucket : Filter
    {
        /// <summary>
        /// Seed pixel; Apply returns the image untouched when it lies outside the bitmap.
        /// </summary>
        Point startPoint;
        /// <summary>
        /// Colour sampled at startPoint at the start of each Apply; CheckPixel compares against it,
        /// exactly in VectorRegion mode and through mincolor/maxcolor otherwise.
        /// </summary>
        private Color startColor = Color.White;
        private Color color = Color.White;
        /// <summary>
        /// When set and makeTransparent is false, FillBitmap paints marked pixels from this brush
        /// instead of the flat colour.
        /// </summary>
        private Brush brush = null;

        /// <summary>
        /// Bitmap dimensions used by LinearFloodFill4 for its right and bottom bounds; assigned
        /// only on the local-colour path, before any fill call.
        /// </summary>
        private Size bmpsize;
        /// <summary>
        /// Start and byte length of each row of the locked destination bits; LinearFloodFill4
        /// addresses pixel (x, y) as scan0 + stride * y + 4 * x, so both are valid only while Apply
        /// holds the lock.
        /// </summary>
        private unsafe byte* scan0;
        private int stride;

        /// <summary>
        /// localColor grows a connected region from the seed; any other value selects every pixel
        /// in the image that passes CheckPixel, connected or not.
        /// </summary>
        private FloodModeType floodMode = FloodModeType.localColor;
        private int tolerance = 0;
        /// <summary>
        /// Inclusive per-channel bounds in R, G, B, A order: the seed value minus and plus
        /// tolerance. They may fall below 0 or above 255, e.g. seed R 240 with tolerance 30 gives
        /// 210..270.
        /// </summary>
        private int[] mincolor = new int[4];
        private int[] maxcolor = new int[4];
        /// <summary>
        /// makeTransparent makes FillBitmap clear the alpha of marked pixels rather than paint
        /// them; fillTransparent makes any pixel with alpha below 255 count as a match, and makes
        /// painting write the alpha channel too.
        /// </summary>
        private bool makeTransparent = false;
        private bool fillTransparent = true;

        //limits the recursion depth; deeper points are queued
        private int maxDepth = 100;
        /// <summary>
        /// Points reached at maxDepth are parked here and restarted at depth 1 by the loop in
        /// Apply, which bounds stack growth on large regions.
        /// </summary>
        private Queue<Point> pointsRemaining = new Queue<Point>();

        /// <summary>
        /// One byte per pixel, indexed [x, y]: 0 = not yet examined, 1 = examined and rejected, 2 =
        /// in the region. Recreated on each Apply with one spare column and row.
        /// </summary>
        public byte[,] pixelsChecked;

        /// <summary>
        /// Parallel lists of the x and y coordinates of each pixel marked 2, in the order they were
        /// marked; null when built with the painting constructor, so nothing is collected.
        /// </summary>
        public List<int> pixelsX = null;
        public List<int> pixelsY = null;

        /// <summary>
        /// Painting constructor: the region is filled with color, or with Brush if one is assigned
        /// later, on a clone of the input; pixel coordinates are not collected.
        /// </summary>
        public PaintBucket(Point pt, Color color, FloodModeType floodMode, int tolerance, bool makeAreaTransparent, bool fillTransparentPixels)
        {
            effectType = EffectType.PaintBucket;

            StartPoint = pt;
            PaintColor = color;
            this.floodMode = floodMode;
            this.tolerance = tolerance;
            makeTransparent = makeAreaTransparent;
            fillTransparent = fillTransparentPixels;

            pixelsX = null;
            pixelsY = null;


        }
        /// <summary>
        /// Analysis constructor: Apply works on the input bitmap itself, returns null, and leaves
        /// the region in pixelsChecked and pixelsX/pixelsY. PaintColor keeps its White default.
        /// </summary>
        public PaintBucket(Point pt, FloodModeType floodMode, int tolerance, bool vectorize)
        {

            // VectorRegion switches CheckPixel to exact RGB matching and skips the tolerance
            // bounds.
            effectType = (vectorize) ?  EffectType.VectorRegion : EffectType.PaintBucketInt;

            StartPoint = pt;
            this.floodMode = floodMode;
            this.tolerance = tolerance;

            pixelsX = new List<int>();
            pixelsY = new List<int>();

        }

        public Brush Brush
        {
            get { return brush; }
            set { brush = value; }
        }

        public Point StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public Color PaintColor
        {
            get { return color; }
            set { color = value; }
        }

        public int Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        public override void Init()
        {

        }

        /// <summary>
        /// The copy is built through the painting constructor from the seed, colour, flood mode,
        /// tolerance and both transparency flags.
        /// </summary>
        public override IFilter Clone()
        {
            return new PaintBucket(StartPoint, PaintColor, floodMode, tolerance, makeTransparent, fillTransparent);
        }


        /// <summary>
        /// Returns a painted clone for painting types. For analysis types it returns null after
        /// marking, or the input itself when the seed is outside the bitmap.
        /// </summary>
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap dstimg = null;
            // Analysis types only read pixels, so no copy is made.
            if (effectType == EffectType.PaintBucketInt || effectType == EffectType.VectorRegion)
            {
                dstimg = srcImg;
            }
            else
            {
                dstimg = (Bitmap)srcImg.Clone();
            }





            if (startPoint.X < 0 || startPoint.X >= width || startPoint.Y < 0 || startPoint.Y >= height) return dstimg;
          

            // GetPixel runs here, before the LockBits call below, while the bitmap is not locked.
            startColor = dstimg.GetPixel(startPoint.X, startPoint.Y);
            // Fresh marks on each call, with every entry starting at 0, so one filter object can
            // be applied repeatedly.
            pixelsChecked = new byte[width + 1, height + 1];


            if (effectType != EffectType.VectorRegion)
            {
                mincolor[0] = startColor.R - tolerance;
                mincolor[1] = startColor.G - tolerance;
                mincolor[2] = startColor.B - tolerance;
                mincolor[3] = startColor.A - tolerance;


                maxcolor[0] = startColor.R + tolerance;
                maxcolor[1] = startColor.G + tolerance;
                maxcolor[2] = startColor.B + tolerance;
                maxcolor[3] = startColor.A + tolerance;
                // When the RGB bounds cover 0..255 in all three channels every pixel would pass,
                // so all are marked directly without locking or testing; e.g. seed (128, 128, 128)
                // with tolerance 128 gives bounds 0..256. Alpha is not part of this test.
                if (mincolor[0] <= 0 && mincolor[1] <= 0 && mincolor[2] <= 0 && maxcolor[0] >= 255 && maxcolor[1] >= 255 && maxcolor[2] >= 255)
                {

                    for (int i = 0; i < height; i++)
                    {
                        for (int j = 0; j < width; j++)
                        {

                            pixelsChecked[j, i] = 2;

                            if (pixelsX != null)
                            {
                                pixelsX.Add(j);
                                pixelsY.Add(i);
                            }
                        }

                    }
                    // For PaintBucketInt the marks and lists are the result; nothing is painted.
                    if (effectType == EffectType.PaintBucketInt) return null;

                    FillBitmap(srcImg, dstimg);

                    return dstimg;
                }

            }





            // Locked read-only because this stage only inspects pixels; FillBitmap takes its own
            // read-write lock later.
            BitmapData dstimgdata = Utility.LockBits(dstimg, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            scan0 = (byte*)dstimgdata.Scan0.ToPointer();
            stride = dstimgdata.Stride;



            if (floodMode == FloodModeType.localColor)
            {
                bmpsize = new Size(width, height);
                // Clearing drops any points left over from an earlier Apply.
                pointsRemaining.Clear();

                // Depth starts at 1; each recursive call adds 1 until maxDepth, where the point is
                // queued instead.
                LinearFloodFill4(startPoint.X, startPoint.Y, 1);

                // Drains queued seeds until none remain. A point queued more than once, or filled
                // after being queued, returns at once because it is already marked 2.
                while (pointsRemaining.Count > 0)
                {

                    Point next = pointsRemaining.Dequeue();
                    LinearFloodFill4(next.X, next.Y, 1);

                }

            }
            else
            {

                Utility.UnlockBits(dstimg, dstimgdata);
                dstimgdata = Utility.LockBits(dstimg, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Bytes of row padding past the last pixel, added at each row end so ptr lands on
                // the first pixel of the next row.
                int padding = dstimgdata.Stride - width * 4;
                byte* ptr = (byte*)dstimgdata.Scan0.ToPointer();

                // The two branches run the same scan; the first also records coordinates, the
                // second only marks.
                if (pixelsX != null)
                {
                    for (int y = 0; y < height; y++)
                    {

                        for (int x = 0; x < width; x++, ptr += 4)
                        {
                            // Global mode ignores connectivity: any pixel passing CheckPixel
                            // anywhere in the image joins the region.
                            if (CheckPixel(ptr))
                            {
                                pixelsChecked[x, y] = 2;

                                pixelsX.Add(x);
                                pixelsY.Add(y);
                            }
                        }
                        ptr += padding;
                    }
                }
                else
                {
                    for (int y = 0; y < height; y++)
                    {

                        for (int x = 0; x < width; x++, ptr += 4)
                        {
                            if (CheckPixel(ptr))
                            {
                                pixelsChecked[x, y] = 2;

                             }
                        }
                        ptr += padding;
                    }
                }


            }



            // Released before painting because FillBitmap locks dstimg again, read-write.
            Utility.UnlockBits(dstimg, dstimgdata);

            if (effectType == EffectType.PaintBucketInt || effectType == EffectType.VectorRegion)
            {
                return null;
            }

            // Runs only after pixelsChecked is complete, since it paints only pixels marked 2.
            FillBitmap(srcImg, dstimg);


            return dstimg;

            
        }

        /// <summary>
        /// Paints each pixel marked 2 in dstImg with the solid colour, the brush, or alpha 0;
        /// unmarked pixels keep their values. Width and height come from srcImg, which in Apply has
        /// the same size as dstImg.
        /// </summary>
        private unsafe void FillBitmap(Bitmap srcImg, Bitmap dstImg)
        {

            int width = srcImg.Width;
            int height = srcImg.Height;

            //bucket
            if (brush == null || makeTransparent)
            {

                //read and write to image
                BitmapData dstimgdata = Utility.LockBits(dstImg, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // Row padding in bytes, added after each row to skip to the start of the next row.
                int dstOffset = dstimgdata.Stride - width * 4;


                byte* dst = (byte*)dstimgdata.Scan0.ToPointer();

                for (int y = 0; y < height; ++y)
                {


                    for (int x = 0; x < width; ++x, dst += 4)
                    {



                        if (pixelsChecked[x, y] == 2)
                        {
                            // Transparency mode keeps the colour bytes and zeroes only alpha.
                            if (makeTransparent)
                            {

                                dst[3] = 0;

                            }
                            else
                            {

                                //opacity
                                if (opacity == 100)
                                {
                                    // In 32bpp ARGB memory the byte order is B, G, R, A, so R goes
                                    // to index 2 and B to index 0.
                                    dst[2] = color.R;
                                    dst[1] = color.G;
                                    dst[0] = color.B;

                                    // Without fillTransparent the pixel keeps its own alpha, so a
                                    // half-transparent pixel stays half-transparent after
                                    // colouring.
                                    if (fillTransparent) dst[3] = 255;
                                }
                                else
                                {
                                    // Opacity is a percentage blend of the paint colour over the
                                    // existing byte; e.g. opacity 40, color R 200 and existing R
                                    // 100 give (8000 + 6000) / 100 = 140.
                                    dst[2] = (byte)((opacity * color.R + (100 - opacity) * dst[2]) / 100);
                                    dst[1] = (byte)((opacity * color.G + (100 - opacity) * dst[1]) / 100);
                                    dst[0] = (byte)((opacity * color.B + (100 - opacity) * dst[0]) / 100);

                                    // Alpha blends toward fully opaque at the same percentage.
                                    if (fillTransparent) dst[3] = (byte)((opacity * 255 + (100 - opacity) * dst[3]) / 100);
                                }

                            }



                        }


                    }


                    dst += dstOffset;

                }

                Utility.UnlockBits(dstImg, dstimgdata);


            }
            else
            {

                //fill the bitmap with brush and then copy it over
                Bitmap brushbmp = (Bitmap)srcImg.Clone();
                // The brush fills a full-size copy so its pattern lines up with image coordinates;
                // marked pixels are then copied from it one by one.
                Graphics g1 = Graphics.FromImage(brushbmp);
                g1.FillRectangle(this.brush, 0, 0, width, height);
                g1.Dispose(); g1 = null;


                //read and write to image
                BitmapData dstimgdata = Utility.LockBits(dstImg, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                //read only for brush bitmap
                BitmapData brushdata = Utility.LockBits(brushbmp, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Row padding of the brush bitmap, added to both pointers at each row end.
                int brushOffset = brushdata.Stride - width * 4;
                byte* brush = (byte*)brushdata.Scan0.ToPointer();
                byte* dst = (byte*)dstimgdata.Scan0.ToPointer();



                for (int y = 0; y < height; ++y)
                {


                    for (int x = 0; x < width; ++x, brush += 4, dst += 4)
                    {


                        if (pixelsChecked[x, y] == 2)
                        {
                            if (makeTransparent)
                            {

                                dst[3] = 0;

                            }
                            else
                            {

                                //opacity
                                if (opacity == 100)
                                {
                                    // At full opacity the brush pixel replaces the destination
                                    // colour directly.
                                    dst[2] = brush[2];
                                    dst[1] = brush[1];
                                    dst[0] = brush[0];

                                    // With fillTransparent the brush alpha is copied too, so a
                                    // translucent brush gives translucent output.
                                    if (fillTransparent) dst[3] = brush[3];
                                }
                                else
                                {
                                    // Same percentage blend as the solid-colour branch, with the
                                    // brush pixel as the paint.
                                    dst[2] = (byte)((opacity * brush[2] + (100 - opacity) * dst[2]) / 100);
                                    dst[1] = (byte)((opacity * brush[1] + (100 - opacity) * dst[1]) / 100);
                                    dst[0] = (byte)((opacity * brush[0] + (100 - opacity) * dst[0]) / 100);

                                    if (fillTransparent) dst[3] = (byte)((opacity * brush[3] + (100 - opacity) * dst[3]) / 100);
                                }

                            }




                        }


                    }


                    brush += brushOffset;
                    dst += brushOffset;

                }

                Utility.UnlockBits(dstImg, dstimgdata);
                Utility.UnlockBits(brushbmp, brushdata);
                // The temporary brush bitmap is disposed once its bits are unlocked.
                Utility.DisposeImage(ref brushbmp);

            }


        }

        /// <summary>
        /// Marks (x, y), then extends it in straight runs left, right, up and down until it meets a
        /// rejected, already-examined or out-of-bounds pixel. For every pixel of the horizontal run
        /// it tests the rows above and below, and for every pixel of the vertical run the columns
        /// on each side, recursing into matches. Recursive calls pass only points that passed
        /// CheckPixel; (x, y) itself is not tested here.
        /// </summary>
        private unsafe void LinearFloodFill4(int x, int y, int depth)
        {

            // Already in the region, e.g. reached by another branch or filled after being queued.
            if (pixelsChecked[x, y] == 2) return;

            // At the depth limit the point is deferred to pointsRemaining instead of recursing
            // further.
            if (depth == maxDepth)
            {
                pointsRemaining.Enqueue(new Point(x, y));
                return;
            }

            byte* p = scan0 + stride * y + 4 * x;
            // Marked before scanning so the scans and recursive calls treat it as visited.
            pixelsChecked[x, y] = 2;

            if (pixelsX != null)
            {
                pixelsX.Add(x);
                pixelsY.Add(y);
            }


            int left = x;
            byte* pLeft = p;
            while (true)
            {
                left--; pLeft -= 4;


                // Stops at the image edge or at any pixel already examined; a mark of 1 (rejected)
                // or 2 (filled) both end the run.
                if (left < 0 || pixelsChecked[left, y] > 0) break;

                if (CheckPixel(pLeft))
                {
                    pixelsChecked[left, y] = 2;

                    if (pixelsX != null)
                    {
                        pixelsX.Add(left);
                        pixelsY.Add(y);
                    }
                }
                else
                {

                    // Rejected pixels are marked 1 so later scans skip them without testing again.
                    pixelsChecked[left, y] = 1;
                    break;
                }
            }
            // Steps back onto the last pixel of the run; e.g. x = 5 with matches at 4 and 3 and a
            // boundary at 2 leaves left = 3.
            left++;



            int right = x;
            byte* pRight = p;
            while (true)
            {
                right++; pRight += 4;

                if (right >= bmpsize.Width || pixelsChecked[right, y] > 0) break;

                if (CheckPixel(pRight))
                {
                    pixelsChecked[right, y] = 2;

                    if (pixelsX != null)
                    {
                        pixelsX.Add(right);
                        pixelsY.Add(y);
                    }
                }
                else
                {
                    pixelsChecked[right, y] = 1;
                    break;
                }
            }
            // Same step back, so right is the last matching column.
            right--;


            int up = y;
            pRight = p;
            while (true)
            {
                up--;
                // The address is formed before the bounds test but is only read after the test
                // passes.
                pRight = scan0 + stride * up + 4 * x;

                if (up < 0 || pixelsChecked[x, up] > 0)  break;

                if (CheckPixel(pRight))
                {
                    pixelsChecked[x, up] = 2;

                    if (pixelsX != null)
                    {
                        pixelsX.Add(x);
                        pixelsY.Add(up);
                    }
                }
                else
                {
                    pixelsChecked[x, up] = 1;
                    break;
                }
            }
            // up and down become the first and last matching rows of column x.
            up++;



            int down = y;
            pRight = p;
            while (true)
            {

                down++; pRight = scan0 + stride * down + 4 * x;

                if (down >= bmpsize.Height || pixelsChecked[x, down] > 0) break;

                if (CheckPixel(pRight))
                {
                    pixelsChecked[x, down] = 2;

                    if (pixelsX != null)
                    {
                        pixelsX.Add(x);
                        pixelsY.Add(down);
                    }
                }
                else
                {
                    pixelsChecked[x, down] = 1;
                    break;
                }
            }
            down--;




            //top
            for (int i = left; i <= right; ++i)
            {

                // Only unexamined neighbours (mark 0) are tested; matches recurse one level
                // deeper, and the others are marked 1.
                if (y > 0 && pixelsChecked[i, y - 1] == 0)
                {

                    if (CheckPixel(scan0 + stride * (y - 1) + 4 * i))
                    {

                        LinearFloodFill4(i, y - 1, depth + 1);
                    }
                    else
                    {
                        pixelsChecked[i, y - 1] = 1;
                    }


                }

                if (y < bmpsize.Height - 1 && pixelsChecked[i, y + 1] == 0)
                {
                    if (CheckPixel(scan0 + stride * (y + 1) + 4 * i))
                    {

                        LinearFloodFill4(i, y + 1, depth + 1);
                    }
                    else
                    {
                        pixelsChecked[i, y + 1] = 1;
                    }

                }

            }





            // left and right
            for (int j = up; j <= down; ++j)
            {

                // The vertical run gets the same treatment on columns x - 1 and x + 1.
                if (x > 0 && pixelsChecked[x - 1, j] == 0)
                {
                    if (CheckPixel(scan0 + stride * j + 4 * (x - 1)))
                    {

                        LinearFloodFill4(x - 1, j, depth + 1);
                    }
                    else
                    {
                        pixelsChecked[x - 1, j] = 1;
                    }

                }

                if (x < bmpsize.Width - 1 && pixelsChecked[x + 1, j] == 0)
                {
                    if (CheckPixel(scan0 + stride * j + 4 * (x + 1)))
                    {

                        LinearFloodFill4(x + 1, j, depth + 1);
                    }
                    else
                    {
                        pixelsChecked[x + 1, j] = 1;

                    }

                }
            }


        }


        /// <summary>
        /// Decides whether the 32bpp pixel at ptr, with bytes B, G, R, A, belongs to the region.
        /// </summary>
        private unsafe bool CheckPixel(byte* ptr)
        {


            // VectorRegion: fully transparent pixels always match; any other pixel must equal the
            // seed RGB exactly, whatever its alpha.
            if (effectType == EffectType.VectorRegion)
            {
                if (ptr[3] == 0) return true;

                if (ptr[2] != startColor.R || ptr[1] != startColor.G || *ptr != startColor.B) return false;

            }
            else
            {
                // With fillTransparent any pixel that is not fully opaque matches, whatever its
                // colour.
                if (fillTransparent && ptr[3] < 255) return true;

                //no tollerance: must be transparent 
                if (ptr[3] <= 1 && mincolor[3] <= 1) return true;

                // Each RGB channel must lie within the inclusive bounds; e.g. seed R 100 with
                // tolerance 10: R 110 passes, R 111 fails.
                if (ptr[2] < mincolor[0] || ptr[2] > maxcolor[0]) return false;
                if (ptr[1] < mincolor[1] || ptr[1] > maxcolor[1]) return false;
                if (*ptr < mincolor[2] || *ptr > maxcolor[2]) return false;


            }

            return true;

        }


    }
}
