/*
 * Enlarges the canvas by Width (Int1) px on the left and right and by Height (Int2) px on the top
 * and bottom. It paints that margin with Color1 through DrawFrame and draws the picture unscaled
 * in the middle.
 */
using System.Drawing;

namespace PopArtLibrary
{
    public class OutsideFrame : Filter
    {
        #region New
        public override void Init()
        {
            effectType = EffectType.OutsideFrame;
            info.Initialize(effectType, true, true, true,
                new IntParameter(LanguageItem.Width, 10, 0, 1000, LanguageItem.Px, "px"),
                new IntParameter(LanguageItem.Height, 10, 0, 1000, LanguageItem.Pixels, "px"),
                null, null,
                new ColorParameter(LanguageItem.Color, Color.White, LanguageItem.FrameColor));
        }
        public override IFilter Clone()
        {
            return base.Clone(new OutsideFrame());
        }
        #endregion

        #region GetParam
        public override int GetParamCount()
        {
            return 12;
        }
        public override void SetParam(int index)
        {
            // Preset index to border size: both sides get 4 + 2 * index px, so index 11 gives 26
            // px. The colour is redrawn on every call.
            info.Int1 = 4 + 2 * index;
            info.Int2 = 4 + 2 * index;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }
        #endregion

        #region Construction
        public OutsideFrame()
        {
            Init();
        }

        public OutsideFrame(int width, int height, Color color)
        {
            Init();
            // These values are written after Init, so they override its 10 px defaults and white.
            info.Int1 = width;
            info.Int2 = height;
            info.Color1 = color;
        }
        #endregion

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = info.Int1;
            int height = info.Int2;
            // The picture is copied only when both margins are zero. A single zero still frames
            // the other pair of sides.
            if (width == 0 && height == 0) return (Bitmap)srcImg.Clone();
            // For example, a 640x480 picture with Width 10 and Height 20 becomes 660x520.
            Bitmap desImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * width, srcImg.Height + 2 * height);
            using (Graphics g = Graphics.FromImage(desImg))
            {
                DrawFrame(g, info.Color1, desImg.Width, desImg.Height, width, height);
                g.DrawImage(srcImg, width, height, srcImg.Width, srcImg.Height);
            }

            return ApplyBrush(srcImg, desImg);
        }
        #endregion
    }
}
