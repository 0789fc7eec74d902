/*
 * Turns the image inside out within the largest centred circle: a pixel at distance rr samples
 * from distance radius - rr in the same direction, so the centre and the rim swap places. Sampling
 * is bicubic, and the outermost one-pixel ring has its alpha faded. Afterwards the image is
 * optionally cropped to a centred square and optionally composited onto the Color1 background.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    public class InsideOut : Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.InsideOut;
            info.Initialize(effectType, false, false, true, new BoolParameter[] { new BoolParameter(LanguageItem.Crop, true, LanguageItem.CropWarpEffect), new BoolParameter(LanguageItem.Transparent, false, LanguageItem.Transparency) }, new ColorParameter[] { new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackgroundColorHint) });
        }

        public override IFilter Clone()
        {
            return base.Clone(new InsideOut());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsideOut"/> class.
        /// </summary>
        public InsideOut()
        {
            Init();
        }
        #endregion

        #region Methods

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            double oldX, oldY;

            double midWidth = width / 2.0;
            double midHeight = height / 2.0;
            double radius = Math.Min(midWidth, midHeight);

            Bitmap destImg = RenleZa.MyImage.NewImage(srcImg);

            BitmapData dstData = RenleZa.Utility.LockBits(destImg, width, height);
            BitmapData srcData = RenleZa.Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

            int k = srcData.Stride - width * 4;

            byte* src = (byte*)srcData.Scan0.ToPointer(), p = src;
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height; y++)
            {
                double dy = y - midHeight;

                for (int x = 0; x < width; x++, p += 4, dst += 4)
                {
                    double dx = x - midWidth;
                    double rr = MyMath.Pythagoras(dx, dy);
                    // Pixels outside the circle are left as NewImage created them.
                    if (rr <= radius)
                    {
                        double theta = Math.Atan2(dy, dx);
                        double rdif = radius - rr;
                        // Example: radius 100 and rr 30 sample the point 70 from the centre in the
                        // same direction; the centre pixel reads from the rim.
                        oldX = midWidth + rdif * Math.Cos(theta);
                        oldY = midHeight + rdif * Math.Sin(theta);

                        ClampBicubic(width, height, oldX, oldY, dst, src, srcData.Stride);

                        // Multiplies alpha by radius - rr for the last pixel inside the circle,
                        // which goes from 1 to 0 at the edge.
                        if (rr >= radius - 1)
                        {
                            double rs = radius - rr;
                            dst[3] = (byte)(rs * dst[3]);
                        }
                    }
                    p += k;
                    dst += k;
                }
            }

            RenleZa.Utility.UnlockBits(destImg, dstData);
            RenleZa.Utility.UnlockBits(srcImg, srcData);

            // Post-processing runs when cropping (Bool1) is on or transparency (Bool2) is off.
            if (info.Bool1 || !info.Bool2)
            {
                Bitmap temp;
                int width1 = width;
                int height1 = height;

                if (info.Bool1)
                {
                    // The square's side is the shorter dimension.
                    width1 = Math.Min(width, height);
                    height1 = width1;
                }

                if (info.Bool2)
                {
                    temp = RenleZa.MyImage.NewImage(destImg, width1, height1);
                }
                else
                {
                    temp = RenleZa.MyImage.NewImage(destImg, width1, height1, info.Color1);
                }

                Graphics g = Graphics.FromImage(temp);
                g.SmoothingMode = SmoothingMode.None;
                // The negative offset centres the old image. Example: 300×200 cropped to 200×200
                // is drawn at (-50, 0).
                g.DrawImage(destImg, (width1 - width) / 2, (height1 - height) / 2);
                g.Dispose();
                g = null;

                RenleZa.Utility.DisposeImage(ref destImg);
                destImg = temp;
            }

            return base.ApplyBrush(srcImg, destImg);
        }
        #endregion
    }
}
