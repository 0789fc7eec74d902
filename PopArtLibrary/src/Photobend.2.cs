/*
 * Bends the image, optionally places it on a blurred drop shadow, and tilts the result with a
 * fixed four-corner perspective before passing it to ApplyBrush together with the source. Int1, in
 * the range -20 to 20, picks the bend strength and direction, and zero skips the bend. Bool1,
 * Bool2 and Color1 are passed on to the BendImage and CornerPin helpers, and SetParam redraws
 * Color1 at random for each entry.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Photobend : Filter
    {
        /// <summary>
        /// Black at alpha 64, used for the shadow rectangle before it is blurred.
        /// </summary>
        SolidBrush brush = new SolidBrush(Color.FromArgb(64, 0, 0, 0));

        public override void Init()
        {
            effectType = EffectType.Photobend;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.Effect_BEND, 12, -20, 20, LanguageItem.LP_BEND_AMOUNT, ""),
                new BoolParameter(LanguageItem.Option_NO_BG_COLOR, false, LanguageItem.LP_NO_BG_COLOR),
                new BoolParameter(LanguageItem.Effect_SHADOW, true, LanguageItem.LP_SHADOW),
                new ColorParameter(LanguageItem.Option_BACKGROUND_COLOR, ColorSpace.PMS.RandomColor(rand, false), LanguageItem.LP_TIP_BACKGROUND_COLOR), null);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Photobend());
        }

        public Photobend()
        {
            Init();
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Entries 0 to 9 give Int1 = 2, 4, up to 20; entries 10 to 19 give 18 - 2 * index, so -2
        /// down to -20. No index maps to 0, and every call also draws a new random Color1.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            if (index < 10)
            {
                info.Int1 = 2 + 2 * index;
            }
            else
            {
                info.Int1 = 18 + -2 * index;
            }
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap img;
            // A zero bend skips BendImage and works on a copy, so the later dispose of img or
            // dstImg never touches srcImg.
            if (info.Int1 == 0)
            {
                img = (Bitmap)srcImg.Clone();
            }
            else
            {
                // Strength maps inversely: Int1 = 12 gives 9 to the Right and Int1 = -12 gives 9
                // Down, so magnitudes 1 to 20 become 20 to 1.
                BendImage bendI = new BendImage(info.Int1 < 0 ? 21 + info.Int1 : 21 - info.Int1, info.Int1 < 0 ? DirectionType.Down : DirectionType.Right);
                bendI.info.Bool1 = info.Bool1 || info.Bool2;
                bendI.info.Color1 = info.Color1;
                img = bendI.Apply(srcImg);
            }

            Bitmap dstImg;
            if (info.Bool2)
            {
                // The canvas grows by 10 pixels on each side. The shadow rectangle covers roughly
                // the lower half from x = 14 to width - 14, is blurred with GaussianBlur(20), and
                // the bent image is then drawn at (10, 10) over it.
                int sep = 10;
                int width = img.Width + 2 * sep;
                int height = img.Height + 2 * sep;
                dstImg = MyImage.NewImage(img, width, height);
                Graphics g = Graphics.FromImage(dstImg);
                g.FillRectangle(brush, sep + 4, height / 2, width - 2 * sep - 8, height / 2 - sep + 1);
                g.Dispose();
                g = null;
                new GaussianBlur(20).Apply(ref dstImg);
                width = img.Width;
                height = img.Height;
                g = Graphics.FromImage(dstImg);
                g.DrawImage(img, new Rectangle(sep, sep, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref img);
            }
            else
            {
                dstImg = img;
            }

            // The four corner positions are constants, so every result gets the same tilt whatever
            // Int1 is.
            CornerPin perspective = new CornerPin();
            perspective.SetPointF(0, 3500, 1000);
            perspective.SetPointF(1, 9000, 2500);
            perspective.SetPointF(2, 500, 7500);
            perspective.SetPointF(3, 9500, 9500);
            perspective.info.Bool1 = info.Bool1;
            perspective.info.Color1 = info.Color1;
            Bitmap dstImg2 = perspective.Apply(dstImg);
            // The intermediate bitmap is released once perspective has produced a new one; srcImg
            // is kept because ApplyBrush still needs it.
            Utility.DisposeImage(ref dstImg);
            return ApplyBrush(srcImg, dstImg2);
        }
    }
}
