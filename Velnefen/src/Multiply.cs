/*
 * Tiles the source image into a grid of copies, as many across and down as the Width and Height
 * parameters say, each from 1 to MAX, first shrinking the source when the result would grow too
 * large.
 */
using System;
using System.Drawing.Drawing2D;

namespace RenleZa
{
    public class Multiply : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Multiply;
            info = new FilterInfo(effectType, false, false,
                new IntParameter(LanguageItem.DESC_MultiplyWidth, 2, 1, MAX, LanguageItem.Width, ""),
                new IntParameter(LanguageItem.DESC_MultiplyHeight, 2, 1, MAX, LanguageItem.Height, ""));
        }

        public override IFilter Clone()
        {
            return info.Clone(new Multiply());
        }

        public Multiply()
        {
            Init();
        }

        public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            int width = info.Int1;
            int height = info.Int2;
            System.Drawing.Bitmap srcImg2;
            // The long cast keeps the product from overflowing int. Above 48,000,000 output pixels
            // the source shrinks by the square root of the ratio: 4000×3000 at 3×3 is 108 million,
            // the factor is about 0.667, and tiles of about 2666×2000 give about 48 million.
            if ((long)width * srcImg.Width * height * srcImg.Height > 48000000)
            {
                float newimagescale = (float)Math.Sqrt(48000000.0 / ((double)width * srcImg.Width * height * srcImg.Height));
                srcImg2 = (new Resize((int)(newimagescale * srcImg.Width), (int)(newimagescale * srcImg.Height), InterpolationMode.Bilinear)).Apply(srcImg);
            }
            else srcImg2 = (System.Drawing.Bitmap)srcImg.Clone();


            System.Drawing.Bitmap dstImg = MyImage.NewImage(srcImg2, width * srcImg2.Width, height * srcImg2.Height);
            System.Drawing.Graphics grp = System.Drawing.Graphics.FromImage(dstImg);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    grp.DrawImage(srcImg2, i * srcImg2.Width, j * srcImg2.Height);
                }
            }
            grp.Dispose();
            grp = null;
            // Only the working copy is disposed; the caller keeps srcImg.
            srcImg2.Dispose();
            return dstImg;
        }

        /// <summary>
        /// Upper bound for both repeat counts, read when Init builds the parameters.
        /// </summary>
        public static int MAX = 20;
    }
}
