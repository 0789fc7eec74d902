/*
 * Converts an image to black and white by thresholding each grayscale pixel at 128 and pushing the
 * rounding error onto pixels not yet visited. The abstract base converts to 8bpp gray, runs the
 * scan, then converts back to 32bpp, copies the source alpha and applies the brush. Subclasses
 * decide only where the error goes, in Diffuse. The scan position x, y and the size fields are
 * instance state read by Diffuse, so Diffuse only makes sense while the loop in Apply is running.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// ErrorDiffusionDithering the base class
	/// </summary>
	public abstract class ErrorDiffusionDithering: Filter
	{
		/// <summary>
		/// Current pixel, set by the loop in Apply and read by Diffuse to test the image edges.
		/// </summary>
		protected int x, y;
		protected int width, height;
		protected int widthM1, heightM1;
		// Distances between lines
		protected int stride;

		protected abstract unsafe void Diffuse(int error,byte *ptr);

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// get image size
			width = srcImg.Width;
			height = srcImg.Height;
			widthM1 = width-1;
			heightM1 = height-1;

			GrayscaleRMY filter = new GrayscaleRMY();
            filter.PixelFormat = PixelFormat.Format8bppIndexed;
            Bitmap img = filter.Apply(srcImg);

			BitmapData srcData = img.LockBits(
				new Rectangle(0,0,width,height),
                ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

            // create new image
			Bitmap tmpImg8 = MyImage.NewGrayscaleImage(width, height);
			
            // lock destination bitmap data
            BitmapData dstData = tmpImg8.LockBits(
				new Rectangle(0, 0, width, height), 
                ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);

            // Set strides
			stride = dstData.Stride;
			// Row padding in bytes at one byte per pixel, taken from the destination stride and
			// skipped on both pointers.
			int offset = stride-width;

			int error;
			int intensity;
			
            // do job
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();			
			
			for (y=0;y<height;y++)
			{
				for (x=0;x<width;x++)
				{
					// The value read already includes error that earlier Diffuse calls pushed into
					// this pixel.
					intensity = *src;
					// value, color or other method of converting to black and white
					if (intensity<128) 
					{
						// black
						*dst = 0;
						// error is the signed gap between gray level and output: e.g. 100 becomes
						// 0 with error 100, and 200 becomes 255 with error -55.
						error = intensity;
					} 
                    else 
					{
						// white
						*dst = 255;
						error = intensity-255;
					}
					// propagate error in algorithm
					// defined in overriding method
					Diffuse(error,src);
					// Diffuse was given the source pointer, so it changed the gray values of later
					// pixels, not the output.
					++src;
					++dst;
				}
				src += offset;
				dst += offset;
			}
			tmpImg8.UnlockBits( dstData );
			img.UnlockBits( srcData );
            Util.DisposeImage(ref img);
          	img = tmpImg8;

            // The 1-byte result is widened to 32bpp ARGB so the source alpha can be copied back
            // before the brush is applied.
            tmpImg8 = MyImage.Clone(img, PixelFormat.Format32bppArgb);
            Util.DisposeImage(ref img);
			CopyAlpha(srcImg, tmpImg8);
            // return new 32bpp image
            return ApplyBrush(srcImg, tmpImg8);
		}

		protected ErrorDiffusionDithering() {}
	}

	/// <summary>
	/// represents a Burkes dithering filter
	/// </summary>
	public class BurkesDithering : ErrorDiffusionDithering 
	{
		/// <summary>
		/// Next-row weights for columns x-2..x+2, in 32nds; together with 8 and 4 to the right they
		/// add up to 32, so the whole error is spread.
		/// </summary>
		private static int[] coef = new int[] { 2, 4, 8, 4, 2 };
		public override void Init()
		{
		}

        public override IFilter Clone() {
            return new BurkesDithering();
        }

        public override void Open(string file) {
        }

        /// <summary>
        /// The filter has no parameters, so nothing is saved or loaded.
        /// </summary>
        public override string Save() {
            return "";
        }

		protected override unsafe void Diffuse(int error, byte* ptr)
		{
			int newValue;
			if (x<widthM1) {
				// Shares are truncated toward zero, e.g. error 100 gives 25 to the right, 12 two
				// to the right and 6, 12, 25, 12, 6 below; each sum is clamped to 0..255, so error
				// beyond that range is dropped.
				newValue = *(ptr+1) + error*8/32;
				newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
				*(ptr+1)=(byte)newValue;
			}
			// Only when column x+2 exists.
			if (x<(widthM1-1)) {
				newValue = *(ptr+2) + error*4/32;
				newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
				*(ptr+2)=(byte)newValue;
			}
			if (y!=heightM1)
			{
				ptr+=stride;
				for (int i=-2, iCoef=0;i<=2;++i, ++iCoef)
				{
					if ((x+i>=0)&&(x+i < width)) 
					{
						newValue = ptr[i] + error*coef[iCoef]/32;
						newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
						ptr[i]=(byte)newValue;
					}
				}
			}
		}
	}

	/// <summary>
	/// represents a Sierra dithering filter
	/// </summary>
    public class SierraDithering : ErrorDiffusionDithering {
        /// <summary>
        /// Sierra weights in 32nds: 5 and 3 to the right, coef1 for the next row at x-2..x+2, and
        /// coef2 for the row after at x-1..x+1, totalling 32.
        /// </summary>
        private static int[] coef1 = new int[] { 2, 4, 5, 4, 2 };
        private static int[] coef2 = new int[] { 2, 3, 2 };

		public override void Init()
		{
		}

        public override IFilter Clone() {
            return new SierraDithering();
        }

        public override void Open(string file) {
        }

        public override string Save() {
            return "";
        }

		protected override unsafe void Diffuse(int error,byte *ptr)
		{
			int newValue;
			// fill the two pixels to the right and the two rows below
			if (x<widthM1) 
			{
				newValue = *(ptr+1) + error*5/32;
				newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
				*(ptr+1)=(byte)newValue;
			}

			if (x<(widthM1-1))
			{
				newValue = *(ptr+2) + error*3/32;
				newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
				*(ptr+2)=(byte)newValue;
			}

			if (y<heightM1) 
			{
				ptr+=stride;
				for (int i=-2, iCoef=0;i<=2;++i, ++iCoef)
				{
					if ((x+i>=0)&&(x+i<width)) 
					{
						newValue = ptr[i] + error * coef1[iCoef] / 32;
						newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
						ptr[i]=(byte)newValue;
					}
				}
			}

			// ptr already points one row down, so one more stride reaches row y+2; this block runs
			// only when the previous one did.
			if (y<(heightM1-1)) 
			{
                ptr+=stride;
				for (int i=-1, iCoef=0;i<=1;++i, ++iCoef)
				{
					if ((x+i>=0)&&(x+i < width)) 
					{
						newValue = ptr[i] + error*coef2[iCoef]/32;
						newValue = (newValue>255) ? 255:((newValue<0) ? 0:newValue);
						ptr[i]=(byte)newValue;
					}
				}
			}
		}
	}
}
