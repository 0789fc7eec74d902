/*
 * Tints an image from a single source byte per pixel. It reads byte 2 of each 4-byte pixel, which
 * is red in GDI+'s BGRA layout, and can cut it to steps of Int4. That value is scaled by Int1,
 * Int2 and Int3 into bytes 2, 1 and 0 of a copy, so the copy keeps the source alpha. The result is
 * then combined with the source through ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class Coupe : RenleZa.Filter
    {
        public Coupe() 
        {
            Init(); 
        }

        public Coupe(int r, int g, int b, int level)
        {
            // Init resets all four values to 0 first, so the assignments below override those
            // defaults.
            Init();
            info.Int1 = r;
            info.Int2 = g;
            info.Int3 = b;
            info.Int4 = level;
        }
        
        public override void Init()
        {
            this.effectType = EffectType.Coupe;
            info.Initialize(this.effectType, false, false, true, new IntParameter(LanguageItem.mix, 0, 0, 255, LanguageItem.src, ""),
                new IntParameter(LanguageItem.mix, 0, 0, 255, LanguageItem.Green, ""),
                new IntParameter(LanguageItem.mix, 0, 0, 255, LanguageItem.blue, ""),
                new IntParameter(LanguageItem.mix, 0, 0, 255, LanguageItem.part_, ""));
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new Coupe());
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstData = Utility.LockBits(dstImg, width, height);
            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            // This is the padding at the end of each row. Both pointers advance 4 bytes per pixel
            // and skip the same padding, so both locked buffers are treated as having this stride.
            int offset = srcData.Stride - width * 4;
            int gray;
            int parts=info.Int4;
            unsafe
            {
                byte* srcPixels = (byte*)srcData.Scan0.ToPointer();
                byte* dstPixels = (byte*)dstData.Scan0.ToPointer();
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // When Int4 is 0 the full byte is kept. Otherwise integer division floors
                        // it to a multiple of parts, so with parts 50 the value 137 becomes 100.
                        if (parts==0)
                            gray= srcPixels[2];
                        else
                            gray = srcPixels[2] / parts * parts;
                        // Each multiplier is between 0 and 255, so each output runs from 0 up to
                        // its multiplier. For example, Int1 200 and gray 128 give 200*128/255 =
                        // 100.
                        dstPixels[2] = (byte)(info.Int1 * gray / 255);
                        dstPixels[1] = (byte)(info.Int2 * gray / 255);
                        dstPixels[0] = (byte)(info.Int3 * gray / 255);
                        srcPixels += 4;
                        dstPixels += 4;
                    }
                    srcPixels += offset;
                    dstPixels += offset;
                }
            }
            // Both buffers are unlocked before ApplyBrush uses the bitmaps.
            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(srcImg, srcData);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
