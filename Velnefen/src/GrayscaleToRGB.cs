/*
 * Expands an 8-bit indexed image into a 32-bit ARGB copy by writing each pixel's index byte into
 * its blue, green and red bytes, then returns ApplyBrush applied to the source and the copy. Any
 * other input format throws ArgumentException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa {
    public class GrayscaleToRGB : Filter {
	   public override void Init() {
		  effectType = EffectType.Grayscale;
	   }
	   public override IFilter Clone() {
		  return new GrayscaleToRGB();
	   }
	   /// <summary>
	   /// The filter has no parameters, so there is nothing to read here or to write in Save.
	   /// </summary>
	   public override void Open(string file) {
	   }
	   public override string Save() {
		  return "";
	   }
	   public GrayscaleToRGB()
		  : base() {
		  Init();
	   }
	   public unsafe override Bitmap Apply(Bitmap srcImg) {
		  if (srcImg.PixelFormat != PixelFormat.Format8bppIndexed) {
			 throw new ArgumentException();
		  }
		  int width = srcImg.Width;
		  int height = srcImg.Height;
		  Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
		  BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
		  // The clone is already 32bpp ARGB, so locking it as 32bpp gives its own pixel buffer.
		  BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		  int srcStrideAdjustment = srcData.Stride - width;
		  int dstStrideAdjustment = dstData.Stride - (width << 2);
		  byte* src = (byte*)srcData.Scan0.ToPointer();
		  byte* dst = (byte*)dstData.Scan0.ToPointer();
		  for (int y = 0; y < height; ++y) {
			 for (int x = 0; x < width; ++x) {
				// The index value itself becomes the gray level, which matches the image only when
				// palette entry n is gray level n. Alpha stays as set by the clone.
				dst[2] = dst[1] = dst[0] = src[0];
				++src;
				dst += 4;
			 }
			 src += srcStrideAdjustment;
			 dst += dstStrideAdjustment;
		  }
		  dstImg.UnlockBits(dstData);
		  srcImg.UnlockBits(srcData);
		  return ApplyBrush(srcImg, dstImg);
	   }
    }
}
