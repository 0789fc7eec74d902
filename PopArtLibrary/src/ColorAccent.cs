/*
 * Keeps one chosen color and turns everything else gray. The whole source is first rendered in
 * grayscale. Any pixel whose red, green and blue each lie within the tolerance of Color1 then gets
 * its original color written back, and the result goes through ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using System.Xml.Serialization;

namespace PopArtLibrary
{   
	public class ColorAccent : Filter
	{
        public override void Init()
        {
            effectType = EffectType.ColorAccent;
			info.Initialize(effectType, true, false, true, new IntParameter[] { new IntParameter(LanguageItem.Tolerance, 100, 0, 255, LanguageItem.Value, "") }, new ColorParameter[] { new ColorParameter(LanguageItem.Color, Color.Red, LanguageItem.ColorSelection) });
		}
		
		public override IFilter Clone()
		{
			return Clone(new ColorAccent());
		}

        /// <summary>
        /// One Grayscale instance is created per ColorAccent and reused by every Apply call on it.
        /// </summary>
        Grayscale filter = new Grayscale();

		public ColorAccent()
        {
            Init();
		}

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Tolerance is the Int1 parameter, which Init declares with a default of 100 and a
            // range of 0 to 255.
            int tolerance = info.Int1;

            Bitmap dstImg = filter.Apply(srcImg);

            BitmapData dstData = Utility.LockBits(dstImg, width, height);
            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            // The same padding is added to both pointers at the end of each row, so the grayscale
            // copy is expected to have the source's stride and 4 bytes per pixel.
            int offset = srcData.Stride - width * 4;

            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x, src += 4, dst += 4)
                {
                    // Pixel bytes are in blue, green, red order, so index 2 is red. The bounds are
                    // plain ints, so limits below 0 or above 255 just leave that side open.
                    // Example: Color1 (255,0,0) with tolerance 100 keeps (200,80,30), but
                    // (200,120,30) stays gray because its green is over 100.
                    if (src[2] >= info.Color1.R - tolerance && src[2] <= info.Color1.R + tolerance &&
                        src[1] >= info.Color1.G - tolerance && src[1] <= info.Color1.G + tolerance &&
                        src[0] >= info.Color1.B - tolerance && src[0] <= info.Color1.B + tolerance)
                    {                     
                        // Only the three color bytes are copied; alpha stays as the grayscale
                        // output has it.
                        dst[2] = src[2];
                        dst[1] = src[1];
                        dst[0] = src[0];
                    }
                }
                src += offset;
                dst += offset;
            }

            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(srcImg, srcData);

            return ApplyBrush(srcImg, dstImg);
        }
	}
}
