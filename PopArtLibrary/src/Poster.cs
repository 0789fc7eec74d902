using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Warhol poster: the luminance is cut into equal bands and each band gets a fixed colour,
    /// black, red and white for BasicWarhol.FILTER_CHE, black, red, yellow and white for the
    /// others. The bands are centred on the level 64 + 8 * contrast, so contrast 8 centres them
    /// on 128 and a higher contrast darkens the result.
    /// </summary>
    public class Poster : Filter
    {
        private int filter;
        private int contrast;

        public override void Init()
        {
            effectType = EffectType.Posterize;
            info.Initialize(effectType, true, false, true);
        }

        public override IFilter Clone()
        {
            return info.Clone(new Poster(filter, contrast));
        }

        public Poster(int filter, int contrast)
        {
            this.filter = filter;
            this.contrast = contrast;
            Init();
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            Color[] colors = filter == BasicWarhol.FILTER_CHE
                ? new Color[] { Color.FromArgb(0, 0, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 255) }
                : new Color[] { Color.FromArgb(0, 0, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 0), Color.FromArgb(255, 255, 255) };
            int n = colors.Length;
            int centre = 64 + 8 * contrast;

            Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
            int width = dstImg.Width;
            int height = dstImg.Height;
            BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                byte* p = (byte*)data.Scan0 + y * data.Stride;
                for (int x = 0; x < width; x++, p += 4)
                {
                    int lum = (299 * p[2] + 587 * p[1] + 114 * p[0]) / 1000;
                    int band = Math.Min(n - 1, Math.Max(0, (int)Math.Floor((lum - centre) * n / 256.0 + n / 2.0)));
                    p[2] = colors[band].R;
                    p[1] = colors[band].G;
                    p[0] = colors[band].B;
                }
            }
            dstImg.UnlockBits(data);
            return dstImg;
        }
    }
}
