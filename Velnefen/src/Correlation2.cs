/*
 * Applies a separable one-dimensional kernel to a 32bpp ARGB bitmap: first along rows into a
 * temporary image, then along columns into the result. The two factor arrays, their shared odd
 * size and their sums are instance state, set either by the public constructor or by a subclass.
 * ApplyX and ApplyY read that state and walk the locked pixel buffers with raw pointers. Each pass
 * splits the image into a leading edge, a middle and a trailing edge, and edge pixels are
 * normalized by the sum of only those factors that fell inside the image. GetRGBValues rebuilds a
 * pixel through HSB, replacing selected components.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Separable correlation: X direction followed by Y direction
	/// </summary>
	public abstract class Correlation2: Filter
	{
		// Factors used for X direction
        protected int[] factorsX; 
        // Factors used for Y direction
        protected int[] factorsY;
		// Matrix size
		protected int size;
        // Factors division result
        protected int divX;
        /// <summary>
        /// Sum of factorsY, used to divide pixels whose full window lies inside the image; edge
        /// pixels divide by a partial sum instead.
        /// </summary>
        protected int divY;
		/// <summary>
		/// Nothing to prepare here; the kernel comes from the constructor or from a subclass.
		/// </summary>
		public override void Init()
		{
		}
		/// <summary>
		/// Leaves factorsX, factorsY, size, divX and divY unset, so a subclass must fill all of
		/// them before Apply runs, as GaussianBlur does in UpdateKernel.
		/// </summary>
		protected Correlation2()
		{
	    }
        public Correlation2(int[] factorsX, int[] factorsY) {

            size = factorsX.GetLength(0);
            // Both kernels must share one odd length between 3 and 101 so each has a single centre
            // tap; a mismatched, even, too short or too long pair throws ArgumentException.
            if (size != factorsY.GetLength(0) || size < 3 || size > 101 || size % 2 == 0) {
                throw new ArgumentException();
            }
            
            // The arrays are kept by reference, so later changes made by the caller to them alter
            // this filter.
            this.factorsX = factorsX;
			this.factorsY = factorsY;


            // initialize divisor
            divX = divY = 0;
            // divX and divY are the plain sums of the taps, e.g. {1, 2, 1} gives 4; a kernel
            // summing to zero leaves them 0, which turns off the division for middle pixels.
            for (int i = 0; i < size; i++) {
                divX += factorsX[i];
                divY += factorsY[i];
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // first apply X direction
            Bitmap tmpImg = ApplyX(srcImg);
            // If the horizontal pass yields no image, the result is an unfiltered clone, so the
            // caller still receives a bitmap of its own.
            if (tmpImg != null)
            {
                Bitmap dstImg = ApplyY(tmpImg);
                // The intermediate image is only the input of the vertical pass and is released
                // here.
                Util.DisposeImage(ref tmpImg);
                return dstImg;
            }
            else
            {
                return (Bitmap)srcImg.Clone();
            }
        }

       

        // apply filter
        public unsafe Bitmap ApplyX(Bitmap srcImg) {
            // Horizontal pass: each output pixel is the weighted sum of neighbours in its own row,
            // written to a fresh image of the same size.
            int width = srcImg.Width;
    		int height = srcImg.Height;

            Bitmap dstImg = MyImage.NewImage(srcImg);

			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(
				new Rectangle( 0, 0, width, height ),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // lock destination bitmap data
            BitmapData dstData = dstImg.LockBits( 
				new Rectangle( 0, 0, width, height ), 
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			int srcStride = srcData.Stride;
			// Bytes of padding after the 4*width pixel bytes of each row; the same amount is
			// skipped on both pointers at the end of each row.
			int pixelOffset = srcStride - width * 4;

             int x, y;
            int r, g, b, a, s;
            int p, i, j, k;
            int radius = size >> 1;
            // A kernel wider than the image is narrowed to half the width so the left and right
            // parts cannot overlap and the middle window stays inside the row.
            if (radius > width >> 1) {
                radius = width >> 1;
            }

            byte* src, srcMax;
            byte* dst;

			// loop and array indexes
            // do job
            src = (byte*)srcData.Scan0.ToPointer();
            dst = (byte*)dstData.Scan0.ToPointer();			
			

            for (y = 0; y < height; y++)
            {
                // PART LEFT
                for (x = 0; x < radius; x++)
                {
                    // p maps an absolute column j to factor index p + j = radius - (x - j); e.g.
                    // size 5, x = 0 gives p = 2 and k = 3, so columns 0..2 use factors 2..4 and
                    // the missing columns to the left are left out.
                    p = radius - x;
                    r = g = b = a = s = 0;
                    k = x + radius + 1;
                    if (k > width) {
                        k = width;
                    }
                    for (j = 0; j < k; ++j)
                    {
                        i = factorsX[p + j];
                        s += i;
                        // src points at column x, so an offset of (j - x) pixels reaches column j
                        // of the same row.
                        srcMax = &((byte*)src)[(j - x) << 2];
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];
                    }
                    // Edge pixels divide by s, the sum of the factors actually used, so a
                    // truncated window keeps the full brightness; an s of 0 leaves the raw sum.
                    if (s != 0) {
                        r /= s;
                        g /= s;
                        b /= s;
                        a /= s;
                    }
                    // Format32bppArgb is stored as B, G, R, A in memory, hence red at byte 2 and
                    // alpha at byte 3; each channel goes through Utility.ClampToByte before being
                    // stored.
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);
                    dst += 4;
                    src += 4;
				}
                // PART MID
                for (x = radius; x < width - radius; ++x)
                {
                    // Here the window x-radius..x+radius lies wholly inside the row, so factors
                    // 0..2*radius are all used.
                    p = radius - x;
                    r = g = b = a = s = 0;
                    for (j = x - radius; j <= x + radius; ++j)
                    {
    					i = factorsX[p + j];
                        srcMax = &((byte*)src)[(j - x) << 2];
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];
                    }
                    // check division
                    if (divX != 0) {
                        // Middle pixels divide by the precomputed full sum rather than a per-pixel
                        // s.
                        r /= divX;
                        g /= divX;
                        b /= divX;
                        a /= divX;
                    }
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);

                    dst += 4;
                    src += 4;
				}

                // PART RIGHT
                for (x = width - radius; x < width; ++x)
                {
                    p = radius - x;
                    r = g = b = a = s = 0;
                    // Mirror of the left part: the window starts radius columns left of x and is
                    // cut at the last column; e.g. width 10, radius 2, x = 9 reads columns 7..9
                    // with factors 0..2.
                    k = x - radius;
                    if (k < 0) {
                        k = 0;
                    }
                    for (j = k; j < width; ++j)
                    {
                        i = factorsX[p + j];
                        s += i;
                        srcMax = &((byte*)src)[(j - x) << 2];
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];

                    }
                    if (s != 0) {
                        r /= s;
                        g /= s;
                        b /= s;
                        a /= s;
                    }
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);

                    dst += 4;
                    src += 4;
				}
                // Skip the row padding so both pointers land on column 0 of the next row.
                dst += pixelOffset;
                src += pixelOffset;
			}

			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );

            return dstImg;
        }

        // apply filter
        public unsafe Bitmap ApplyY(Bitmap srcImg) {
            // Vertical pass: the same three-part scheme as ApplyX, but the window runs down a
            // column, stepping srcStride bytes per row.
            int width = srcImg.Width;
    		int height = srcImg.Height;
            Bitmap dstImg = MyImage.NewImage(srcImg);
			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(
				new Rectangle( 0, 0, width, height ),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // lock destination bitmap data
            BitmapData dstData = dstImg.LockBits( 
				new Rectangle( 0, 0, width, height ), 
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			int srcStride = srcData.Stride;
			int pixelOffset = srcStride - width * 4;
            int x, y;
            int r, g, b, a, s;
            int p, i, j, k;
            int radius = size >> 1;
            // Capped at half the height so the top and bottom parts cannot overlap.
            if (radius > height >> 1) {
                radius = height >> 1;
            }
            byte* src, srcMax;
            byte* dst;

			// loop and array indexes
            // do job
            src = (byte*)srcData.Scan0.ToPointer();
            dst = (byte*)dstData.Scan0.ToPointer();			
			
            // PART TOP
            for (y = 0; y < radius; y++)
            {
                for (x = 0; x < width; x++)
                {
                    p = radius - y;
                    r = g = b = a = s = 0;
                    // For a top row y, rows 0..y+radius (cut at height) are read, using factors
                    // that start at index radius - y.
                    k = y + radius + 1;
                    if (k > height) {
                        k = height;
                    }
                    for (j = 0; j < k; ++j)
                    {
                        i = factorsY[p + j];
                        s += i;
                        // Moving (j - y) whole strides from the current pixel reaches the same
                        // column in row j.
                        srcMax = src + (j - y) * srcStride;
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];
                    }
                    // As in ApplyX, truncated windows divide by their own factor sum s.
                    if (s != 0) {
                        r /= s;
                        g /= s;
                        b /= s;
                        a /= s;
                    }
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);

                    dst += 4;
                    src += 4;
				}
                // Skip the padding so both pointers start the next row at its first pixel.
                src += pixelOffset;
                dst += pixelOffset;
			}
            // PART MID
            for (y = radius; y < height - radius; ++y)
            {
                for (x = 0; x < width; x++)
                {
                    p = radius - y;
                    r = g = b = a = s = 0;
                    for (j = y - radius; j <= y + radius; ++j)
                    {
    					i = factorsY[p + j];
                        srcMax = src + (j - y) * srcStride;
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];
                    }
                    // check division
                    if (divY != 0) {
                        // Full windows divide by divY; this is skipped when the taps sum to zero.
                        r /= divY;
                        g /= divY;
                        b /= divY;
                        a /= divY;
                    }
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);

                    dst += 4;
                    src += 4;
				}
                src += pixelOffset;
                dst += pixelOffset;
			}
            // PART BOTTOM
            for (y = height - radius; y < height; ++y)
            {
                for (x = 0; x < width; x++)
                {
                    p = radius - y;
                    r = g = b = a = s = 0;
                    // Bottom rows read from radius rows above down to the last row, mirroring the
                    // top part.
                    k = y - radius;
                    if (k < 0) {
                        k = 0;
                    }
                    for (j = k; j < height; ++j)
                    {
                        i = factorsY[p + j];
                        s += i;
                        srcMax = src + (j - y) * srcStride;
                        r += i * srcMax[2];
                        g += i * srcMax[1];
                        b += i * srcMax[0];
                        a += i * srcMax[3];
                    }
                    if (s != 0) {
                        r /= s;
                        g /= s;
                        b /= s;
                        a /= s;
                    }
                    dst[2] = Utility.ClampToByte(r);
                    dst[1] = Utility.ClampToByte(g);
                    dst[0] = Utility.ClampToByte(b);
                    dst[3] = Utility.ClampToByte(a);

                    dst += 4;
                    src += 4;
				}
                src += pixelOffset;
                dst += pixelOffset;
			}
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );

            return dstImg;
        }
		
    /// <summary>
    /// Recomputes one pixel through HSB: bytes 2, 1 and 0 are converted as R, G and B, then H, S
    /// and B are replaced by the given values only where the matching flag is set, and the colour
    /// converted back is written to dst together with alpha a.
    /// </summary>
    private unsafe void GetRGBValues(byte* src, byte* dst, 
		double h, double s, double b, int a,
        bool blurH, bool blurS, bool blurB) {
        ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(src[2], src[1], src[0]);
        if (blurH) {
            hsb.H = h;
        }
        if (blurS) {
            hsb.S = s;
        }
        if (blurB) {
            hsb.B = b;
        }
        Color rgb = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb);
        dst[2] = rgb.R;
        dst[1] = rgb.G;
        dst[0] = rgb.B;
        // Alpha is passed through Utility.ClampToByte, while the RGB bytes come straight from the
        // Color returned by HSB2RGB.
        dst[3] = Utility.ClampToByte(a);
    }
    }
}
