/*
 * Folds the image like an accordion. The width is split into panes, and each column is shifted
 * down by a linear ramp that alternates direction between neighbouring panes, on a canvas taller
 * by the maximum shift. Optional shading scales each pane's colour along a ramp from 0.5 to 1.
 * Unless the transparent setting is on, the result is then composited onto the Color1 background.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    public class Fold : Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.Fold;
            // Apply reads Int1 as the pane count, Int2 as the shift in percent of height, Bool1 as
            // transparency, Bool2 as shading and Color1 as the background.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Count, 4, 0, 100, LanguageItem.pixels, ""), new IntParameter(LanguageItem.Size, 10, 0, 100, LanguageItem.percents, "%"), new BoolParameter(LanguageItem.Transparent, false, LanguageItem.Transparency), new BoolParameter(LanguageItem.Shading, true, LanguageItem.DrawFrame), new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackgroundColorHint), null);
        }

        public override void RandomValues()
        {
            // Only these four settings are randomized here.
            info.Int1 = Utility.Rand(rand, 1, 25);
            info.Int2 = Utility.Rand(rand, 1, 25);
            info.Bool2 = Utility.Rand(rand, 4) != 0;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Fold());
        }

        public override int GetParamCount()
        {
            return 12;
        }

        public override void SetParam(int index)
        {
            // Index 0 to 11 gives 4 to 15 panes at a fixed 10% shift.
            info.Int1 = 4 + index;
            info.Int2 = 10;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Fold"/> class.
        /// </summary>
        public Fold()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Fold"/> class.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <param name="size">The size.</param>
        /// <param name="transparent">if set to <c>true</c> [transparent].</param>
        public Fold(int count, int size, bool transparent)
        {
            Init();

            info.Int1 = count;
            info.Int2 = size;
            info.Bool1 = transparent;
        }
        #endregion

        #region Methods
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // Returning early also avoids dividing the width by a zero count.
            if (info.Int1 == 0 || info.Int2 == 0) return (Bitmap)srcImg.Clone();

            int width = srcImg.Width;
            int height = srcImg.Height;

            double shift = (double)height * (double)info.Int2 / 100;
            // Example: width 800 and Int1 4 give pane 200; height 400 and Int2 10 give shift 40.
            // Max keeps pane at least 1 when the count exceeds the width.
            int pane = Math.Max(1, width / info.Int1);

            // The source is drawn at the top, leaving shift rows of room below for the downward
            // displacement.
            Bitmap temp = RenleZa.MyImage.NewImage(srcImg, width, height + (int)shift);

            Graphics g = Graphics.FromImage(temp);
            g.DrawImage(srcImg, new Rectangle(0, 0, width, height),
                0, 0, width, height, GraphicsUnit.Pixel);
            g.Dispose();
            g = null;

            height = temp.Height;

            double[,,] offset = new double[width, height, 2];

            Bitmap destImg;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    offset[x, y, 0] = x;
                    int dx = x % pane;

                    // Odd panes read from y minus a shift rising from 0 to nearly shift across the
                    // pane; even panes fall from shift to near 0. Example with pane 200 and shift
                    // 40: x = 199 shifts about 0.2 and x = 200 shifts 0, and x = 399 shifts about
                    // 39.8 and x = 400 shifts 40, so neighbouring panes meet without a jump.
                    if ((x / pane) % 2 == 1)
                    {
                        offset[x, y, 1] = y - dx * shift / pane;
                    }
                    else
                    {
                        offset[x, y, 1] = y - (pane - dx) * shift / pane;
                    }
                }
            }

            destImg = RenleZa.Deform.OffsetFilterAntiAlias(temp, offset, true);
            RenleZa.Utility.DisposeImage(ref temp);

            if (info.Bool2)
            {
                BitmapData data = RenleZa.Utility.LockBits(destImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int k = data.Stride - width * 4;

                byte* p = (byte*)data.Scan0.ToPointer();

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, p += 4)
                    {
                        int dx = x % pane;
                        double v = 0;

                        // Even panes brighten from left to right and odd panes darken; only the
                        // colour channels are changed, not alpha.
                        if ((x / pane) % 2 == 0)
                        {
                            v = (double)dx / pane;
                        }
                        else
                        {
                            v = (double)(pane - dx) / pane;
                        }

                        // Maps v into 0.5 to 1. Example: dx 50 in an even pane of 200 gives 0.25,
                        // then 0.625.
                        v = (1 + v) / 2;
                        p[2] = (byte)(v * p[2]);
                        p[1] = (byte)(v * p[1]);
                        p[0] = (byte)(v * p[0]);
                    }

                    p += k;
                }

                RenleZa.Utility.UnlockBits(destImg, data);
            }

            if (!info.Bool1)
            {
                // The new image is sized like destImg, so the tall canvas is kept and only the
                // background fill is added.
                temp = RenleZa.MyImage.NewImage(destImg, info.Color1);

                g = Graphics.FromImage(temp);
                g.DrawImage(destImg, new Rectangle(0, 0, temp.Width, temp.Height),
                    0, 0, destImg.Width, destImg.Height, GraphicsUnit.Pixel);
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
