/*
 * Warps an image onto a quadrilateral given by four corner points. The source, prepared by
 * MyImage.CloneMetAntialiasRandje, is scanned once, and every pixel is forward-mapped by bilinear
 * interpolation between the corners. Each mapped pixel is then splatted into the four nearest
 * destination cells with bilinear weights, and each cell's weighted sums are divided by its total
 * weight. The result is drawn, shifted by one pixel, onto a canvas the size of the source that is
 * either transparent or filled with info.Color1. Finally, every pixel with alpha 0 is set to
 * white.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RenleZa
{
	public class ImageDeform: BasicDistort
	{
		public override void Init()
		{
			effectType = EffectType.ImageDeform;
			InitPositions();
			this.Color = Color.White;
			this.Transparent = true;
		}

		/// <summary>
		/// Default corners in pr: top-left, top-right, bottom-left and bottom-right of a 0..Max
		/// square.
		/// </summary>
		public override void InitPositions()
		{
            pr[0] = new PointF(0, 0);
            pr[1] = new PointF(Max, 0);
            pr[2] = new PointF(0, Max);
            pr[3] = new PointF(Max, Max);
		}
        /// <summary>
        /// Copies the corner setup through a Save/Open round trip via a string.
        /// </summary>
        public override IFilter Clone() {
            ImageDeform i = new ImageDeform();
            string s = Save();
            i.Open(s);
            return i;
        }

		public ImageDeform()
		{
			Init();
		}

		//--------------
		public override unsafe Bitmap Apply(Bitmap srcImg) {
            Bitmap img0 = MyImage.CloneMetAntialiasRandje(srcImg);

            int width0 = img0.Width;
            int height0 = img0.Height;
            for (int i = 0; i < 4; ++i) {
                // Fills p[0..3] with corner positions for this image size, which the mapping below
                // reads.
                CalculatePoint(i, width0, height0);
            }
            // Accumulators per destination cell: sm holds alpha, sa, sr and sg hold the bytes at
            // offsets 2, 1 and 0, and sb holds the total weight used to normalize them.
            double[,] sa = new double[width0, height0];
            double[,] sr = new double[width0, height0];
            double[,] sg = new double[width0, height0];
            double[,] sb = new double[width0, height0];
            double[,] sm = new double[width0, height0];
            for (int i = 0; i < width0; ++i) {
                for (int j = 0; j < height0; ++j) {
                    sa[i, j] = 0;
                    sr[i, j] = 0;
                    sg[i, j] = 0;
                    sb[i, j] = 0;
                    sm[i, j] = 0;
                }
            }
			// lock source bitmap data
            BitmapData srcData0 = img0.LockBits(
				new Rectangle(0,0,width0,height0),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int offset0 = srcData0.Stride-width0*4;

			// do job
			
			double ex = p[1].X - p[0].X;
			double ey = p[1].Y - p[0].Y;
			double fx = p[3].X - p[2].X;
			double fy = p[3].Y - p[2].Y;
			double[] tObjX = new double[2];
			double[] tObjY = new double[2];

            int md = 0;


			byte *k;
			
            k = (byte*)srcData0.Scan0.ToPointer();
			// Let's start
			for (int y=0;y<height0;++y) 
			{
				for (int x=0;x<width0;++x) 
				{
					// give a little space for
					// antialiasing the border
					if (x == 0 || y == 0 || x == width0 - 1 || y == height0 - 1) {
						// Pixels on the outer ring contribute colour with alpha 0, which softens
						// the warped edge.
						md = 0;
					} else {
						md = k[3];
					}
					
                    // (grayP, grayQ) is the pixel's fractional position in the source; the point
                    // is interpolated along the top edge p0-p1 and the bottom edge p2-p3, then
                    // between those two points, so the source centre lands at the mean of the four
                    // corners.
                    double grayP = ((double)x) / width0;
					double ax = p[0].X + grayP * ex;
					double ay = p[0].Y + grayP * ey;
					double bx = p[2].X + grayP * fx;
					double by = p[2].Y + grayP * fy;
					double grayQ = ((double)y) / height0;
					double qx = ax + grayQ * (bx - ax);
					double qy = ay + grayQ * (by - ay);
					
                    int i = (int) qx;
					int j = (int) qy;

                    // Bilinear weights for cell (i, j) and its right and lower neighbours; e.g. qx
                    // = 3.25 gives 0.75 to column 3 and 0.25 to column 4.
                    tObjX[1] = qx - i;
                    tObjX[0] = 1 - tObjX[1];
					tObjY[1] = qy - j;
					tObjY[0] = 1 - tObjY[1];
			
					for (int a = 0; a < 2; ++a) {
						for (int b = 0; b < 2; ++b) {
							int ii = i+a;
							int jj = j+b;

							// check for the borders
							if (ii >= 0 && ii < width0 && jj >= 0 && jj < height0) {

								double Weight = (tObjX[a]*tObjY[b]);

								// Weights at or below 0.004 are ignored, and cells outside the
								// image receive nothing.
								if (Weight > 0.004) {
                                    sm[ii, jj] += md * Weight;
									sa[ii, jj] += *(k+2) * Weight;
									sr[ii, jj] += *(k+1) * Weight;
									sg[ii, jj] += *k * Weight;
									sb[ii, jj] += Weight;
								}
							}
						}
					}
					k += 4;
				}
				k += offset0;
			}
			// unlock source image
            img0.UnlockBits(srcData0);
            Util.DisposeImage(ref img0);

            Bitmap img = MyImage.NewImage(srcImg, width0, height0);
            // get image dimension
            BitmapData dstData = img.LockBits(
                    new Rectangle(0, 0, width0, height0),
                    ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int dstOffset = dstData.Stride - width0 * 4;
            byte* dst;
            dst = (byte*)dstData.Scan0.ToPointer();
            for (int j = 0; j < height0; ++j) {
                for (int i = 0; i < width0; ++i) {	
                    // Each cell becomes the weighted average of all source pixels that landed on
                    // it.
                    dst[3] = (byte) (sm[i, j] / sb[i, j]); 
                    dst[2] = (byte) (sa[i, j] / sb[i, j]); 
                    dst[1] = (byte) (sr[i, j] / sb[i, j]); 
                    dst[0] = (byte) (sg[i, j ] / sb[i, j]); 
                    dst += 4;
                }
                dst += dstOffset;
            }   

            img.UnlockBits(dstData);

			// Canvas for the final image: transparent, or filled with info.Color1.
			if (transparent) {
				img0 = MyImage.NewImage(srcImg);
			} else {
				img0 = MyImage.NewImage(srcImg, info.Color1);
			}
			int width = img0.Width;
			int height = img0.Height;
			// DrawImage copies from (1, 1) of the warped image, so its first row and column are
			// left out of the output.
			Graphics GDest = Graphics.FromImage(img0);
			GDest.DrawImage(img, new Rectangle(0, 0, width, height),
				1, 1, width, height, GraphicsUnit.Pixel);
			GDest.Dispose();
			GDest = null;
			Util.DisposeImage(ref img);
			img = img0;
			// get image dimension
			dstData = img.LockBits(
			    new Rectangle(0, 0, width, height),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			width = dstData.Width;
			height = dstData.Height;
			dstOffset = dstData.Stride - width * 4;
            dst = (byte*)dstData.Scan0.ToPointer();
			for (int j = 0; j < height; ++j) {
				for (int i = 0; i < width; ++i) {	
					// Pixels with alpha 0 are normalized to white with alpha 0.
					if (dst[3] < 1) {
						dst[3] = 0;
						dst[2] = 255;
						dst[1] = 255;
						dst[0] = 255;
					}
					dst += 4;
				}
				dst += dstOffset;
			}
			img.UnlockBits(dstData);

			return img;
        }
    }
}
