/*
 * Maps an image between rectangular and polar layouts. In the default mode, each output pixel
 * inside the centred disc is sampled from a source column chosen by its angle plus the rotation,
 * and a row chosen by its distance from the centre; this wraps the picture into a ring. With Bool1
 * set, the mapping runs the other way and unwraps the disc into a rectangle. Both bitmaps stay
 * locked only for the pixel pass; the optional square crop and background fill come after
 * unlocking, and ApplyBrush gets the final image.
 */
using System;
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class PolarCoordinates : Filter
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.特效_極座標;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.PopArt_角度, 0, 0, 360, LanguageItem._, ""),
                null,
                null,
                null,
                new BoolParameter(LanguageItem.UI版本, false, LanguageItem.改變為笛卡爾座標),
                new BoolParameter(LanguageItem.PopArt_圖片裁切為正方形, true, LanguageItem.PopArt_移動邊框到中心),
                new BoolParameter(LanguageItem.PopArt_背景透明, true, LanguageItem.PopArt_背景透明說明),
                null,
                new ColorParameter(LanguageItem.背景顏色, Color.White, LanguageItem.背景透明_白色),
                null,
                null,
                null,
                null);
        }

        public override IFilter Clone()
        {
            return base.Clone(new PolarCoordinates());
        }

        public override int GetParamCount()
        {
            return 4;
        }

        /// <summary>
        /// Four presets, each with no rotation and a square crop: 0 is polar with a transparent
        /// background, 1 is unwrapped and transparent, 2 is polar on white, and 3 is unwrapped on
        /// white.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 0; //  旋轉角度 
            info.Bool1 = (index == 1 || index == 3);   //  反轉
            info.Bool2 = true; //  圖片裁切 
            info.Bool3 = (index == 0 || index == 1);
            info.Color1 = Color.White; //  背景顏色
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam writes into info, so asking for a name also leaves the filter set to that
            // preset.
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        public PolarCoordinates()
        {
            Init();
        }

        /// <summary>
        /// 套用 
        /// </summary>
        /// <param name="srcImg">待處理圖片</param>
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            double dx, dy;
            // The radius is half the shorter side. A 400×300 image gets a disc of radius 150
            // around (200, 150).
            double centerX = (double)width / 2;
            double centerY = (double)height / 2;
            double radius = Math.Min(centerX, centerY);    //  半徑
            double angle = (double)info.Int1 * Math.PI / 180;
            Bitmap result = MyImage.NewImage(srcImg);
            BitmapData dstData = Utility.LockBits(result, width, height);
            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            // Row padding in bytes beyond the 4 bytes per pixel.
            int pixelBytes = srcData.Stride - width * 4;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* p = src;
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            if (info.Bool1)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, src += 4, dst += 4)
                    {
                        // Output rows map to distance from the centre, with row 0 at the centre,
                        // and columns map to one full turn of angle. The rotation setting is not
                        // applied in this mode.
                        double dr = (double)y * radius / height;
                        double da = (double)x * 2 * Math.PI / width;
                        dx = centerX + dr * Math.Sin(da);
                        dy = centerY + dr * Math.Cos(da);
                        Filter.ClampBicubic(width, height, dx, dy, dst, p, srcData.Stride);
                        src += pixelBytes;
                        dst += pixelBytes;
                    }
                }
            }
            else
            {
                for (int y = 0; y < height; y++)
                {
                    double dy1 = y - centerY;
                    for (int x = 0; x < width; x++, src += 4, dst += 4)
                    {
                        double dx1 = x - centerX;
                        double d = MyMath.Pythagoras(dx1, dy1);
                        // Pixels outside the disc are left as NewImage created them.
                        if (d <= radius)
                        {
                            // Adding a 0 to 360 degree rotation to Atan2's range of −π to π stays
                            // within −π to 3π. One correction by 2π is therefore enough to land in
                            // [0, 2π).
                            double t = angle + Math.Atan2(dy1, dx1);
                            if (t < 0)
                            {
                                t += 2 * Math.PI;
                            }
                            else if (t >= 2 * Math.PI)
                            {
                                t -= 2 * Math.PI;
                            }
                            // Angle selects the source column across the full width, and distance
                            // selects the row. In a 400×300 image with radius 150, a pixel 75 from
                            // the centre samples row 149.5.
                            dx = t * (width - 1) / (2 * Math.PI);
                            dy = d * (height - 1) / radius;

                            Filter.ClampBicubic(width, height, dx, dy, dst, p, srcData.Stride);

                            // Within one pixel of the rim, alpha is scaled by how far the pixel
                            // lies inside the edge, which softens the circle. At d = 149.6 with
                            // radius 150, alpha drops to 40%.
                            if (d >= radius - 1)
                            {
                                double a = radius - d;
                                dst[3] = (byte)(a * dst[3]);
                            }
                        }
                        src += pixelBytes;
                        dst += pixelBytes;
                    }
                }
            }
            Utility.UnlockBits(result, dstData);
            Utility.UnlockBits(srcImg, srcData);

            //  裁切成正方形
            if (info.Bool2 || !info.Bool3)
            {
                int newWidth = width;
                int newHeight = height;
                if (info.Bool2)
                {
                    newWidth = Math.Min(width, height);
                    newHeight = newWidth;
                }

                Bitmap tmp;
                if (info.Bool3)
                {
                    tmp = MyImage.NewImage(result, newWidth, newHeight);
                }
                else
                {
                    tmp = MyImage.NewImage(result, newWidth, newHeight, info.Color1);
                }
                Graphics g = Graphics.FromImage(tmp);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                // A negative offset centres the old image on the smaller canvas and trims equal
                // margins. For example, 400×300 cropped to 300×300 is drawn at (−50, 0).
                g.DrawImage(result, (newWidth - width) / 2, (newHeight - height) / 2);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref result);
                result = tmp;
            }
            return ApplyBrush(srcImg, result);
        }
    }
}
