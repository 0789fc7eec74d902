/*
 * Draws Count (Int1) concentric bands, each Thickness (Int2) px wide, alternating Color1 and
 * Color2. When Bool1 is set, the bands are ellipses drawn over a copy of the picture. Otherwise
 * they are nested rectangles in a canvas enlarged by the total band depth, with the picture pasted
 * in the middle. Bool1 defaults to true only when the effect type is InsideCircles. The picture's
 * own pixels are always drawn unscaled.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class InsideCircles : Filter
    {
        #region Parameters
        public override void Init()
        {
            info.Initialize(effectType, true,true,true,
                new IntParameter(LanguageItem.Count, 8, 1, 100, LanguageItem.Times, ""),
                new IntParameter(LanguageItem.Thickness, 10, 1, 200, LanguageItem.Pixel, "px"),
                new BoolParameter(LanguageItem.Type, effectType == EffectType.InsideCircles, LanguageItem.Ellipse),
                null,
                new ColorParameter(Color.Black, LanguageItem.LineColor),
                new ColorParameter(Color.White, LanguageItem.LineColor2));
        }
        #endregion

        #region New
        public override void RandomValues()
        {
            // Random presets keep both count and thickness small. Color2 is drawn as a light
            // colour, so the two band colours contrast.
            info.Int1 = Utility.Rand(rand,4,7);//count
            info.Int2 = Utility.Rand(rand,2,39);//Width
            info.Color1 = ColorSpace.PMS.RandomColor(rand,false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override IFilter Clone()
        {
            return base.Clone(new InsideCircles(effectType));
        }
        #endregion

        #region GetParam
        public override int GetParamCount()
        {
            return 15;
        }
        public override void SetParam(int index)
        {
            // Preset index to band count and thickness: count is 4 + index, and thickness steps
            // down from 5 to 4 to 3 at indices 5 and 10. For example, index 12 gives 16 bands of 3
            // px. The colours are redrawn on every call, so the same index does not repeat its
            // colours.
            info.Int1 = 4 + index;
            if (index < 5) info.Int2 = 5; else if (index < 10) info.Int2 = 4; else info.Int2 = 3;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }
        #endregion

        #region Construction
        public InsideCircles(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        public InsideCircles(EffectType effectType, int count, int width, Color color1, Color color2)
        {
            this.effectType = effectType;
            Init();
            // These values are written after Init, so they replace the defaults Init just set.
            info.Int1 = count;
            info.Int2 = width;
            info.Color1 = color1;
            info.Color2 = color2;
        }
        #endregion

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            int count = info.Int1;
            int width = info.Int2;

            // A total band depth above 2000 px returns an unchanged copy. For example, 100 bands
            // of 21 px is 2100 px. A copy rather than srcImg is returned, so the caller always
            // owns a new bitmap.
            if (width * count > 2000) return (Bitmap)srcImg.Clone();

            Bitmap desImg = null;
            if (width == 0 || count == 0) return (Bitmap)srcImg.Clone();

            if (info.Bool1)
            {//ellipse
                desImg = (Bitmap)srcImg.Clone();
            }
            else
            {
                // The canvas grows by count * width on every side. For example, 8 bands of 10 px
                // on a 400x300 picture gives 560x460.
                desImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * count * width, srcImg.Height + 2 * count * width);
            }

            Graphics g = Graphics.FromImage(desImg);
			
            if (info.Bool1)
            {//ellipse

                Pen pen = new Pen(info.Color1, width);
				// The boxes are built around a centred square whose side is the image diagonal, so
				// left and top are negative. For 300x400 the diagonal is 500, left is -100 and top
				// is -50. The first ring, at value 5, is then a 490 px circle whose 10 px pen just
				// reaches the corners.
				double diag=MyMath.Pythagoras(desImg.Width,desImg.Height);
				int left=(int)(desImg.Width-diag)/2;
				int top=(int)(desImg.Height-diag)/2;
				
                // The same rings are drawn twice: first without smoothing, then with anti-aliasing
                // over the top. The second pass softens the edges of the solid first pass.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                for (int i = 0; i < count; i++)
                {
                    int value = i * width + width / 2;
                    pen.Color=i%2==0 ? info.Color1 : info.Color2;
                    // Each ring's box shrinks by 2 * width, so neighbouring rings touch without a
                    // gap.
                    g.DrawEllipse(pen, value + left, value + top, desImg.Width - 2 * (value+left), desImg.Height - 2 * (value+top));
                }

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                for (int i = 0; i < count; i++)
                {
                    int value = i * width + width / 2;
                    pen.Color=i%2==0 ? info.Color1 : info.Color2;
                    g.DrawEllipse(pen, value + left, value + top, desImg.Width - 2 * (value+left), desImg.Height - 2 * (value+top));
                }

                pen.Dispose();
                pen = null;
            }
            else
            {
                SolidBrush brush = new SolidBrush(info.Color1);

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                for (int i = 0; i < count; i++)
                {
                    // Each rectangle is inset by width from the one before and overlaps its
                    // centre. Only a band of width pixels of each colour stays visible.
                    int value = i * width;
                    brush.Color = i % 2 == 0 ? info.Color1 : info.Color2;
                    g.FillRectangle(brush, value, value, desImg.Width - 2 * value, desImg.Height - 2 * value);
                }

                // The innermost fill covers this centre rectangle. It is cleared before the source
                // is drawn there at its own size.
                Rectangle rect = new Rectangle(count * width, count * width, srcImg.Width, srcImg.Height);
                MyImage.Clear(desImg, rect);
                g.DrawImage(srcImg, rect);

                brush.Dispose();
                brush = null;
            }

            g.Dispose();
            g = null;

            return ApplyBrush(srcImg, desImg);
        }
        #endregion
    }
}
