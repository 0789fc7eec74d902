/*
 * Turns an image into a black silhouette whose opacity follows its darkness. Each pixel of a copy
 * of the source becomes black, with alpha set to 255 minus its luma, so dark areas stay opaque and
 * bright areas fade out. Init only fixes the effect type, and Clone returns a fresh instance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class BlackMask : Filter
    {
        #region Init
        public override void Init()
        {
            effectType = EffectType.BlackMask;
        }
        #endregion

        #region public override IFilter Clone()
        public override IFilter Clone()
        {
            return new BlackMask();
        }
        #endregion

        public BlackMask()
        {
            Init();
        }

        #region Apply
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int nWidth = srcImg.Width;
            int nHeight = srcImg.Height;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstBitmapData = Utility.LockBits(dstImg, nWidth, nHeight);
            BitmapData srcBitmapData = Utility.LockBits(srcImg, nWidth, nHeight, ImageLockMode.ReadOnly);

            // These are the padding bytes at the end of each row beyond the width*4 pixel bytes.
            // Both pointers skip them after every row.
            int remain = srcBitmapData.Stride - nWidth * 4;
            byte* p = (byte*)srcBitmapData.Scan0.ToPointer();
            byte* dp = (byte*)dstBitmapData.Scan0.ToPointer();
            for (int j = 0; j < nHeight; j++)
            {
                for (int i = 0; i < nWidth; i++)
                {
                    // Luma weights the bytes at offsets 2, 1 and 0 of each 4-byte pixel by 0.2125,
                    // 0.7154 and 0.0721, and the float sum is truncated. For example, 200, 0, 0
                    // gives 42.5, which is stored as 42, so the alpha becomes 213.
                    byte num = (byte)((0.2125f * *(p + 2)) + (0.7154f * *(p + 1)) + (0.0721f * *p));
                    num = Math.Min((byte)255, Math.Max((byte)0, (byte)num));
                    *(dp + 3) = (byte)(255 - num);
                    *(dp + 2) = *(dp + 1) = *(dp) = 0;
                    p += 4;
                    dp += 4;
                }
                p += remain;
                dp += remain;
            }
            // The destination is unlocked before it is returned, and the source lock is released
            // as well.
            Utility.UnlockBits(dstImg, dstBitmapData);
            Utility.UnlockBits(srcImg, srcBitmapData);
            return dstImg;
        }
        #endregion
    }
}
