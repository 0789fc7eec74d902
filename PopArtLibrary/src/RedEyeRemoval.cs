/*
 * Replaces red, roughly round patches in a bitmap with a neutral or tinted grey. Apply first marks
 * each pixel whose red channel beats green and blue by a margin set by info.Int1. Analyze then
 * starts a flood fill in each red region not yet visited. IsCirkel accepts a region of at least 16
 * pixels whose edge lies at a near-constant distance from its median point. Accepted areas are
 * recoloured from their luminance, with info.Int2 and info.List1 setting brightness and tint, and
 * their edge pixels are blended halfway back toward the source. The flag grids, edge list and size
 * fields are rebuilt at the start of every Apply call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
    public class RedEyeRemoval : Filter
    {
        public override IFilter Clone()
		{
			return base.Clone(new RedEyeRemoval());
        }
		
        /// <summary>
        /// Edge pixels of every region IsCirkel measures during one Apply call; those also marked
        /// in e are averaged with the source colour.
        /// </summary>
        List<Point> edgePixels = new List<Point>();
			
        /// <summary>
        /// Image size of the current Apply call, used as the bounds of every grid scan and of the
        /// flood fill.
        /// </summary>
        int width = 0;
        int height = 0;
		
        /// <summary>
        /// Pixels that passed the redness test in Apply.
        /// </summary>
        private bool[,] r;
        /// <summary>
        /// Pixels to recolour: accepted regions plus the disc around each region's centre.
        /// </summary>
        private bool[,] e;
        /// <summary>
        /// Pixels already claimed by some region in IsCirkel, so Analyze starts no second fill
        /// inside them.
        /// </summary>
        private bool[,] d;
        /// <summary>
        /// Region found by the latest flood fill; cleared by IsCirkel before each fill.
        /// </summary>
        private bool[,] m;
        /// <summary>
        /// Pixels the current flood fill has already tested, red or not; cleared together with m.
        /// </summary>
        private bool[,] c;

        public RedEyeRemoval()
        {
            Init();
        }

        #region FloodFill
        /// <summary>
        /// Four-connected fill of the region of r pixels around (x, y), recording it in m. It first
        /// walks left, right, up and down from the seed until a non-red, already checked or
        /// off-image pixel. It then fills from every unchecked red neighbour of the horizontal
        /// run above and below, and of the vertical run left and right. Non-red neighbours are
        /// marked in c so they are never tested again.
        /// </summary>
        void LinearFloodFill4(int x, int y) {
            // An explicit stack of seed points stands in for recursion, so a large region does not
            // deepen the call stack.
            Stack<Point> pending = new Stack<Point>();
            pending.Push(new Point(x, y));
            while (pending.Count > 0) {
            Point p = pending.Pop();
            x = p.X;
            y = p.Y;
            // Seeds are red when pushed, so this copies true; marking c stops the side scans from
            // re-entering the seed.
            m[x, y] = r[x, y];
            c[x, y] = true;

            int l = x;
            while (true) {
                l--;
                if (l < 0) {
                    break;
                }

                if (c[l, y]) {
                    break;
                }

                m[l, y] = r[l, y];
                c[l, y] = true;

                if (!m[l, y]) {
                    break;
                }
            }
            // Each scan stopped one past the run (off-image, already checked or non-red), so
            // stepping back leaves l on the run's last red pixel; right, t and b are adjusted the
            // same way.
            l++;

            int right = x;
            while (true) {
                right++;
                if (right >= width) {
                    break;
                }

                if (c[right, y]) {
                    break;
                }

                m[right, y] = this.r[right, y];
                c[right, y] = true;

                if (!m[right, y]) {
                    break;
                }
            }
            right--;

            int t = y;
            while (true) {
                t--;
                if (t < 0) {
                    break;
                }

                if (c[x, t]) {
                    break;
                }

                m[x, t] = this.r[x, t];
                c[x, t] = true;

                if (!m[x, t]) {
                    break;
                }
            }
            t++;

            int b = y;
            while (true) {
                ++b;
                if (b >= height) {
                    break;
                }

                if (c[x, b]) {
                    break;
                }

                m[x, b] = this.r[x, b];
                c[x, b] = true;

                if (!m[x, b]) {
                    break;
                }
            }
            b--;

            // Marking a neighbour in c before pushing it means each pixel is pushed at most once,
            // even when two runs touch it.
            for (int i = l; i <= right; i++) {
                if (y > 0 && !c[i, y - 1]) {
                    if (this.r[i, y - 1]) {
                        c[i, y - 1] = true;
                        pending.Push(new Point(i, y - 1));
                    }
                    else {
                        c[i, y - 1] = true;
                    }
                }
                if (y < height - 1 && !c[i, y + 1]) {
                    if (this.r[i, y + 1]) {
                        c[i, y + 1] = true;
                        pending.Push(new Point(i, y + 1));
                    }
                    else {
                        c[i, y + 1] = true;
                    }
                }
            }

            for (int j = t; j <= b; j++) {
                if (x > 0 && !c[x - 1, j]) {
                    if (this.r[x - 1, j]) {
                        c[x - 1, j] = true;
                        pending.Push(new Point(x - 1, j));
                    }
                    else {
                        c[x - 1, j] = true;
                    }
                }
                if (x < width - 1 && !c[x + 1, j]) {
                    if (this.r[x + 1, j]) {
                        c[x + 1, j] = true;
                        pending.Push(new Point(x + 1, j));
                    }
                    else {
                        c[x + 1, j] = true;
                    }
                }
            }
            }
        }
        #endregion

        /// <summary>
        /// Returns the first column (isX) or row at which the running count of m pixels exceeds
        /// tot, scanning column by column or row by row; with tot at half the region this is the
        /// median column or row. For a 20-pixel region tot is 10, so the result is where the 11th
        /// pixel is found. Returns 0 when m holds no more than tot pixels.
        /// </summary>
        int CenterOfMass(bool isX, int tot) {
            int pixels = 0;
            if (isX) {
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        if (m[x, y]) {
                            pixels++;
                        }
                        if (pixels > tot) {
                            return x;
                        }
                    }
                }
            }
            else {
                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++) {
                        if (m[x, y]) {
                            pixels++;
                        }
                        if (pixels > tot) {
                            return y;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Fills the red region holding (i, j) into m, adds it to e if it passes the size and
        /// roundness tests, and in every case marks it in d.
        /// </summary>
        void IsCirkel(int i, int j) {
            // The sensitivity that sets the redness test also loosens the roundness test below.
            int x1 = this.info.Int1;
            try {
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        // Both grids must start empty, since LinearFloodFill4 stops at any pixel
                        // already marked in c.
                        this.m[x, y] = false;
                        this.c[x, y] = false;
                    }
                }
                LinearFloodFill4(i, j);
                int pixels = 0;
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        if (this.m[x, y]) {
                            pixels++;
                        }
                    }
                }

                // Regions under 16 pixels are never recoloured.
                if (pixels >= 16)
                {
                    // The median column and row serve as the region centre.
                    int mx = CenterOfMass(true, (int)(pixels / 2.0)), my = CenterOfMass(false, (int)(pixels / 2.0));
                    List<double> ly = new List<double>();
                    List<Point> edgePixels2 = new List<Point>();
                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            if (this.m[x, y]) {
                                // An edge pixel lies on the image border or has a 4-neighbour
                                // outside the region; ly holds its distance from the centre.
                                if (x == 0 || (x > 0 && !this.m[x - 1, y]) || x == width - 1 || (x < width - 1 && !this.m[x + 1, y]) || y == 0 ||
                                    (y > 0 && !this.m[x, y - 1]) || y == height - 1 || (y < height - 1 && !this.m[x, y + 1])) {
                                    ly.Add(Math.Sqrt((x - mx) * (x - mx) + (y - my) * (y - my)));
                                    edgePixels2.Add(new Point(x, y));
                                }
                            }
                        }
                    }

                    double sum = 0;
                    for (int ik = 0; ik < ly.Count; ik++) {
                        sum += ly[ik];
                    }
                    double average = sum / ly.Count;
                    // Edge pixels nearer than two thirds of the mean distance count as inward
                    // dents.
                    double test1 = 2.0 * average / 3.0;
                    sum = 0;
                    int count = 0;
                    int ii = 0;
                    for (int k = 0; k < ly.Count; k++) {
                        // Dents are dropped only until more than pixels / 9 have been skipped;
                        // after that every remaining edge pixel is kept. With 90 pixels the limit
                        // is 10, so at most 11 are dropped.
                        if (ly[k] > test1 || ii > pixels / 9) {
                            edgePixels.Add(edgePixels2[k]);
                            sum += ly[k];
                            count++;
                        }
                        else {
                            ii++;
                        }
                    }
                    // Mean distance of the kept edge pixels, used as the region radius below.
                    average = sum / count;
                    sum = 0;
                    count = 0;
                    // Spread of the far edge distances around that radius; a circle gives a small
                    // spread.
                    for (int K = 0; K < ly.Count; K++) {
                        if (ly[K] > test1) {
                            double d = ly[K] - average;
                            sum += d * d;
                            count++;
                        }
                    }

                    // The spread must stay under a fifth of the radius, widened by sqrt(1 + (50 -
                    // x1)² / 100) with integer division: for x1 from 41 to 59 the factor is 1, for
                    // x1 = 40 it is about 1.41.
                    if (Math.Sqrt(sum / count) < average / 5.0 * Math.Sqrt(1 + (50 - x1) * (50 - x1) / 100)) {
                        for (int x = 0; x < width; x++) {
                            for (int y = 0; y < height; y++) {
                                if (this.m[x, y]) {
                                    this.e[x, y] = true;
                                }
                                else {
                                    // Pixels outside the region but within three quarters of the
                                    // radius from its centre are recoloured too, which covers
                                    // non-red holes inside the pupil.
                                    double radius = MyMath.Pythagoras(x - mx, y - my);
                                    if (radius <= 3.0 * average / 4.0) {
                                        this.e[x, y] = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // The region is marked even when rejected, so Analyze tries each region once.
                for (int x = 0; x < width; x++) {
                    for (int y = 0; y < height; y++) {
                        if (this.m[x, y]) {
                            this.d[x, y] = true;
                        }
                    }
                }
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Visits the image column by column and starts IsCirkel at each red pixel no earlier
        /// region has claimed.
        /// </summary>
        void Analyze() {
            try {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (this.r[i, j] && !this.d[i, j]) {                            
                            IsCirkel(i, j);
                        }
                    }
                }
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
		
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {

            // Red-pixel highlighting through info.Bool1 survives only in previews; a final render
            // switches it off.
            if (!isPreview)
                info.Bool1 = false;

            width = srcImg.Width;
            height = srcImg.Height;

            r = new bool[width, height];
            e = new bool[width, height];
            d = new bool[width, height];
            m = new bool[width, height];
            c = new bool[width, height];

            edgePixels.Clear();
            
            //lock src bitmap data
            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

            // Row padding in bytes, given 4 bytes per pixel stored as blue, green, red, alpha.
            int scanline = srcData.Stride - width * 4;

			byte* src = (byte*)srcData.Scan0.ToPointer();
			
			for (int y = 0; y < height; ++y) {
				for (int x = 0; x < width; ++x, src += 4) {

					r[x, y] = false;
					e[x, y] = false;
					d[x, y] = false;
					
					// Integer redness test: with Int1 = 50 a pixel needs red above 32, at least
					// 1.5 times green and at least 1.4 times blue; raising Int1 lowers both
					// ratios.
					if (src[2] > 32 && src[2] >= 150 * (100 - info.Int1) * src[1] / 5000 && src[2] >= 140 * (100 - info.Int1) * src[0] / 5000) {
						r[x, y] = true;
					}
				}
				src += scanline;
			}

            // The grids must be filled first, since Analyze reads r and writes e, d and
            // edgePixels.
            Analyze();
            Bitmap dstImg = (Bitmap)srcImg.Clone();

            BitmapData dstData = Utility.LockBits(dstImg, width, height);

            // Source and destination are walked in step; the source still holds the unchanged
            // colours.
            byte* s = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x, s += 4, dst += 4)
                {
                    if (e[x, y])
                    {
						// Luminance from the Rec. 709 weights for red, green and blue.
						float avg = 0.2125f * s[2] + 0.7154f * s[1] + 0.0721f * s[0];
                        // Target grey level: with Int2 = 50 it is 0.8 times the luminance, and
                        // lower Int2 brightens it.
                        float t = 0.8f * (100f - info.Int2) / 50f * avg;
						
                        // Very bright pixels, such as highlights, become plain grey with no tint.
                        if (avg > 220) {
							dst[2] = dst[1] = dst[0] = (byte)avg;
						}
						else {
							float red, g, b8;
							// List1 picks the tint: 0 cool, 1 warm, 2 slightly yellow, any other
							// value neutral.
							if (info.List1 == 0) {
								red = 5 * t / 6;
								g = 5 * t / 6;
								b8 = t;
							}
							else if (info.List1 == 1) {
								red = t;
								g = 3 * t / 4;
								b8 = 2 * t / 3;
							}
							else if (info.List1 == 2) {
								red = t;
								g = t;
								b8 = 5 * t / 6;
							}
							else {
								red = t;
								g = t;
								b8 = t;
							}
							// Brighter pixels keep more of their luminance: above 200 two thirds,
							// above 180 half, above 160 one third, otherwise the tinted level
							// alone.
							if (avg > 200) {
								dst[2] = (byte)Math.Min(255f, (2 * avg + red) / 3);
								dst[1] = (byte)Math.Min(255f, (2 * avg + g) / 3);
								dst[0] = (byte)Math.Min(255f, (2 * avg + b8) / 3);
							}
							else if (avg > 180) {
								dst[2] = (byte)Math.Min(255f, (avg + red) / 2);
								dst[1] = (byte)Math.Min(255f, (avg + g) / 2);
								dst[0] = (byte)Math.Min(255f, (avg + b8) / 2);
							}
							else if (avg > 160) {
								dst[2] = (byte)((avg + 2 * red) / 3);
								dst[1] = (byte)((avg + 2 * g) / 3);
								dst[0] = (byte)((avg + 2 * b8) / 3);
							}
							else {
								dst[2] = (byte)red;
								dst[1] = (byte)g;
								dst[0] = (byte)b8;
							}
						}
						
						// Region edges are averaged with the source colour to soften the boundary.
						if (edgePixels.Contains(new Point(x,y))) {							
							dst[2] = (byte)((dst[2] + s[2]) / 2);
                            dst[1] = (byte)((dst[1] + s[1]) / 2);
                            dst[0] = (byte)((dst[0] + s[0]) / 2);
						}
                    }
                    else if (r[x, y] && info.Bool1)
                    {
                        // Red pixels outside accepted areas are painted solid red so the preview
                        // shows what the redness test caught.
                        dst[2] = 192;
                        dst[1] = 0;
                        dst[0] = 0;
                    }
                }
                // Both pointers skip the row padding.
                s += scanline;
                dst += scanline;
            }

            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(srcImg, srcData);

            // Both bitmaps are unlocked before ApplyBrush receives them.
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
