/*
 * Applies an aged-photo look to a bitmap: each pixel becomes its BT.709 gray value darkened by
 * random noise, and, unless Grayscale is set, the blue channel is scaled down to give a warm tint.
 * Amount (0–100) drives both the noise range and the tint. Parameters round-trip through Save and
 * Open as one int and one bool, and Clone relies on that round trip. The preset API maps an index
 * to an Amount.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
    /// <summary>
    /// Old Photography effect
    /// </summary>
    public sealed class OldPhotography : Filter
    {
        #region Init
        public override void Init()
        {
            effectType = EffectType.OldPhotography;
            this.Amount = 20;
            this.Grayscale = false;
        }
        public override IFilter Clone()
        {
            var f = new OldPhotography();
            var s = Save();
            f.Open(s);
            return f;
        }
        public override void Open(string file)
        {
            // The saved string splits into the Amount first and the Grayscale flag second,
            // matching the order SaveInt1Bool1 writes them.
            var ids = filterIO.Split(file);
            this.Amount = int.Parse(ids[0]);
            this.Grayscale = bool.Parse(ids[1]);
        }
        public override string Save()
        {
            var a = new FilterIO();

            return a.SaveInt1Bool1(this.Amount, this.Grayscale);
        }
        public override int GetParamCount()
        {
            // Twenty presets, one per step of 5, so SetParam covers Amount 5 through 100.
            return 20;
        }
        public override void SetParam(int index)
        {
            // Index 0 gives 5 and index 19 gives 100.
            this.Amount = 5 * (index + 1);
        }
        public override string GetParamName(int language, int index)
        {
            // Calling SetParam here changes this filter's Amount as a side effect of building the
            // label.
            SetParam(index);
            return LP.Text(language, LanguageItem.Amount) + " = " + this.Amount.ToString();
        }
        public OldPhotography()
        {
            Init();
        }
        public OldPhotography(bool grayscale, int amount)
        {
            Init();
            this.Amount = amount;
            this.Grayscale = grayscale;
        }
        #endregion
        #region Private Members
        private int amount;
        private bool grayscale;
        #endregion
        #region Properties

        public bool Grayscale
        {
            get { return grayscale; }
            set { grayscale = value; }
        }
        public int Amount
        {
            get { return amount; }
            set
            {
                // Values outside 0–100 are silently ignored and the previous Amount stays.
                if (value >= 0 && value <= 100)
                {
                    amount = value;
                }
            }
        }
        #endregion  
        #region Apply
        /// <summary>
        /// This method is called when the effect is applied.
        /// </summary>
        unsafe public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            // destination image
            Bitmap dstImg = (Bitmap)srcImg.Clone();

            // lock images
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // Padding bytes at the end of each row, skipped after every row so the pointers start
            // the next row correctly.
            int scanline = srcData.Stride - width * 4;

            int g;
            int l = 0;
            // Holds one noise offset per column, so noise can repeat down a column and form
            // vertical streaks. Roughly half the columns get an initial value and the rest start
            // at 0.
            int[] ln = new int[width];
            int x;
            for (x = 0; x < width; ++x)
            {
                // Next(amount/3) minus amount/3 gives an offset from -amount/3 to -1, so noise
                // only darkens. For Amount 20 that is -6 to -1. If Amount is below 3, Next(0)
                // returns 0 and there is no noise.
                if (this.rand.Next(100) % 2 == 0)
                    ln[x] = this.rand.Next(this.amount / 3) - this.amount / 3;
            }

            byte* src, dst;
            int i, j;

            #region Init Pointer
            // Init Pointer
            IntPtr psrc = srcData.Scan0;
            src = (byte*)psrc.ToPointer();

            dst = (byte*)dstData.Scan0.ToPointer();
            #endregion
            // do filtering
            for (i = 0; i < height; ++i)
            {
                for (j = 0; j < width; ++j)
                {
                    // About half the time a fresh offset is drawn and stored for the column.
                    // Otherwise the column's stored offset is reused about half the time. In the
                    // remaining cases l keeps the previous pixel's value, even across a row
                    // boundary.
                    if (this.rand.Next(100) % 2 == 0)
                    {
                        l = this.rand.Next(this.amount / 3) - this.amount / 3;
                        ln[j] = l;
                    }
                    else
                    {
                        if (this.rand.Next(100) % 2 == 0)
                            l = ln[j];
                    }
                    if (this.grayscale)
                    {
                        // In 32bppArgb memory order, offset 2 is red, 1 is green and 0 is blue.
                        // Alpha is not written, so it keeps the cloned source value.
                        g = Math.Min(255, Math.Max(0, GrayscaleBT709.GetGrayscaleBT709(*(src + 2), *(src + 1), *src) + l));
                        *(dst + 2) = (byte)g;
                        *(dst + 1) = (byte)g;
                        *dst = (byte)g;
                    }
                    else
                    {
                        // The gray value is boosted by 1 + Amount/1000 (1.02 for Amount 20), the
                        // noise is added, and the result is clamped to 0–255.
                        g = (int)Math.Min(255.0, Math.Max(0.0, (1.0f + this.amount / 1000.0) * GrayscaleBT709.GetGrayscaleBT709(*(src + 2), *(src + 1), *src) + l));
                        *(dst + 2) = (byte)g;
                        *(dst + 1) = (byte)g;
                        *dst = (byte)((100 - this.amount / 3) * g / 100);
                    }
                    src += 4;
                    dst += 4;

                }
                src += scanline;
                dst += scanline;
            }

            // unlock images
            dstImg.UnlockBits(dstData);
            // Both bitmaps must be unlocked before they are handed on.
            srcImg.UnlockBits(srcData);

            return base.ApplyBrush(srcImg, dstImg);
        }
        #endregion
    }
}
