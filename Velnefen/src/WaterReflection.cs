/*
 * Adds a rippled reflection below a waterline. Rows beneath it are redrawn from their mirror row
 * above, pushed sideways by a sine wave, and faded either to transparency or into a water color.
 * When Int1 exceeds 50, the canvas is first extended with a flipped copy below the picture;
 * otherwise the waterline lies inside the image. Apply reads one copy of the canvas and writes
 * another, and returns the written one, which may be taller than the input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace RenleZa
{
    public class WaterReflection : Filter
    {
        public override void Init()
        {
            effectType = EffectType.WATERREFLECTION;
            info = new FilterInfo(effectType, USEBRUSH_NO, USEBRUSH_NO, CAN_USE_PREVIEW_YES, new IntParameter(LanguageItem.DISPLACEMENT, 90, 0, 100, LanguageItem.REFLECTIONSIZE, "%"),
                           new IntParameter(LanguageItem.AMPLITUDE, 10, 1, 100, LanguageItem.WAVES, ""), new IntParameter(LanguageItem.RESISTANCE, 100, 1, 200, LanguageItem.AFFECT, ""),
                           new IntParameter(LanguageItem.DISPERSION, 0, -100, 100, LanguageItem.PHASE, ""), new BoolParameter(LanguageItem.INVERTHORIZONTALLY, false, LanguageItem.CLASSIC), null, null, new ColorParameter(LanguageItem.WATERCOLOR, Color.FromArgb(0, 96, 128), LanguageItem.COLOR), null, null, null, null);

        }
        public override void RandomValues()
        {
            info.Int1 = 50;
            info.Int2 = 5 + rand.Next(20);
            info.Int3 = 100;
            info.Int4 = -50 + rand.Next(100);
            info.Bool1 = rand.Next(2) == 0;
            info.Color1 = Color.FromArgb(0, 64 + rand.Next(64), 96 + rand.Next(64));
        }
        public override IFilter Clone()
        {
            return info.Clone(new WaterReflection());
        }

        public override int GetParamCount() { return 20; }

        public override void SetParam(int index)
        {
            info.Int1 = 90;
            info.Int2 = 5 + index;
            info.Int3 = 100;
            info.Int4 = -20 + 2 * index;
        }
        public override String GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 2, 4);
        }
        public WaterReflection() { Init(); }


        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap buffer;
            // Above 50 the canvas grows: a height of 100 with Int1 = 90 gives 100 * 2 * 89 / 100 =
            // 178 rows. The flipped copy starts at row 99, and the source is drawn over it last,
            // so the shared row comes from the source.
            if (info.Int1 > 50)
            {
                buffer = MyImage.NewImage(srcImg, width, height * 2 * (info.Int1 - 1) / 100, Color.White);
                Bitmap reverse = (Bitmap)srcImg.Clone();
                reverse.RotateFlip(RotateFlipType.Rotate180FlipX);
                Graphics g = Graphics.FromImage(buffer);
                g.DrawImage(reverse, 0, height - 1);
                g.DrawImage(srcImg, 0, 0);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref reverse);
            }
            else
                buffer = (Bitmap)srcImg.Clone();
            // Pixels are read from buffer and written to dstImg, so sampling never sees rows
            // already rippled in this pass.
            Bitmap dstImg = (Bitmap)buffer.Clone();
            width = buffer.Width;
            height = buffer.Height;

            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData srcData = buffer.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int stride, offset;
            stride = srcData.Stride;
            offset = stride - width * 4;

            byte* dstPtr = (byte*)((void*)dstData.Scan0);
            byte* srcPtr = (byte*)((void*)srcData.Scan0);

            byte* dstScan0 = (byte*)((void*)srcData.Scan0);

            // Waterline row: 178 rows with sy = 50 put it at row 89.
            int sy = info.Int1 > 50 ? 50 : info.Int1;

            double p = 0.0;

            // With m = 2, each row y below the waterline ka mirrors to 2ka - y. n is the sideways
            // wave amplitude, and l sets where the fade reaches zero.
            double m = 2.0;
            double n = 2 + info.Int4;
            double l = info.Int3 / 50.0;

            double half_width = width * 50.0 / 100.0;
            double start = height * sy / 100.0;
            double ka = 0.0;
            // Integer division happens before conversion: 178 / 10 gives 17, not 17.8.
            double km = height / info.Int2;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    ka = start;
                    // Rows at or above the waterline stay as copied, and a waterline at row 0
                    // changes nothing.
                    if (ka > 0 && y > ka)
                    {

                        // r rises from 0 at the waterline to km at 2ka, so the sine's period
                        // widens with depth; the tiny floor avoids a division by zero.
                        double r = km * (y - ka) / ka;
                        if (r == 0)
                            r = 0.00001;

                        float xs = (float)(n * Math.Sin((x + half_width) / r));
                        float ys = (float)(xs + r * Math.Sin(p));
                        float timage = (float)(m * ka - y + ys);

                        // Vertical positions outside the canvas wrap around by its height; a
                        // horizontal overshoot instead applies the shift in the opposite
                        // direction.
                        if (timage < 0)
                            timage = height + timage;

                        if (timage >= height)
                            timage = timage - height;

                        float simage = x + xs;

                        if (simage < 0)
                            simage = x - xs;

                        if (simage >= width)
                            simage = x - xs;

                        ClampBicubic(width, height, simage, timage, dstPtr, dstScan0, srcData.Stride);

                        // With Int3 = 100 (l = 2), the factor is 2 - y / ka: 1 at the waterline,
                        // 0.5 at 1.5ka and 0 at 2ka.
                        double finalLight = (l * ka - y) / ka;

                        if (info.Bool1)
                            dstPtr[3] = Utility.Byte(dstPtr[3] * finalLight);
                        else
                        {
                            // Alpha times the fade sets how much reflection shows over the water
                            // color; alpha 255 with fade 0.5 gives an even mix. The result is then
                            // made opaque.
                            double blend = Math.Min(255.0, Math.Max(0.0, dstPtr[3] * finalLight)) / 255.0;
                            double reverseBlend = 1.0 - blend;
                            dstPtr[2] = (byte)(blend * dstPtr[2] + reverseBlend * info.Color1.R);
                            dstPtr[1] = (byte)(blend * dstPtr[1] + reverseBlend * info.Color1.G);
                            dstPtr[0] = (byte)(blend * dstPtr[0] + reverseBlend * info.Color1.B);
                            dstPtr[3] = unchecked((byte)255);
                        }

                    }
                    srcPtr += 4;
                    dstPtr += 4;
                }
                srcPtr += offset;
                dstPtr += offset;
            }
            dstImg.UnlockBits(dstData);
            buffer.UnlockBits(srcData);
            Utility.DisposeImage(ref buffer);
            return dstImg;
        }
    }//end of classes
} //end of namespace
