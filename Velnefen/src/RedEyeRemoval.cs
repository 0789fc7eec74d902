using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;


using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// Finds connected red regions, keeps those whose edge lies close to a circle around their
    /// centre, and recolours them plus a disc around that centre.
    /// </summary>
    public class RedEyeRemoval : Filter
    {
        private bool[,] rTest = null;  //Test for red color
        private bool[,] fourthTime = null;  //Which pixels have been tested already
        private bool[,] circle2 = null; //Test for circularity
        private bool[,] mask = null;   //Which pixels are red
        private bool[,] visited = null;   //Which pixels have we visited already    
        private int width;      //width of current image
        private int height;     //height of current image




        /// <summary>
        /// Int1 drives both the red test in Apply and the circularity threshold in IsCirkel, so one
        /// slider changes both.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.REDEYEREMOVAL;
            info = new FilterInfo(effectType, USEBRUSH_NO, USEBRUSH_NO, CAN_USE_PREVIEW_YES, new IntParameter(LanguageItem.REDEYEMINSIZE, 50, 1, 128, LanguageItem.PIXELS, ""), new IntParameter(LanguageItem.REDEYEDARKNESS, 50, 0, 100, LanguageItem.PERCENT, ""),
                                 null, null, null, null, new BoolParameter(LanguageItem.OVEREXPOSE, false, LanguageItem.OVEREXPOSEEXP), null, null, null, null, null, null, null, null, null, null, new ListParameter(LanguageItem.REDEYECOLOR, 0, LanguageItem.EMPTY, "", LanguageItem.COLOR_RED, LanguageItem.COLOR_ORANGE, LanguageItem.COLOR_MAGENTA, LanguageItem.COLOR_NATURAL), null, null);
        }

        public override IFilter Clone()
        {
            return info.Clone(new RedEyeRemoval());
        }

        public RedEyeRemoval() { Init(); }



        /// <summary>
        /// Grows the mask from (x, y) along a cross of straight runs, then queues unvisited
        /// red neighbours of those runs on an explicit stack and grows from each in turn.
        /// </summary>
        private void LinearFloodFill4(int x, int y)
        {
            Stack<Point> pending = new Stack<Point>();
            pending.Push(new Point(x, y));
            while (pending.Count > 0)
            {
            Point p = pending.Pop();
            x = p.X;
            y = p.Y;
            if (visited[x, y]) continue;
            mask[x, y] = rTest[x, y];
            visited[x, y] = true;
            int west = x;
            do //move to west
            {
                west--;
                // Stopping at visited pixels keeps a pixel from being claimed twice and ends the
                // fill.
                if (west < 0 || visited[west, y]) break;
                mask[west, y] = rTest[west, y];
                visited[west, y] = true;
            }
            while (mask[west, y]);
            // The loop stops one step past the last red pixel, so step back onto it.
            west++;
            int east = x;
            do //move to east
            {
                east++;
                if (east >= width || visited[east, y]) break;

                mask[east, y] = rTest[east, y];
                visited[east, y] = true;
            }
            while (mask[east, y]);
            east--;

            int north = y;
            do //move to north
            {
                north--;
                if (north < 0 || visited[x, north]) break;
                mask[x, north] = rTest[x, north];
                visited[x, north] = true;
            }
            while (mask[x, north]);
            north++;

            int south = y;
            do //move to south
            {
                south++;
                if (south >= height || visited[x, south]) break;
                mask[x, south] = rTest[x, south];
                visited[x, south] = true;
            }
            while (mask[x, south]);
            south--;
            // Only the row and column through (x, y) are scanned for neighbours; other red pixels
            // are reached through the queued points.
            for (int i = west; i <= east; i++)
            {
                if (y > 0 && !visited[i, y - 1])
                {
                    if (rTest[i, y - 1])
                        pending.Push(new Point(i, y - 1)); //queue

                    else
                        visited[i, y - 1] = true;
                }
                if (y < height - 1 && !visited[i, y + 1])
                {
                    if (rTest[i, y + 1])
                        pending.Push(new Point(i, y + 1));//queue
                    else
                        visited[i, y + 1] = true;
                }
            }
            for (int i = north; i <= south; i++)
            {
                if (x > 0 && !visited[x - 1, i])
                {
                    if (rTest[x - 1, i])
                        pending.Push(new Point(x - 1, i));//queue
                    else
                        visited[x - 1, i] = true;
                }
                if (x < width - 1 && !visited[x + 1, i])
                {
                    if (rTest[x + 1, i])
                        pending.Push(new Point(x + 1, i));//queue
                    else
                        visited[x + 1, i] = true;
                }
            }
            }
            return;
        }
        /// <summary>
        /// Returns the column (isX) or row at which the running count of mask pixels first exceeds
        /// tot, so with tot = count / 2 this is the median, not the mean.
        /// </summary>
        private int CenterOfMass(bool isX, int tot)
        {
            int calc = 0;
            if (isX)
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                    {
                        if (mask[x, y]) calc++;
                        // A result of 0 means the count never exceeded tot, which only happens on
                        // an empty mask.
                        if (calc > tot) return x;
                    }
            else
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        if (mask[x, y]) calc++;
                        if (calc > tot) return y;
                    }
            return 0;
        }
        /*****************************************************************************
        Tests the  pixel at i, j to see if it is in a circular mask or not
        Circular means round but not elliptical. A mask is all of the connected
        pixels that are red.
        The following is the algorithm used:
        #1: Find the connected pixels that are red and flag them.
        Call them mask. Do not flood if less than 16 pixels - noise
        #2: Find the center of mass of all of the connected red pixels, cm.
        #3: Find the edges of the mask. Set edge to be the pixels that are connected
        to a non-red pixel.Denote the distance of the edge pixels from the cm to be r.
        #4: Find the radius, R, not variance, of an ideal circle.This is the average of all of the r.
        #5: Find the root mean square variance of the r from R. Less variance
        indicates a greater degree of circularity.If the variance is less than attempted
        the parametric level, then set these red pixels to black.
        *****************************************************************************/
        private void IsCirkel(int i, int j)
        {

            // Int1 at 50 makes (50 - param) zero, so the threshold below is just avr / 5.
            int param = info.Int1;

            try
            {
                int x, y;
                for (x = 0; x < width; x++)
                    for (y = 0; y < height; y++)
                    {
                        // Both arrays are cleared for every candidate region, which costs width *
                        // height per call.
                        mask[x, y] = visited[x, y] = false;
                    }

                LinearFloodFill4(i, j); //fill contiguous red pixels
                int tot = 0; //tot = total number of contiguous red pixels
                for (x = 0; x < width; x++)
                    for (y = 0; y < height; y++)
                    { if (mask[x, y]) tot++; }
                // Regions smaller than 16 pixels are treated as noise and never recoloured.
                if (tot >= 16)
                {
                    int avrx = CenterOfMass(true, tot / 2);
                    int avry = CenterOfMass(false, tot / 2);
                    List<double> aroundlist = new List<double>();
                    List<Point> pointlist = new List<Point>();
                    for (x = 0; x < width; x++)
                        for (y = 0; y < height; y++)
                        {
                            if (mask[x, y])
                            {
                                // A mask pixel is an edge pixel if it sits on the image border or
                                // touches a non-mask pixel in one of the four directions.
                                if (x == 0 || (x > 0 && !mask[x - 1, y]) ||
                                  x == width - 1 || (x < width - 1 && !mask[x + 1, y]) ||
                                  y == 0 || (y > 0 && !mask[x, y - 1]) ||
                                  y == height - 1 || (y < height - 1 && !mask[x, y + 1]))
                                //meaning if the point is the end point of the red area
                                {
                                    aroundlist.Add(Math.Sqrt((x - avrx) * (x - avrx) + (y - avry) * (y - avry)));
                                    pointlist.Add(new Point(x, y));
                                }

                            }
                        }
                    double sum = 0;
                    for (x = 0; x < aroundlist.Count; x++)
                    {
                        sum += aroundlist[x];
                    }
                    double avr = sum / aroundlist.Count;

                    // variance evaluation
                    double cutbase = 2.0 * avr / 3.0;
                    sum = 0;
                    int count = 0;
                    int count2 = 0;
                    for (int k = 0; k < aroundlist.Count; k++)
                    {
                        // After more than tot / 9 close points have been skipped, every further
                        // point is kept, so one deep notch cannot remove most of the edge.
                        if (aroundlist[k] > cutbase || count2 > tot / 9)
                        {
                            // edgePixels collects edges of every region tested, including ones
                            // rejected below, so its contents span the whole image.
                            edgePixels.Add(pointlist[k]);
                            sum += aroundlist[k];
                            count++;
                        }
                        else
                            count2++;
                    }
                    // count is 0 if every point was skipped, giving NaN here and a failed
                    // comparison below.
                    avr = sum / count;  //average of circle when cutting the polygon.
                    sum = 0;
                    count = 0;
                    for (int k = 0; k < aroundlist.Count; k++)
                    {
                        if (aroundlist[k] > cutbase)
                        {
                            double n = aroundlist[k] - avr;
                            sum += n * n;
                            count++;
                        }
                    }
                    double rms = Math.Sqrt(sum / count);
                    // The product (50 - param)^2 / 100 uses integer division: param 30 gives 400 /
                    // 100 = 4 and threshold avr / 5 * sqrt(5), about 0.447 * avr.
                    double threshold = avr / 5.0 * Math.Sqrt(1 + (50 - param) * (50 - param) / 100);
                    if (rms < threshold) //if variance is great, do not set to black
                    {
                        for (x = 0; x < width; x++)
                            for (y = 0; y < height; y++)
                            {
                                if (mask[x, y])
                                { circle2[x, y] = true; }

                                else
                                {
                                    double d = MyMath.Pythagoras(x - avrx, y - avry);
                                    // Also fills non-red pixels within three quarters of the
                                    // radius, covering a dark pupil that failed the red test.
                                    if (d <= 3 * avr / 4)
                                    { circle2[x, y] = true; }
                                }
                            }

                    }
                }
                // Every pixel of the region is flagged so Analyze does not start it again from
                // another pixel.
                for (x = 0; x < width; x++)
                    for (y = 0; y < height; y++)
                        if (mask[x, y]) fourthTime[x, y] = true;


            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
                return;
            }
        }

        /*****************************************************************************
        Tests the entire image to see if a pixel is eye-colored or not
        *****************************************************************************/
        private void Analyze()
        {
            try
            {
                // y runs over width and x over height, and the arrays are indexed [y, x], which
                // matches their [width, height] layout.
                for (int y = 0; y < width; y++)
                    for (int x = 0; x < height; x++)
                    {
                        //If it is a candidate pixel, test it
                        if (rTest[y, x] && !fourthTime[y, x])
                        {
                            IsCirkel(y, x);

                        }
                    }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
                return;
            }
        }

        /// <summary>
        /// Filled by IsCirkel and read in Apply to soften edges; it is cleared at the start of
        /// every Apply.
        /// </summary>
        List<Point> edgePixels = new List<Point>();
        /*****************************************************************************
        Main sub routine
        *****************************************************************************/
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {

            if (!isPreview)
                info.Bool1 = false; //the candidate overlay is only shown in the preview.

            width = srcImg.Width;
            height = srcImg.Height;

            rTest = new bool[width, height];
            circle2 = new bool[width, height];
            fourthTime = new bool[width, height];
            mask = new bool[width, height];
            visited = new bool[width, height];
            edgePixels.Clear();

            // All pointer reads assume 4 bytes per pixel in B, G, R, A order, which the
            // Format32bppArgb lock guarantees.
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Padding bytes at the end of each row; the destination loop reuses it, which holds
            // because both locks use the same size and format.
            int postStride = srcData.Stride - width * 4;

            byte* ptr = (byte*)((void*)srcData.Scan0);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    rTest[x, y] = false;
                    circle2[x, y] = false;
                    fourthTime[x, y] = false;
                    // Red must beat green and blue scaled by (100 - Int1) / 33 and / 36: with Int1
                    // 50, red needs at least 1.5 * green and 1.4 * blue.
                    if (ptr[2] > 32 &&    //ignore super-low bright areas
                        ptr[2] >= 150 * (100 - info.Int1) * ptr[1] / 5000 &&
                        ptr[2] >= 140 * (100 - info.Int1) * ptr[0] / 5000)
                    {
                        rTest[x, y] = true; //if a positive possible is found, push to true array
                    }
                    ptr += 4;
                }
                ptr += postStride;

            }

            Analyze();


            // Written into a copy so the source pointer still reads original colours while the
            // buffer changes.
            Bitmap buffer = (Bitmap)srcImg.Clone();
            BitmapData dstData = buffer.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte* srcptr = (byte*)((void*)srcData.Scan0);
            byte* dstptr = (byte*)((void*)dstData.Scan0);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (circle2[x, y])
                    {

                        // r holds the luminance, not the red channel, computed with Rec. 709
                        // weights.
                        float r = 0.2125f * srcptr[2] + 0.7154f * srcptr[1] + 0.0721f * srcptr[0];
                        // Int2 50 gives q = 0.8 * r; higher darkness lowers q, and 100 gives
                        // black.
                        float q = 0.8f * (100f - info.Int2) / 50f * r;
                        // Very bright pixels such as glints become plain grey so the highlight
                        // stays.
                        if (r > 220) dstptr[2] = dstptr[1] = dstptr[0] = (byte)r;
                        else
                        {
                            float b, g, s;
                            if (info.List1 == 0)
                            { b = 5.0f * q / 6.0f; g = 5.0f * q / 6.0f; s = q; }
                            else if (info.List1 == 1)
                            { b = q; g = 3.0f * q / 4.0f; s = 2.0f * q / 3.0f; }
                            else if (info.List1 == 2)
                            {
                                b = q; g = q; s = 5.0f * q / 6.0f;
                            }
                            else { b = q; g = q; s = q; }
                            // Brighter pixels keep more of their own luminance: above 200 two
                            // thirds, above 180 half, above 160 one third.
                            if (r > 200) { dstptr[2] = (byte)Math.Min(255f, (2 * r + b) / 3); dstptr[1] = (byte)Math.Min(255f, (2 * r + g) / 3); dstptr[0] = (byte)Math.Min(255f, (2 * r + s) / 3); }
                            else if (r > 180) { dstptr[2] = (byte)Math.Min(255f, (r + b) / 2); dstptr[1] = (byte)Math.Min(255f, (r + g) / 2); dstptr[0] = (byte)Math.Min(255f, (r + s) / 2); }
                            else if (r > 160) { dstptr[2] = (byte)((r + 2 * b) / 3); dstptr[1] = (byte)((r + 2 * g) / 3); dstptr[0] = (byte)((r + 2 * s) / 3); }
                            else { dstptr[2] = (byte)b; dstptr[1] = (byte)g; dstptr[0] = (byte)s; }
                        }
                        // List.Contains is a linear scan per pixel, so cost grows with the number
                        // of edge points.
                        if (edgePixels.Contains(new Point(x, y)))
                        {
                            // Edge pixels are averaged with the original to soften the border of
                            // the recolouring.
                            dstptr[2] = (byte)((dstptr[2] + srcptr[2]) / 2);
                            dstptr[1] = (byte)((dstptr[1] + srcptr[1]) / 2);
                            dstptr[0] = (byte)((dstptr[0] + srcptr[0]) / 2);
                        }
                    }
                    else if (rTest[x, y] && info.Bool1)
                    {
                        dstptr[2] = 192;
                        dstptr[1] = 0;
                        dstptr[0] = 0;
                    }
                    srcptr += 4;
                    dstptr += 4;
                }
                srcptr += postStride;
                dstptr += postStride;
            }
            buffer.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            // Hands the untouched source and the result to the base class, which produces the
            // final image.
            return base.ApplyBrush(srcImg, buffer);
        }


    }//end of classes
} //end of namespace
