/*
 * Smudges a bitmap in place along a stroke by pulling colour from pixels behind the brush into the
 * brush area. Start begins a stroke, FillSize carries the brush position in X and Y and its size
 * in Width and Height, and each Apply(srcImg, orgImg) call compares that position with the
 * previous one. Per-pixel blend weights depend only on tip, hardness and size, so they are cached
 * in factors and dropped when one of those changes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class SmudgeTool : Filter
    {
		public override void Init()
		{
			base.effectType = EffectType.PainterSmudge;
		}
		
		public override IFilter Clone()
		{
			// Copies only tip, hardness and size; stroke state and cached weights start afresh.
			return new SmudgeTool(BrushTip, Hardness, FillSize);
        }
		
		BrushTipType brushTip = BrushTipType.Round;
        int hardness = 100;
        bool start = false;
		/// <summary>
		/// -1 marks that no position has been recorded for the current stroke.
		/// </summary>
		int prevX = -1;
        int prevY = -1;
        Rectangle size;
        /// <summary>
        /// Unit direction of the previous step, added to the new one to smooth the pull.
        /// </summary>
        double prevdx = 0, prevdy = 0;
        /// <summary>
        /// Blend weight per brush pixel, indexed [column, row]; null until the next smudge step
        /// builds it.
        /// </summary>
        double[,] factors = null;

        public SmudgeTool(BrushTipType b, int h, Rectangle fillSize)
        {
			Init();
			
            BrushTip = b;
            Hardness = h;
            FillSize = fillSize;
        }

        public bool Start
        {
            get
            {
                return this.start;
            }

            set
            {
                // Clearing the previous position makes the first Apply of a stroke only record
                // where it starts.
                this.start = value;
                this.prevX = -1;
                this.prevY = -1;
            }
        }
		
        public BrushTipType BrushTip
        {
            get
            {
                return this.brushTip;
            }
            set
            {
                this.factors = null;
                this.brushTip = value;
            }
        }

        public int Hardness
        {
            get
            {
                return this.hardness;
            }
            set
            {
                if (this.hardness != value)
                    this.factors = null;
                this.hardness = value;
            }
        }
		
		public Rectangle FillSize
        {
            get
            {
                return this.size;
            }
            set
            {
                // Only a size change drops the weights; moving the brush does not.
                if (value.Width != size.Width || value.Height != size.Height)
                    this.factors = null;
                this.size = value;
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // This overload leaves the image unchanged and returns a copy.
            return (Bitmap)srcImg.Clone();
        }
		
        public unsafe override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            if (!this.start)
                return;

            if (this.prevX == -1 || this.prevY == -1) {
                this.prevX = size.X;
                this.prevY = size.Y;
            }
            else {
                // Vector from the current position back to the previous one.
                double ax = this.prevX - size.X, ay = this.prevY - size.Y;

                // Moves under 2 pixels on both axes leave the previous position as is, so small
                // moves add up until one axis reaches 2.
                if (Math.Abs(ax) < 2 && Math.Abs(ay) < 2) {
                    return;
                }
				
                // The brush is one pixel larger while painting; Width and Height are restored
                // after the step.
                size.Width++;
                size.Height++;
				
                try {
                    int x = size.X, y = size.Y;
                    // A size of 1 smudges one pixel: the neighbour one step back toward the
                    // previous position is blended in at hardness percent, so at hardness 100 it
                    // is copied.
                    if (size.Width == 2) {
                        if (ax != 0)
                            ax /= Math.Abs(ax);
                        if (ay != 0)
                            ay /= Math.Abs(ay);
                        Color c = Utility.GetPixel(srcImg, x + (int)ax, y + (int)ay);
                        Color org = Utility.GetPixel(srcImg, x, y);
                        double f1 = hardness;
                        double f2 = (100 - hardness);
                        Utility.SetPixel(srcImg, x, y, Color.FromArgb((byte)((f1 * c.A + f2 * org.A) / 100),
                                                             (byte)((f1 * c.R + f2 * org.R) / 100),
                                                             (byte)((f1 * c.G + f2 * org.G) / 100),
                                                             (byte)((f1 * c.B + f2 * org.B) / 100)));
                    }
                    else {
                        bool needInit = false;
                        bool clipped = false;
						if (factors == null) {
							factors = new double[size.Width, size.Height];
							needInit = true;
						}
								
						int d = this.size.Width;
						double r = d / 2.0;
						double fac = r * r;

						double p1 = MyMath.Pythagoras(ax, ay);
						double n1 = ax / p1;
						double n2 = ay / p1;
						
						// Pull vector: this plus the previous direction, scaled by (d + 7) / 3 and
						// by the step length capped at 20. For d = 10 and a straight 10-pixel
						// step: 2 × 17 / 3 × 0.5, about 5.7 pixels.
						ax = (n1 + this.prevdx) * (d + 7.0) / 3.0 * Math.Min(p1, 20.0) / 20.0;
						ay = (n2 + this.prevdy) * (d + 7.0) / 3.0 * Math.Min(p1, 20.0) / 20.0;
						this.prevdx = n1;
						this.prevdy = n2;
						
						// Peak weight hardness^1.5 / 1000: 100 gives 1.0, 50 about 0.35.
						double pr = this.hardness * Math.Sqrt(this.hardness) / 1000.0;
							
						// Pixels are read and written in the same locked bitmap, row by row, so a
						// source pixel may already hold a value smudged earlier in this step.
						BitmapData data = Utility.LockBits(srcImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						byte* p = (byte*)data.Scan0.ToPointer();
							
						for (int i = 0; i < size.Height; i++) {
							// Rows and columns off the image are skipped and flagged, leaving
							// their weights unset.
							if (y + i < 0 || y + i >= srcImg.Height) {
								clipped = true;
								continue;
							}
							double yy = (i - r) * (i - r);
							for (int j = 0; j < size.Width; j++) {
								if (x + j < 0 || x + j >= srcImg.Width) {
									clipped = true;
									continue;
								}
								byte* dst = p + data.Stride * (y + i) + (x + j) * 4;
									
								double rad = (j - r) * (j - r) + yy;
								p1 = Math.Sqrt(rad);
									
								// q falls from 0.5 at the centre to 0 at the rim, so centre pixels
								// pull from furthest along the stroke; a source off the image
								// falls back to the pixel itself.
								double q = (r - p1) / d;
								int tx = x + j + (int)(ax * q);
								
								if (tx < 0 || tx >= srcImg.Width)
									tx = x + j;

								int ty = y + i + (int)(ay * q);
								if (ty < 0 || ty >= srcImg.Height)
									ty = y + i;

								byte* p8 = p + data.Stride * ty + tx * 4;

								if (brushTip == BrushTipType.Round) {
									if (p1 <= r) {
										double curF = 0;
										if (needInit) {
											// Weight falls with squared distance from pr at the
											// centre; within the last pixel of the rim it is
											// scaled by the remaining distance to fade the edge.
											double newF = pr - pr * rad / fac;
											curF = Math.Min(1.0, newF);
											if (p1 > r - 1.0)
												curF *= r - p1;
											factors[j,i] = curF;
										}
										else {
											curF = factors[j,i];
										}											
																
										double curO = (1.0 - curF);
									
										dst[2] = (byte)Math.Min(255, curF * p8[2] + curO * dst[2]);
		                                dst[1] = (byte)Math.Min(255, curF * p8[1] + curO * dst[1]);
		                                dst[0] = (byte)Math.Min(255, curF * p8[0] + curO * dst[0]);
										// The extra 1.0 nudges alpha up on each pass; the square
										// tip adds 0.5.
										dst[3] = (byte)Math.Min(255, curF * p8[3] + curO * dst[3] + 1.0);										
									}
								}
								else {//Square
									double curF = 0;
									if (needInit) {
										// Square weights fall linearly with the larger axis offset
										// from the centre.
										double newF = pr - pr * Math.Max(Math.Abs(j - r), Math.Abs(i - r)) / r;
										curF = Math.Min(1.0, newF);
										factors[j,i] = curF;
									}
									else {
										curF = factors[j,i];
									}
										
									double curO = (1.0 - curF);
									dst[2] = (byte)Math.Min(255, curF * p8[2] + curO * dst[2]);
		                                dst[1] = (byte)Math.Min(255, curF * p8[1] + curO * dst[1]);
		                                dst[0] = (byte)Math.Min(255, curF * p8[0] + curO * dst[0]);
										dst[3] = (byte)Math.Min(255, curF * p8[3] + curO * dst[3] + 0.5);
								}
							}
						}
						Utility.UnlockBits(srcImg, data);
						// A table built during a clipped pass has zeros for skipped pixels, so it
						// is dropped and rebuilt on the next step.
						if (needInit && clipped)
							factors = null;
                    }
                }
                catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(ex);
                }
                // Runs even after an exception, so the next step measures from here.
                this.prevX = size.X;
                this.prevY = size.Y;
				
				size.Width--;
                size.Height--;
			}
        }
    }
}
