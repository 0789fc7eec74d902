namespace PopArtLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using RenleZa;

    /// <summary>
    /// Converts image to a transparent image including source images black content.
    /// </summary>
    public class BlackMask : Filter
    {
        /// <summary>
        /// Perform class cleanup.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.BlackMask;
        } // Init

        /// <summary>
        /// Clone filter.
        /// </summary>
        /// <returns>Filter clone.</returns>
        public override IFilter Clone()
        {
            // The filter has no settings, so a new instance is a full copy.
            return new BlackMask();
        }

        /// <summary>
        /// Create class.
        /// </summary>
        public BlackMask()
        {
            Init();
        } // BlackMask

        /// <summary>
        /// Apply filter.
        /// </summary>
        /// <param name="srcImg">Source bitmap.</param>
        /// <returns>Destination bitmap.</returns>
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
	        int width = srcImg.Width;
	        int height = srcImg.Height;

	        Bitmap dstImg = (Bitmap)srcImg.Clone();

            BitmapData dstData = Utility.LockBits(dstImg, width, height);
            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

	        // This is the padding at the end of each row. The clone has the same width, so one
	        // value serves both buffers, and the pointer steps assume 4 bytes per pixel.
	        int scanline = srcData.Stride - width * 4;

            byte * prcSrc = (byte *)srcData.Scan0.ToPointer();
            byte * prcDst = (byte *)dstData.Scan0.ToPointer();
 
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x, prcSrc += 4, prcDst += 4)
                {
                    // The luminance weights sum to 1, so cm stays within 0..255. Source alpha is
                    // ignored.
                    byte cm = (byte)(0.2125f * prcSrc[2] + 0.7154f * prcSrc[1] + 0.0721f * prcSrc[0]);
                    cm = Math.Min((byte)255, Math.Max((byte)0, cm));
                    // Dark pixels become opaque black and light ones transparent. For example,
                    // pure red gives cm 54 and alpha 201.
                    prcDst[3] = (byte) (255 - cm);
                    prcDst[2] = 0;
                    prcDst[1] = 0;
                    prcDst[0] = 0;
                }
                prcSrc += scanline; prcDst += scanline;
            }

            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(srcImg, srcData);

            return dstImg;
        } // Apply
    } // class BlackMask
} // namespace
