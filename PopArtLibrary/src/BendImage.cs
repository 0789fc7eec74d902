/*
 * Bends the image along a circular arc and passes the result through the base brush step. Each
 * output column is shifted vertically by the depth of a circle of radius r at that column, so the
 * output grows taller by the arc's sag (indent), and pixels are sampled bilinearly. Directions 2
 * and 3 are handled by bending a 90° rotated clone and rotating the result back. GetParamName
 * calls SetParam, so naming a preset also overwrites the live radius and direction.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class BendImage : RenleZa.Filter
    {
        #region Class methods

        public override RenleZa.IFilter Clone()
        {
            return base.Clone(new BendImage());
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BendImage"/> class.
        /// </summary>
        public BendImage()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BendImage"/> class.
        /// </summary>
        /// <param name="radius">The radius.</param>
        /// <param name="directionType">Type of the direction.</param>
        public BendImage(int radius, RenleZa.DirectionType directionType)
        {
            Init();

            info.Int1 = radius;
            info.List1 = (int)directionType;
        }

        public override int GetParamCount()
        {
            // 24 presets: six radius values for each of four directions.
            return 24;
        }

        public override void SetParam(int index)
        {
            // Example: index 13 gives Int1 = 2 + 2*1 = 4 and List1 = 13/6 = 2, so Int1 only takes
            // even values from 2 to 12.
            info.Int1 = 2 + 2 * (index % 6);
            info.List1 = index / 6;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.listPar[0].GetName(language) + " = " + RenleZa.Utility.GetDirection(language, info.List1) + ", " + info.intPar[0].GetName(language) + " = " + info.intPar[0];
        }
        #endregion

        #region Methods


        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            Bitmap temp = srcImg;

            // The clone is what gets rotated, so the caller's bitmap is left unchanged.
            if (info.List1 == 2 || info.List1 == 3)
            {
                temp = (Bitmap)srcImg.Clone();
                temp.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }

            int width = temp.Width;
            int height = temp.Height;
            double middle = width / 2.0;

            // The arithmetic stays integer until the cast. r never drops below half the width,
            // which keeps the square roots below non-negative for every column. Example: width
            // 200, height 100, Int1 4 gives 1200/2/4 = 150, so r = 150 and indent = (int)(150 -
            // 111.8) = 38.
            double r = Math.Max(middle, (double)(info.Int1 * (width + height) / 2 / 4));

            int indent = (int)(r - Math.Sqrt(r * r - middle * middle));
            int width1 = width;
            int height1 = height + indent;
            Bitmap destImg = info.Bool1 ? RenleZa.MyImage.NewImage(srcImg, width1, height1, Color.FromArgb(0, info.Color1.R, info.Color1.G, info.Color1.B)) : RenleZa.MyImage.NewImage(srcImg, width1, height1, info.Color1);

            BitmapData dstData = RenleZa.Utility.LockBits(destImg, width1, height1, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcData = RenleZa.Utility.LockBits(temp, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int k = dstData.Stride - width1 * 4;

            byte* dst = (byte*)dstData.Scan0.ToPointer();
            byte* src = (byte*)srcData.Scan0.ToPointer();

            for (int y = 0; y < height1; y++)
            {
                for (int x = 0; x < width1; x++, dst += 4)
                {
                    double dx = Math.Abs(x - middle);
                    double dy = r - Math.Sqrt(r * r - dx * dx);
                    // With List1 0 or 2 the pixel reads from y - dy, so the edges move down by up
                    // to indent while the centre stays put. With 1 or 3 it reads from y - indent +
                    // dy, so the centre moves down by indent while the edges stay near the top.
                    double yy = (info.List1 == 0 || info.List1 == 2) ? y - dy : y - indent + dy;
                    if (yy >= 0 && yy < height)
                    {
                        double xx = x;

                        ClampBilinear(width, height, xx, yy, dst, src, srcData.Stride);

                        // Fades alpha across the fractional first and last source rows to
                        // antialias the bent top and bottom edges; yy = 0.25 keeps a quarter of
                        // the alpha.
                        if (yy < 1)
                        {
                            dst[3] = (byte)(yy * dst[3]);
                        }
                        else if (yy > height - 1 && yy < height)
                        {
                            dst[3] = (byte)((height - yy) * dst[3]);
                        }
                    }
                }

                dst += k;
            }

            RenleZa.Utility.UnlockBits(destImg, dstData);
            RenleZa.Utility.UnlockBits(temp, srcData);

            // Rotating 270° undoes the earlier 90° turn, so for these directions the extra indent
            // ends up in the width.
            if (info.List1 == 2 || info.List1 == 3)
            {
                RenleZa.Utility.DisposeImage(ref temp);
                destImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }

            return base.ApplyBrush(srcImg, destImg);
        }

        #endregion
    }
}
