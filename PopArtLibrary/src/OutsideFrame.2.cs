/*
 * Adds a frame around the image. It makes a canvas wider by 2*Int1 and taller by 2*Int2, paints
 * the frame in Color1 through DrawFrame, and draws the source unscaled inside it at the border
 * offset. The result is then combined with the source through ApplyBrush.
 */
using System.Drawing;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
    public class OutsideFrame : RenleZa.Filter
    {
        public OutsideFrame() { Init(); }

        public OutsideFrame(int width, int height, Color color)
        {
            Init();
            info.Int1 = width;
            info.Int2 = height;
            info.Color1 = color;
        }

        public override void Init()
        {
            this.effectType = EffectType.OutsideFrame;
            info.Initialize(this.effectType, true, true, true, new RenleZa.IntParameter(LanguageItem.frame_width, 10, 0, 1000, LanguageItem.px, "px"),
                new RenleZa.IntParameter(LanguageItem.frame_height, 10, 0, 1000, LanguageItem.px, "px"), null, null, new ColorParameter(LanguageItem.frame_color, Color.Black, LanguageItem.PurBlue), null);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new OutsideFrame());
        }

        public override int GetParamCount()
        {
            return 12;
        }

        public override void SetParam(int index)
        {
            // Over the 12 presets the border grows by 2 px per step, from 4 to 26. Each call also
            // draws a new random colour from rand, so the same index can give different colours.
            info.Int1 = 4 + 2 * index;
            info.Int2 = 4 + 2 * index;
            info.Color1 = PMS.RandomColor(rand, false);
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int borderWidth = info.Int1;
            int borderHeight = info.Int2;
            // When both borders are 0, a plain copy is returned and ApplyBrush is skipped. For
            // example, Int1 10 and Int2 20 on a 300x200 image give a 320x240 canvas.
            if (borderWidth == 0 && borderHeight == 0)
                return (Bitmap)srcImg.Clone();
            Bitmap bitmap = MyImage.NewImage(srcImg, srcImg.Width + 2 * borderWidth, srcImg.Height + 2 * borderHeight);
            Graphics g = Graphics.FromImage(bitmap);
            DrawFrame(g, info.Color1, bitmap.Width, bitmap.Height, borderWidth, borderHeight);
            // The source is drawn after the frame, so it covers the inner area and only the border
            // keeps the frame colour.
            g.DrawImage(srcImg, borderWidth, borderHeight, srcImg.Width, srcImg.Height);
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, bitmap);
        }
    }
}
