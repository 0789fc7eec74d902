/*
 * Bends the source with BendImage, optionally places it on a padded canvas over a blurred drop
 * shadow, and then warps the result with CornerPin at fixed corner points before handing it to
 * ApplyBrush. The sign of Int1 picks the bend direction and its magnitude sets the bend amount;
 * zero skips bending. Bool2 adds the shadow, and Bool1 and Color1 are passed on to the helper
 * filters. SetParam provides 20 presets: ten positive and ten negative strengths.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PopArtLibrary
{
    public class Photobend : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Photobend;
            info.Initialize(effectType, /*swap=*/false, false, true,
                new IntParameter(LanguageItem.STRENGTH, 12, -20, 20, LanguageItem.PIXEL, ""),
                new BoolParameter(LanguageItem.Transparent, false, LanguageItem.Transparency),
                new BoolParameter(LanguageItem.SHADOW, true, LanguageItem.TOOLTIP_SHADOW),
                new ColorParameter(LanguageItem.BACKGROUND, ColorSpace.PMS.RandomColor(rand, false), LanguageItem.TOOLTIP_BACKGROUND), null);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Photobend());
        }

        /// <summary>
        /// A translucent black brush, alpha 64 out of 255, used to paint the shadow before
        /// blurring.
        /// </summary>
        SolidBrush brush = new SolidBrush(Color.FromArgb(64, 0, 0, 0));

        public Photobend() { Init(); }
        public override int GetParamCount()
        {
            return 10 * 2;
        }

        public override void SetParam(int index)
        {
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);

            if (index < 10) // 垂直
            {
                // Presets 0-9 give strengths 2 to 20 in steps of 2. Presets 10-19 give -2 to -20,
                // so index 10 maps to -2 and index 19 to -20.
                info.Int1 = 2 + 2 * index;
            }
            else // 水平
            {
                info.Int1 = 18 - 2 * index;
            }

        }

        public override string GetParamName(int language, int index)
        {
            // SetParam runs here, so asking for a name also changes Int1 and picks a new random
            // Color1.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap tempImg, shadowImg;

            if (info.Int1 == 0)
            {
                tempImg = (Bitmap)srcImg.Clone();
            }
            else
            {
                // The bend amount is 21 minus the magnitude, so strength 12 or -12 gives 9 and
                // strength 20 gives 1. Negative values bend Down and positive values bend Right.
                BendImage filter = new BendImage(
                    info.Int1 < 0 ? 21 + info.Int1 : 21 - info.Int1,
                    info.Int1 < 0 ? DirectionType.Down : DirectionType.Right);
                // BendImage's Bool1 is set for either transparency or shadow, so the area around
                // the bend does not hide the shadow.
                filter.info.Bool1 = info.Bool1 || info.Bool2;
                filter.info.Color1 = info.Color1;
                tempImg = filter.Apply(srcImg);
            }

            if (info.Bool2)
            {
                int p = 10;
                // The shadow canvas adds 10 px on each side. A 400x300 image gives 420x320, and
                // the shadow rectangle then spans x 14-406 and y 160-311, in the lower half,
                // before the blur.
                int w = tempImg.Width + 2 * p;
                int h = tempImg.Height + 2 * p;
                shadowImg = MyImage.NewImage(tempImg, w, h);
                System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(shadowImg);
                graph.FillRectangle(brush, p + 4, h / 2, w - 2 * p - 8, h / 2 - p + 1);
                graph.Dispose();
                graph = null;
                new GaussianBlur(20).Apply(ref shadowImg);

                w = tempImg.Width;
                h = tempImg.Height;
                graph = System.Drawing.Graphics.FromImage(shadowImg);
                // The bent image goes on top of the blurred shadow at the padding offset. After
                // that the intermediate image is no longer needed.
                graph.DrawImage(tempImg, new Rectangle(p, p, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
                graph.Dispose();
                graph = null;

                Utility.DisposeImage(ref tempImg);
            }
            else
            {
                // Without a shadow both names refer to one bitmap, so the single dispose after
                // CornerPin releases it once.
                shadowImg = tempImg;
            }

            CornerPin filter2 = new CornerPin();
            filter2.SetPointF(0, 35 * 100, 10 * 100);
            filter2.SetPointF(1, 90 * 100, 25 * 100);
            filter2.SetPointF(2, 5 * 100, 75 * 100);
            filter2.SetPointF(3, 95 * 100, 95 * 100);
            filter2.info.Bool1 = info.Bool1;
            filter2.info.Color1 = info.Color1;
            Bitmap temp = filter2.Apply(shadowImg);
            Utility.DisposeImage(ref shadowImg);

            return ApplyBrush(srcImg, temp);
        } // public override Bitmap Apply(Bitmap srcImg)

    } // class Photobend

} // namespace PopArtLibrary
