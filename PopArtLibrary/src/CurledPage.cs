/*
 * Stretches the image radially from its centre, most strongly along the diagonal running from
 * upper-left to lower-right. On that diagonal cos²(theta - π/4) is 1; along the perpendicular
 * diagonal it is 0. Each pixel samples from farther out along its own direction, by Int1 percent
 * of its distance times that factor. Samples that land off the image map to (0,0).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary
{
    public class CurledPage: Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.CurledPage;
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Strenth, 50, 0, 100, LanguageItem.CurledPageHint, "%"));
        }

        public override IFilter Clone()
        {
            return base.Clone(new CurledPage());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Index 0 to 19 gives Int1 from 10 to 86.
            info.Int1 = 10 + 4 * index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurledPage"/> class.
        /// </summary>
        public CurledPage()
        {
            Init();
        }
        #endregion

        #region Methods

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Strength 0 would leave every pixel in place, so a copy is returned directly.
            if (info.Int1 == 0) return (Bitmap)srcImg.Clone();

            int width = srcImg.Width;
            int height = srcImg.Height;

            double[,,] offset = new double[width, height, 2];

            Point center = new Point();
            center.X = width / 2;
            center.Y = height / 2;
            double theta, distance, distortion1, distortionX, distortionY;
            int dx, dy;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    dx = x - center.X;
                    dy = y - center.Y;
                    theta = Math.Atan2(dy, dx);
                    distance = MyMath.Pythagoras(dx, dy);
                    distortion1 = Math.Cos(theta - Math.PI / 4);
                    // Example: Int1 50 and distance 100 on the strong diagonal give th = 100 + 50
                    // = 150; on the perpendicular diagonal th stays 100.
                    double th = distance + (double)info.Int1 * distance * distortion1 * distortion1 / 100;

                    distortionX = center.X + th * Math.Cos(theta);
                    if (distortionX >= 0 && distortionX < width)
                        offset[x, y, 0] = distortionX;
                    else
                        offset[x, y, 0] = offset[x, y, 1] = 0;

                    distortionY = center.Y + th * Math.Sin(theta);
                    // If either coordinate is out of range, both are reset to 0.
                    if (distortionY >= 0 && distortionY < height && distortionX >= 0 && distortionX < width)
                        offset[x, y, 1] = distortionY;
                    else
                        offset[x, y, 1] = offset[x, y, 0] = 0;
                }
            }

            return base.ApplyBrush(srcImg, RenleZa.Deform.OffsetFilterAntiAlias(srcImg, offset, true));
        }
        #endregion
    }
}
