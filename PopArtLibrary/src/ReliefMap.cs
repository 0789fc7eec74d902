/*
 * Produces a tinted relief map. The source is blurred and posterized, and a 3×3 directional kernel
 * built from the angle measures the local brightness slope. Each pixel is then tinted with a zone
 * color chosen from its posterized brightness and scaled by that slope. info.Int1 sets the
 * posterize level, Int2 the blur size, Int3 the light angle, and Color1–Color5 the zones. Apply
 * calls UpdateAngle lazily whenever Int3 differs from the angle the kernel was built for, and
 * GetIntensity feeds each kernel term. The tinted copy is passed with the source to the inherited
 * ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Relief Map Filter Class
    /// </summary>
    public class ReliefMap : Filter
    {
        /// <summary>
        /// Initializes the Filter
        /// </summary>
        public override void Init()
        {
            this.effectType = EffectType.ReliefMap;
            this.info.Initialize(
                this.effectType,
                false,
                false,
                true,
                new IntParameter(LanguageItem.saturation, 180, 0, 255, LanguageItem.stepsTooltip),
                new IntParameter(LanguageItem.size, 5, 5, 200, LanguageItem.sizeTooltip),
                new IntParameter(LanguageItem.angle, 45, 0, 360, LanguageItem.angleTooltip),
                null,
                null,
                null,
                null,
                null,
                new ColorParameter(Color.FromArgb(58, 207, 224), LanguageItem.zone1),
                new ColorParameter(Color.FromArgb(117, 215, 106), LanguageItem.zone2),
                new ColorParameter(Color.FromArgb(55, 160, 44), LanguageItem.zone3),
                new ColorParameter(Color.FromArgb(179, 120, 32), LanguageItem.zone4),
                new ColorParameter(Color.FromArgb(247, 247, 247), LanguageItem.zone5));
        }

        /// <summary>
        /// Makes a clone of the Filter
        /// </summary>
        /// <returns>The IFilter of the cloned object</returns>
        public override IFilter Clone()
        {
            return Clone(new ReliefMap());
        }

        /// <summary>
        /// Gets the total number of parameter options available
        /// </summary>
        /// <returns>An Integer value</returns>
        public override Int32 GetParamCount()
        {
            // Preset count used with SetParam; indexes 0 to 19 are expected.
            return 20;
        }

        /// <summary>
        /// Sets the given paramter mode
        /// </summary>
        /// <param name="index">The index value to set</param>
        public override void SetParam(Int32 index)
        {
            // Presets give Int1 values 12, 24, … 240, all inside the 0–255 range declared in Init.
            info.Int1 = 12 + 12 * index;
        }

        /// <summary>
        /// Gets the Text for the given language and selected paramter
        /// </summary>
        /// <param name="language">The index value of the Language</param>
        /// <param name="index">The selected value</param>
        /// <returns>A String</returns>
        public override String GetParamName(Int32 language, Int32 index)
        {
            // SetParam is called for its side effect, so asking for a label also changes the
            // current Int1.
            this.SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>
        /// Kernel width; with 3 the mask offset in Apply is 1, matching the 3×3 kernel built in
        /// UpdateAngle.
        /// </summary>
        private Int32 size = 3;
        /// <summary>
        /// Angle the current kernel was built for; Apply compares it with info.Int3 to decide on a
        /// rebuild.
        /// </summary>
        private Int32 angle = 0;

        /// <summary>
        /// New Instance of the Filter
        /// </summary>
        public ReliefMap()
        {
            Init();
        }

        /// <summary>
        /// Updates the Angle Matrix of the Kernel
        /// </summary>
        public void UpdateAngle()
        {
            angle = info.Int3;

            if (kernel != null) kernel = null;
            kernel = new double[3, 3];
            // Degrees to radians. Each outer cell takes the cosine of the angle offset by a
            // multiple of 45°, so cells on one side weigh positive and those opposite weigh
            // negative.
            double nor = (double)angle * 2 * Math.PI / 360.0;
            double step = Math.PI / 4;
            kernel[0, 0] = Math.Cos(nor +         step);
            kernel[0, 1] = Math.Cos(nor + 2.0 *   step);
            kernel[0, 2] = Math.Cos(nor + 3.1 *   step); ;
            // Example at 0°: the left cell [1,0] is cos 0 = 1, the right cell [1,2] is cos 180° =
            // −1, and the cells above and below are cos ±90° = 0, giving a left-minus-right
            // gradient.
            kernel[1, 0] = Math.Cos(nor);
            // A zero center weight means only the neighbours contribute.
            kernel[1, 1] = 0;
            kernel[1, 2] = Math.Cos(nor + 4.0 *   step);
            kernel[2, 0] = Math.Cos(nor -         step);
            kernel[2, 1] = Math.Cos(nor - 2.0 *   step);
            kernel[2, 2] = Math.Cos(nor - 3.1 *   step);
        }

        /// <summary>
        /// Kernel matrix
        /// </summary>
        public double[,] kernel;

        /// <summary>
        /// Applies the Filter
        /// </summary>
        /// <param name="srcImg">The source bitmap</param>
        /// <returns>The altered bitmap</returns>
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            // Rebuilds only on first use or after Int3 changes.
            if (kernel == null || angle != info.Int3) UpdateAngle();
            angle = info.Int3;

            Bitmap image = new GaussianBlur(info.Int2).Apply(srcImg);
            // Posterizes the blurred copy in place; this banded copy drives both the slope and the
            // zone choice.
            new Posterize(info.Int1).Apply(ref image);
            int width = srcImg.Width;
            int height = srcImg.Height;

            // The output starts as a clone of the source and has its bytes overwritten pixel by
            // pixel.
            Bitmap temp = (Bitmap)srcImg.Clone();
            BitmapData inData = Utility.LockBits(temp, width, height);
            BitmapData orgData = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // Row padding skipped after each row; it is taken from the posterized copy's stride
            // and applied to both pointers.
            int scanline = orgData.Stride - width * 4;
            int orgLine = orgData.Stride;  // line size

            Int32 mask = (size >> 1);
            Int32 i, j, k, y, x, val;
            Double matrixSum;

            byte* org = (byte*)orgData.Scan0.ToPointer();
            byte* inBytes = (byte*)inData.Scan0.ToPointer();
            byte* src;

            for (Int32 my = 0; my < height; ++my)
            {
                for (Int32 mx = 0; mx < width; ++mx, org += 4, inBytes += 4)
                {
                    // for each kernel pixel
                    matrixSum = 0;
                    // for each kernel row
                    for (i = 0; i < size; i++)
                    {
                        // y and x are neighbour offsets from −1 to 1. An offset that would leave
                        // the image is moved one step inward, so at an edge the pixel itself is
                        // read instead.
                        y = i - mask;
                        // check borders
                        k = my + y;
                        if (k < 0) y++;
                        if (k > height - 1) y--;

                        for (j = 0; j < size; j++)
                        {
                            x = j - mask;
                            // check borders
                            k = mx + x;
                            if (k < 0) x++;
                            if (k > width - 1) x--;

                            // Addresses the neighbour by row stride and 4 bytes per pixel; bytes
                            // are stored B, G, R, A, so src[2] is red.
                            src = org + (y * orgLine) + (x * 4);
                            // Intensity is 0..1, so each term is at most the kernel weight times
                            // 255.
                            matrixSum += kernel[i, j] * 255.0 * GetIntensity(src[2], src[1], src[0]);
                        }
                    }
                    // Shifts the sum so zero slope maps to mid-grey 128, then clamps it to a byte.
                    val = (Int32)matrixSum;
                    val += 128;
                    if (val > 255) val = 255;
                    if (val < 0) val = 0;
                    // black color keeps its value
                    if (val != 128 || org[2] >= 50)
                    {
                        inBytes[2] = (byte)val;
                    }

                    // Luma of the posterized pixel with weights summing to 10000, so it ranges
                    // from 0 to 2,550,000; e.g. a luma of 120 gives 1,200,000, the boundary
                    // between zones 3 and 4.
                    Int32 outputColor = 2125 * org[2] + 7154 * org[1] + 721 * org[0];
                    // Only pure black falls in zone 1. Zone 2 covers luma below 50, zone 3 below
                    // 120, zone 4 below 185, and zone 5 up to 255.
                    if (outputColor < 1)
                    {
                        // Each channel is the zone color times val/128. A flat area shows the zone
                        // color itself, while a slope at val 192 turns a red of 100 into 150,
                        // capped at 255.
                        inBytes[2] = (byte)Math.Min(255, val * info.Color1.R / 128);
                        inBytes[1] = (byte)Math.Min(255, val * info.Color1.G / 128);
                        inBytes[0] = (byte)Math.Min(255, val * info.Color1.B / 128);
                    }
                    else if (outputColor < 500000)
                    {
                        inBytes[2] = (byte)Math.Min(255, val * info.Color2.R / 128);
                        inBytes[1] = (byte)Math.Min(255, val * info.Color2.G / 128);
                        inBytes[0] = (byte)Math.Min(255, val * info.Color2.B / 128);
                    }
                    else if (outputColor < 1200000)
                    {
                        inBytes[2] = (byte)Math.Min(255, val * info.Color3.R / 128);
                        inBytes[1] = (byte)Math.Min(255, val * info.Color3.G / 128);
                        inBytes[0] = (byte)Math.Min(255, val * info.Color3.B / 128);
                    }
                    else if (outputColor < 1850000)
                    {
                        inBytes[2] = (byte)Math.Min(255, val * info.Color4.R / 128);
                        inBytes[1] = (byte)Math.Min(255, val * info.Color4.G / 128);
                        inBytes[0] = (byte)Math.Min(255, val * info.Color4.B / 128);
                    }
                    else if (outputColor < 2560000)
                    {
                        inBytes[2] = (byte)Math.Min(255, val * info.Color5.R / 128);
                        inBytes[1] = (byte)Math.Min(255, val * info.Color5.G / 128);
                        inBytes[0] = (byte)Math.Min(255, val * info.Color5.B / 128);
                    }
                    else
                    {
                        inBytes[2] = (byte)val;
                        inBytes[1] = (byte)val;
                        inBytes[0] = (byte)val;
                    }
                }
                org += scanline;
                inBytes += scanline;
            }

            Utility.UnlockBits(temp, inData);
            image.UnlockBits(orgData);
            // The blurred copy is no longer needed once its bits are unlocked; temp carries the
            // result.
            Utility.DisposeImage(ref image);

            // temp is passed to ApplyBrush together with the untouched source.
            return (ApplyBrush(srcImg, temp));
        }

        /// <summary>
        /// BT.601 luma weights, divided by 255 to give a 0..1 brightness.
        /// </summary>
        private double GetIntensity(Byte R, Byte G, Byte B)
        {
            // converting to greyscale value
            return (0.114 * B + 0.587 * G + 0.299 * R) / 255.0;
        }
    }
}
