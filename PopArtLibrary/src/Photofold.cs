/*
 * Folds the source with Fold, optionally lays it over a blurred shadow, then warps it with
 * CornerPin at the same fixed corners as Photobend. Int1 and Int2 both go to Fold, and Int2 also
 * sets how far down the shadow starts. If either is zero, the source is copied and returned
 * without further work. Bool2 enables the shadow, while Bool1 and Color1 are passed to CornerPin.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class Photofold : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Photofold;
            info.Initialize(effectType, /*swap=*/false, false, true,
                new IntParameter(LanguageItem.FOLD, 4, 0, 100, LanguageItem.NORMALIZE, ""),
                new IntParameter(LanguageItem.SHADOW_PRECENTAGE, 10, 0, 100, LanguageItem.PERCENTAGE, "%"),
                new BoolParameter(LanguageItem.VERTICAL, false, LanguageItem.TOOLTIP_VERTICAL),
                new BoolParameter(LanguageItem.SHADOW, true, LanguageItem.TOOLTIP_SHADOW),
                new ColorParameter(LanguageItem.BACKGROUND, ColorSpace.PMS.RandomColor(rand, false), LanguageItem.TOOLTIP_BACKGROUND), null);
        }

        public override void RandomValues()
        {
            // Unlike the other filters this skips info.RandomValues, so Bool1 keeps its current
            // value.
            info.Int1 = Utility.Rand(rand, 1, 25);
            info.Int2 = Utility.Rand(rand, 1, 25);
            // The shadow is on unless the draw is 0.
            info.Bool2 = Utility.Rand(rand, 4) != 0;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Photofold());
        }

        public override int GetParamCount()
        {
            return 6 * 4;
        }

        public override void SetParam(int index)
        {
            // The 24 presets use fold counts 4 to 27 with the shadow percentage fixed at 10.
            info.Int1 = 4 + index;
            info.Int2 = 10;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
        }

        public override string GetParamName(int language, int index)
        {
            // Calling SetParam here means reading a name also changes the fold values and Color1.
            SetParam(index);
            return info.TextInt12(language);
        }

        SolidBrush brush = new SolidBrush(Color.FromArgb(64, 0, 0, 0));

        public Photofold() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            if (info.Int1 == 0 || info.Int2 == 0)
                return (Bitmap)srcImg.Clone();

            Fold filter = new Fold(info.Int1, info.Int2, true);
            Bitmap temp = filter.Apply(srcImg);

            Bitmap shadowImg;
            if (info.Bool2)
            {
                int p = 10;
                int w = temp.Width + 2 * p;
                int h = temp.Height + 2 * p;
                shadowImg = MyImage.NewImage(temp, w, h);
                System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(shadowImg);
                // The shadow starts Int2 percent of the canvas height below the padding. For
                // example, a 400x300 fold gives a 420x320 canvas and, with Int2=10, a rectangle at
                // (12, 42) of 396x270.
                graph.FillRectangle(brush, p + 2, p + h * info.Int2 / 100, w - 2 * p - 4, h * (100 - info.Int2) / 100 - 2 * p + 2);
                graph.Dispose();
                graph = null;
                new GaussianBlur(25).Apply(ref shadowImg);

                w = temp.Width;
                h = temp.Height;
                graph = System.Drawing.Graphics.FromImage(shadowImg);
                graph.DrawImage(temp, new Rectangle(p, p, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
                graph.Dispose();
                graph = null;

                // The folded image has been copied onto the shadow canvas, so it is released here.
                // In the no-shadow branch it lives on as shadowImg and is released after
                // CornerPin.
                Utility.DisposeImage(ref temp);
            }
            else
            {
                shadowImg = temp;
            }

            CornerPin filter2 = new CornerPin();
            filter2.SetPointF(0, 35 * 100, 10 * 100);
            filter2.SetPointF(1, 90 * 100, 25 * 100);
            filter2.SetPointF(2, 5 * 100, 75 * 100);
            filter2.SetPointF(3, 95 * 100, 95 * 100);
            filter2.info.Bool1 = info.Bool1;
            filter2.info.Color1 = info.Color1;
            Bitmap temp2 = filter2.Apply(shadowImg);
            Utility.DisposeImage(ref shadowImg);

            return ApplyBrush(srcImg, temp2);
        }

    } // class Photofold

} // namespace PopArtLibrary
