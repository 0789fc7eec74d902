/*
 * Keeps colour only where a source pixel is close to the accent colour and leaves the rest grey.
 * Apply makes a grayscale copy, walks the source and the copy together pixel by pixel, writes the
 * original blue, green and red back into the copy for each matching pixel, and passes both bitmaps
 * to ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class ColorAccent : Filter
    {
        public override void Init()
        {
            effectType = EffectType.ColorAccent;
            // Apply reads the tolerance as Int1 and the accent colour as Color1.
            info.Initialize(effectType, true, false, true,
                new IntParameter[] {
                    new IntParameter(LanguageItem.Tolerance, 100, 0, 255, LanguageItem.Distance, "")
                },
                new ColorParameter[] {
                    new ColorParameter(LanguageItem.AccentColor, Color.Red, LanguageItem.Parameter)
                }
                );
        }

        public override IFilter Clone()
        {
            return base.Clone(new ColorAccent());
        }

        /// <summary>
        /// Created once for each instance and reused by every Apply call to build the grey base
        /// image.
        /// </summary>
        Grayscale filter = new Grayscale();

        public ColorAccent()
        {
            Init();
        }

        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int rad = info.Int1;
            Bitmap dstImg = filter.Apply(srcImg);
            BitmapData image = Utility.LockBits(dstImg, width, height);
            BitmapData image2 = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            // Both pointers skip the same row padding, taken from the source stride, and move four
            // bytes per pixel.
            int offset = image2.Stride - width * 4;
            byte* pointer = (byte*)image2.Scan0.ToPointer();
            byte* pointer2 = (byte*)image.Scan0.ToPointer();
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    // A pixel matches only if all three channels lie within rad of the accent's
                    // channels, with both bounds included. In the 32-bit layout pointer[2], [1]
                    // and [0] are red, green and blue. Example: with accent (255,0,0) and rad 100,
                    // pixel (200,50,80) matches, while (120,50,80) fails the red test and stays
                    // grey.
                    if (pointer[2] >= info.Color1.R - rad && pointer[2] <= info.Color1.R + rad)
                    {
                        if (pointer[1] >= info.Color1.G - rad && pointer[1] <= info.Color1.G + rad)
                        {
                            if (pointer[0] >= info.Color1.B - rad && pointer[0] <= info.Color1.B + rad)
                            {
                                // The alpha byte of the copy is not written.
                                pointer2[2] = pointer[2];
                                pointer2[1] = pointer[1];
                                pointer2[0] = pointer[0];
                            }
                        }
                    }
                    pointer += 4;
                    pointer2 += 4;
                }
                pointer += offset;
                pointer2 += offset;
            }

            Utility.UnlockBits(dstImg, image);
            Utility.UnlockBits(srcImg, image2);

            return ApplyBrush(srcImg, dstImg);
        }
    }
}
