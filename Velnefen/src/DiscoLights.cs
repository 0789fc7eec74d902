/*
 * Turns the image into a grid of round lights. The source is split into square cells whose side is
 * Int1, and each cell's average color is taken; when Bool1 is set, that color is pushed to full
 * saturation. One disc per cell is then painted in that color on a canvas prepared with Color1.
 * Apply fills a per-cell color table from the locked source, unlocks it, draws the discs from the
 * table, and finally hands the source and the disc image to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;
using ColorSpace;

namespace Velnefen
{
    public class DiscoLights : Filter
    {
        public override void Init()
        {
            effectType = EffectType.DiscoLights;
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter(LanguageItem.DIMENSIONE, 20, 10, 100, LanguageItem.PIXEL, "px"),
                new BoolParameter(LanguageItem.COLORE_DELLAJOLLA, true, LanguageItem.MASSIMA_SATURAZIONE),
                null,
                new ColorParameter(LanguageItem.SFONDOCOLORATO, Color.Black, LanguageItem.SCELTA_DEL_COLORE),
                null
                );
        }
        public override void RandomValues()
        {
            // rand.Next(50) yields 0 to 49, so the random size is 1 to 50 pixels.
            info.Int1 = 1 + rand.Next(50);
            info.Color1 = PMS.GetDarkColor(rand);
        }

        public override IFilter Clone()
        {
            return info.Clone(new DiscoLights());
        }

        public DiscoLights()
        {
            Init();
        }
        public override int GetParamCount()
        {
            return 40;
        }
        public override int GetParamMainIndex()
        {
            return 0;
        }

        /// <summary>
        /// Indices 0–19 give sizes 10–29 with saturation on, and 20–39 give the same sizes with it
        /// off, matching the 40 presets of GetParamCount; for example, index 25 gives size 15,
        /// unsaturated. The background is always reset to black.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            {
                info.Int1 = 10 + index;
                info.Bool1 = true;
            }
            else
            {
                info.Int1 = 10 + index - 20;
                info.Bool1 = false;
            }
            info.Color1 = Color.Black;
        }

        public override string GetParamName(int language, int index)
        {
            // Naming a preset overwrites the current settings in info, because the text is built
            // from the values SetParam has just stored.
            SetParam(index);
            return info.TextIntBool(language, 1, 1);
        }

        // Apply filter to an Image
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            // lock bitmap data
            System.Drawing.Imaging.BitmapData bmSrc = srcImg.LockBits(
                new Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            int cube = info.Int1;

            // Counts round up so that a partial cell at the right or bottom edge still gets a
            // disc; for example, width 105 with cube 20 gives nx 6, with the last cell 5 pixels
            // wide.
            int nx = width / cube, ny = height / cube;
            if (width % cube > 0)
                nx++;
            if (height % cube > 0)
                ny++;

            byte[,,] tabrgb = new byte[nx, ny, 3];

            byte* src = (byte*)bmSrc.Scan0.ToPointer();

            for (int x = 0; x < nx; x++)
            {
                for (int y = 0; y < ny; y++)
                {
                    double r = 0;
                    double g = 0;
                    double b = 0;
                    int tot = 0;

                    // find rgb mean
                    for (int sy = 0; sy < cube; sy++)
                    {
                        for (int sx = 0; sx < cube; sx++)
                        {
                            // Skips the parts of edge cells that fall outside the image, so tot
                            // counts only real pixels and the mean is taken over them alone.
                            if (x * cube + sx < width && (y * cube + sy) < height)
                            {
                                byte* p = src + (y * cube + sy)*bmSrc.Stride + (x * cube + sx) * 4;

                                r += p[2];
                                g += p[1];
                                b += p[0];
                                tot++;
                            }
                        }
                    }

                    // set color
                    if (tot > 0)
                    {
                        RGB rgb = new RGB(Utility.Byte(r / tot), Utility.Byte(g / tot), Utility.Byte(b / tot));

                        if (info.Bool1)
                        {
                            HSL hsl = ColorSpaceConverter.RGB2HSL(rgb);
                            hsl.S = 1.0;
                            ColorSpaceConverter.HSL2RGB(hsl, rgb);
                        }

                        tabrgb[x, y, 0] = rgb.Red;
                        tabrgb[x, y, 1] = rgb.Green;
                        tabrgb[x, y, 2] = rgb.Blue;
                    }
                }
            }

            srcImg.UnlockBits(bmSrc);

            Bitmap mask = MyImage.NewImage(srcImg, info.Color1);

            Graphics gfx = Graphics.FromImage(mask);
            gfx.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush brush = new SolidBrush(info.Color1);

            // This is the inset between each disc and its cell edge, at least 1; for example, cube
            // 20 gives off 2 and a 16-pixel disc, leaving a 4-pixel gap between neighboring discs.
            int off = Math.Max(1, cube / 10);

            for (int x = 0; x < nx; x++)
            {
                for (int y = 0; y < ny; y++)
                {
                    brush.Color = Color.FromArgb(tabrgb[x, y, 0], tabrgb[x, y, 1], tabrgb[x, y, 2]);

                    gfx.FillEllipse(brush,
                        x * cube + off, y * cube + off, cube - 2 * off, cube - 2 * off);
                }
            }

            gfx.Dispose();
            gfx = null;

            return ApplyBrush(srcImg, mask);
        }
    }
}
