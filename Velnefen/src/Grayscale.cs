/*
 * Grayscale filter that mixes the red, green and blue channels using percentage weights Int1 to
 * Int3 (defaults 21, 72 and 7). It then blends the result back over the original by the strength
 * Int4. The PixelFormat property picks the output: either a new 8-bit indexed gray image, or gray
 * values written into a 32-bit copy of the source that is then passed to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa {
   public class Grayscale : Filter {
	  private PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
	  public override void Init() {
		  effectType = EffectType.Grayscale;
		  info = new FilterInfo(effectType, true, false,
			 new IntParameter(LanguageItem.DESC_GrayscaleRed, 21, 0, 100, LanguageItem.Red, "%"),
			 new IntParameter(LanguageItem.DESC_GrayscaleGreen, 72, 0, 100, LanguageItem.Green, "%"),
			 new IntParameter(LanguageItem.DESC_GrayscaleBlue, 7, 0, 100, LanguageItem.Blue, "%"),
			 new IntParameter(LanguageItem.DESC_StrengthFilter, 100, 0, 100, LanguageItem.Strength, "%"));
	  }
	  public override void RandomValues() {
		  // Int1 falls in 20..80 and Int2 leaves 0..10 for Int3, so the three weights always sum
		  // to 100. Strength can be anything from 0 to 100.
		  info.Int1 = 20 + rand.Next(61);
		  info.Int2 = 100 - info.Int1 - rand.Next(11);
		  info.Int3 = 100 - info.Int1 - info.Int2;
		  info.Int4 = rand.Next(101);
	  }
	  public override IFilter Clone() {
		  return info.Clone(new Grayscale());
	  }
	  public override int GetParamCount() {
		  return 20;
	  }
	  public override void SetParam(int index) {
		  // Presets reset all values to the defaults and then set only the strength: index 0 gives
		  // 100% and index 19 gives 5%.
		  Init();
		  info.Int4 = 100 - 5 * index;
	  }
	  public override string GetParamName(int language, int index) {
		  // Applies the preset to this filter before reading its label, so calling it changes the
		  // filter's current values.
		  SetParam(index);
		  return info.Text(language, 4);
	  }
		public Grayscale()
	    : base() {
		  Init();
	   }
	   public Grayscale(float r, float g, float b)
	    : base() {
		  Init();
		  // Weights given as fractions become truncated percentages, so 0.299 becomes 29.
		  info.Int1 = (int)(r * 100);
		  info.Int2 = (int)(g * 100);
		  info.Int3 = (int)(b * 100);
	   }
	   public Grayscale(int r, int g, int b)
	    : base() {
		  Init();
		  info.Int1 = r;
		  info.Int2 = g;
		  info.Int3 = b;
	   }
	   public Grayscale(int r, int g, int b, int p) {
		  Init();
		  info.Int1 = r;
		  info.Int2 = g;
		  info.Int3 = b;
		  info.Int4 = p;
	   }
	   public Grayscale(int p) {
		  Init();
		  info.Int4 = p;
	   }
	   public PixelFormat PixelFormat {
		  get {
			 return pixelFormat;
		  }
		  set {
			 pixelFormat = value;
		  }
	   }
	   public unsafe override Bitmap Apply(Bitmap srcImg) {
		  int width = srcImg.Width;
		  int height = srcImg.Height;
		  BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		  // Dividing by the sum of the weights makes the result a weighted average, so the weights
		  // do not need to add up to 100.
		  float div = info.Int1 + info.Int2 + info.Int3;
		  // The indexed branch writes one byte per pixel, ignores the strength, and returns
		  // without calling ApplyBrush.
		  if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed) {
			 Bitmap dstImg = MyImage.NewGrayscaleImage(width, height);
			 BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
			 // A row's stride can be longer than the bytes its pixels use, so after each row the
			 // pointers skip that padding.
			 int srcStrideAdjustment = srcData.Stride - (width << 2);
			 int dstStrideAdjustment = dstData.Stride - width;
			 byte* src = (byte*)srcData.Scan0.ToPointer();
			 byte* dst = (byte*)dstData.Scan0.ToPointer();
			 for (int y = 0; y < height; ++y) {
				for (int x = 0; x < width; ++x) {
				    // A 32bpp ARGB buffer stores bytes as blue, green, red, alpha, so src[2] is
				    // red and src[0] is blue. With the defaults, R 200, G 100, B 50 gives (4200 +
				    // 7200 + 350) / 100 = 117.
				    dst[0] = (byte)(Math.Min(255, ((float)info.Int1 * src[2] + (float)info.Int2 * src[1] + (float)info.Int3 * src[0]) / div));
				    src += 4;
				    ++dst;
				}
				src += srcStrideAdjustment;
				dst += dstStrideAdjustment;
			 }
			 dstImg.UnlockBits(dstData);
			 srcImg.UnlockBits(srcData);
			 return dstImg;
		  }
		  Bitmap dstImg1 = (Bitmap)srcImg.Clone();
		  BitmapData dstData1 = dstImg1.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		  int srcStrideAdjustment1 = srcData.Stride - (width << 2);
		  byte* src1 = (byte*)srcData.Scan0.ToPointer();
		  byte* dst1 = (byte*)dstData1.Scan0.ToPointer();
		  for (int y = 0; y < height; ++y) {
			 for (int x = 0; x < width; ++x) {
				float p1 = Math.Min(255, ((float)info.Int1 * src1[2] + (float)info.Int2 * src1[1] + (float)info.Int3 * src1[0]) / div);
				// Below full strength, the gray is mixed with the original: at 60%, the pixel
				// above gives 0.6 * 117 + 0.4 * 200 = 150 for red. Alpha stays as copied from the
				// source.
				if (info.Int4 == 100) {
				    dst1[2] = dst1[1] = dst1[0] = (byte)p1;
				} else {
				    float f = info.Int4 * p1 / 100F;
				    float r = (100 - info.Int4) / 100F;
				    dst1[2] = (byte)(f + r * src1[2]);
				    dst1[1] = (byte)(f + r * src1[1]);
				    dst1[0] = (byte)(f + r * src1[0]);
				}
				src1 += 4;
				dst1 += 4;
			 }
			 src1 += srcStrideAdjustment1;
			 // Both buffers are locked as 32bpp at the same width, so the source's row padding
			 // also fits the destination.
			 dst1 += srcStrideAdjustment1;
		  }
		  dstImg1.UnlockBits(dstData1);
		  srcImg.UnlockBits(srcData);
		  return ApplyBrush(srcImg, dstImg1);
	   }
    }
}
