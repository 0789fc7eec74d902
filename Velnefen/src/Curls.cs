/*
 * Splits the image into a grid of equal square tiles centred in the frame, twists each tile
 * separately with a Twist built from Int2, and pastes the tiles back onto a copy of the source.
 * The source and the tiled copy then go to ApplyBrush. Init defines the two int parameters, and
 * SetParam supplies the preset values.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
    public class Curls : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Curls;
            info = new FilterInfo(effectType, false, false,
                new IntParameter(LanguageItem.DESC_Count, 8, 1, 100, LanguageItem.Count, ""),
                new IntParameter(LanguageItem.DESC_Angle, 40, -100, 100, LanguageItem.Angle, ""));
        }

        public override IFilter Clone()
        {
            return info.Clone(new Curls());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Preset index 0..19 gives Int1 = 2..21, always with the angle fixed at 40.
            info.Int1 = 2 + index;
            info.Int2 = 40;
        }

        public override string GetParamName(int language, int index)
        {
            // Naming a preset goes through SetParam, so it also leaves this filter set to that
            // preset's values.
            SetParam(index);
            return info.Text12(language);
        }

        public Curls()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Twist twist = new Twist(info.Int2);
            int w = srcImg.Width;
            int h = srcImg.Height;
            // Int1 is the tile count along the longer side. If it exceeds that side, wn is kept at
            // 1.
            int wn = Math.Max(1, Math.Max(srcImg.Width, srcImg.Height) / info.Int1);
            // For an 810x600 image with Int1 = 8, wn = 101, wc = 810 / 101 = 8 and hc = 600 / 101
            // = 5.
            int wc = w / wn;
            int hc = h / wn;

            // These offsets split the leftover pixels evenly on both sides; in the 810x600 case x0
            // = (810 % 101) / 2 = 1 and y0 = (600 % 101) / 2 = 47.
            int x0 = w % wn / 2;
            int y0 = h % wn / 2;
            // Tiles are drawn onto a clone, so the leftover margins keep the source pixels.
            Bitmap img1 = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(img1);
            for (int i = 0; i < wc; i++)
            {
                for (int j = 0; j < hc; j++)
                {
                    Bitmap img2 = MyImage.NewImage(srcImg, wn, wn);
                    Graphics g2 = Graphics.FromImage(img2);
                    g2.DrawImage(srcImg, new Rectangle(0, 0, wn, wn), x0 + i * wn, y0 + j * wn, wn, wn, GraphicsUnit.Pixel);
                    g2.Dispose();
                    // The twist runs on the wn x wn tile alone, so each tile curls around its own
                    // centre and not the whole image's.
                    twist.Apply(ref img2);
                    g.DrawImage(img2, x0 + i * wn, y0 + j * wn);
                    Util.DisposeImage(ref img2);

                }
            }
            twist.Dispose();
            g.Dispose();

            return ApplyBrush(srcImg, img1);
        }
    }
}
