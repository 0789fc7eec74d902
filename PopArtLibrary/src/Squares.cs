/*
 * Adds a checkered border: the canvas is resized to a whole number of squares, and its margin is
 * filled with Color1. The picture is drawn inside, cropped to the inner grid. Alternate border
 * squares are then painted with Color2 so the pattern stays a checkerboard around the corners.
 * Int1 is the number of squares across, including both corner columns.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class Squares : Filter
    {
        #region New
        public override void Init()
        {
            effectType = EffectType.PixelArtFrame;
            info.Initialize(effectType, true,true,true,
                new IntParameter(LanguageItem.Size, 5, 3, 100, LanguageItem.Times, ""),
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                new ColorParameter(Color.Black, LanguageItem.LineColor),
                new ColorParameter(Color.White, LanguageItem.LineColor2),
                null,
                null,
                null);
        }
        public override void RandomValues()
        {
            info.RandomValues(rand);
            // Picks 3 to 10 squares across and a dark and light colour pair.
            info.Int1 = Utility.Rand(rand, 3, 10);
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override IFilter Clone()
        {
            return base.Clone(new Squares());
        }
        #endregion

        #region GetParam
        public override int GetParamCount()
        {
            return 20;
        }
        public override void SetParam(int index)
        {
            // Preset index to squares across: 3 + index, so the 20 presets span 3 to 22.
            info.Int1 = 3 + index;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextInt1(language, 1);
        }
        #endregion

        #region Constructors
        public Squares()
        {
            Init();
        }
        #endregion

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            // This is the number of inner squares across, excluding the two corner columns. The
            // Init minimum of 3 keeps it at least 1 for the division below.
            int width = info.Int1 - 2;
            // A square is no taller than the picture, so at least one row of squares fits down it.
            int squareWidth = System.Math.Max(1, System.Math.Min(srcImg.Width / width, srcImg.Height));
            // Rows of squares that fit down the picture. For example, 800x600 with Int1 10 gives
            // width 8, squareWidth 100 and squareHeight 6, on a 1000x800 canvas.
            int squareHeight = srcImg.Height / squareWidth;
            Bitmap desImg = MyImage.NewImage(srcImg, (width + 2) * squareWidth, (squareHeight + 2) * squareWidth);
            Graphics g = Graphics.FromImage(desImg);
            DrawFrame(g, info.Color1, desImg.Width, desImg.Height, squareWidth, squareWidth);
            // The picture is cropped, not scaled, to the inner grid. For example, an 805x650
            // picture with width 8 keeps only its top-left 800x600.
            g.DrawImage(srcImg,
                new Rectangle(squareWidth, squareWidth, desImg.Width - 2 * squareWidth, desImg.Height - 2 * squareWidth),
                0, 0, desImg.Width - 2 * squareWidth, desImg.Height - 2 * squareWidth, GraphicsUnit.Pixel);

            SolidBrush brush = new SolidBrush(info.Color2);
            for (int i = 0; i < width / 2 + 2; i++)
            {
                g.FillRectangle(brush, 2 * i * squareWidth, 0, squareWidth, squareWidth);

                if (squareHeight % 2 == 1) g.FillRectangle(brush, 2 * i * squareWidth, desImg.Height - squareWidth, squareWidth, squareWidth);
                else g.FillRectangle(brush, (2 * i + 1) * squareWidth, desImg.Height - squareWidth, squareWidth, squareWidth);
            }
            for (int i = 0; i < squareHeight / 2 + 2; i++)
            {
                g.FillRectangle(brush, 0, 2 * i * squareWidth, squareWidth, squareWidth);

                if (width % 2 == 1) g.FillRectangle(brush, desImg.Width - squareWidth, 2 * i * squareWidth, squareWidth, squareWidth);
                else g.FillRectangle(brush, desImg.Width - squareWidth, (2 * i + 1) * squareWidth, squareWidth, squareWidth);
            }

            brush.Dispose();
            brush = null;

            g.Dispose();
            g = null;

            return ApplyBrush(srcImg, desImg);
        }//Apply
        #endregion
    }
}
