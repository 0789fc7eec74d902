/*
 * Converts the image between rectangular and polar layouts. With Bool1 set, rows of the output
 * sample increasing radii of the source circle and columns sample a full turn of angle, unwrapping
 * the circle. Otherwise each output pixel inside the circle takes its source column from its angle
 * plus the Int1 shift and its source row from its distance, wrapping the rectangle around the
 * centre. Afterwards the result is optionally cropped to a centred square and optionally
 * composited onto the Color1 background, as Bool2 and Bool3 select.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    public class PolarCoordinates : Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.PolarCoordinates;
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Shift, 0, 0, 360, LanguageItem.degrees, ""), null, null, null, new BoolParameter(LanguageItem.RectangularToPolar, false, LanguageItem.PolarPointsDown), new BoolParameter(LanguageItem.Crop, true, LanguageItem.CropWarpEffect), new BoolParameter(LanguageItem.Transparent, true, LanguageItem.Transparency), null, new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackgroundColorHint), null, null, null, null);
        }

        public override IFilter Clone()
        {
            return base.Clone(new PolarCoordinates());
        }

        public override int GetParamCount()
        {
            return 4;
        }

        public override void SetParam(int index)
        {
            // Every preset uses no shift, cropping on and a white background.
            info.Int1 = 0;
            // Index 0 wraps and 1 unwraps, both transparent; 2 wraps and 3 unwraps on white.
            info.Bool1 = index == 1 || index == 3;
            info.Bool2 = true;
            info.Bool3 = index == 0 || index == 1;
            info.Color1 = Color.White;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolarCoordinates"/> class.
        /// </summary>
        public PolarCoordinates()
        {
            Init();
        }
        #endregion

        #region Methods

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            double x, y;

            double midWidth = width / 2.0;
            double midHeight = height / 2.0;
            double radius = Math.Min(midWidth, midHeight);
            // Converts degrees to radians; only the wrapping branch reads it.
            double shift = info.Int1 * Math.PI / 180;

            Bitmap destImg = RenleZa.MyImage.NewImage(srcImg);

            BitmapData dstData = RenleZa.Utility.LockBits(destImg, width, height);
            BitmapData srcData = RenleZa.Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

            int k = srcData.Stride - width * 4;

            byte* src = (byte*)srcData.Scan0.ToPointer(), p = src;
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            if (info.Bool1)
            {
                for (int yDst = 0; yDst < height; yDst++)
                {
                    for (int xDst = 0; xDst < width; xDst++, p += 4, dst += 4)
                    {
                        // Row 0 samples the centre and the last row nears the radius, while the
                        // angle covers 2π across the width. Sin drives x and cos drives y, so
                        // column 0 reads straight below the centre. Example: width 360 and xDst 90
                        // give fy = π/2, sampling to the right of the centre.
                        double fx = yDst * radius / height;
                        double fy = (double)xDst * 2 * Math.PI / width;
                        x = midWidth + fx * Math.Sin(fy);
                        y = midHeight + fx * Math.Cos(fy);
                        ClampBicubic(width, height, x, y, dst, src, srcData.Stride);

                        p += k;
                        dst += k;
                    }
                }
            }
            else
            {
                for (int yDst = 0; yDst < height; yDst++)
                {
                    double dy = yDst - midHeight;

                    for (int xDst = 0; xDst < width; xDst++, p += 4, dst += 4)
                    {
                        double dx = xDst - midWidth;
                        double r = MyMath.Pythagoras(dx, dy);
                        if (r <= radius)
                        {
                            double theta = shift + Math.Atan2(dy, dx);
                            if (theta < 0) theta += 2 * Math.PI;
                            // Normalizes the angle into [0, 2π) so it maps onto a valid column.
                            if (theta >= 2 * Math.PI) theta -= 2 * Math.PI;
                            x = theta * (width - 1) / (2 * Math.PI);
                            // Maps the angle onto columns 0 to width - 1 and the radius onto rows
                            // 0 to height - 1. Example: radius 100, height 201 and r 50 give row
                            // 100.
                            y = r * (height - 1) / radius;

                            ClampBicubic(width, height, x, y, dst, src, srcData.Stride);

                            // Fades alpha over the last pixel inside the circle, as in the
                            // inside-out filter.
                            if (r >= radius - 1)
                            {
                                double rs = radius - r;
                                dst[3] = (byte)(rs * dst[3]);
                            }
                        }
                        p += k;
                        dst += k;
                    }
                }
            }

            RenleZa.Utility.UnlockBits(destImg, dstData);
            RenleZa.Utility.UnlockBits(srcImg, srcData);

            // Post-processing runs when cropping (Bool2) is on or transparency (Bool3) is off.
            if (info.Bool2 || !info.Bool3)
            {
                Bitmap temp;
                int width1 = width;
                int height1 = height;

                if (info.Bool2)
                {
                    width1 = Math.Min(width, height);
                    height1 = width1;
                }

                if (info.Bool3)
                {
                    temp = RenleZa.MyImage.NewImage(destImg, width1, height1);
                }
                else
                {
                    temp = RenleZa.MyImage.NewImage(destImg, width1, height1, info.Color1);
                }

                Graphics g = Graphics.FromImage(temp);
                g.SmoothingMode = SmoothingMode.None;
                // Centres the old image in the new canvas; the offset is negative when cropping.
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
