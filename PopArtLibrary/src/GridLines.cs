/*
 * Draws a grid of straight lines, either onto a copy of a bitmap or directly onto a caller's
 * Graphics. Init declares the parameter slots that the other methods read through info: Int1 is
 * the line width, Int2 the spacing, Bool1 the edge-aligned layout switch, Bool2 and Bool3 the two
 * line directions, Color1 to Color4 two alternating colours per direction, and List1 the opacity.
 * RandomValues and SetParam fill these slots for random or preset looks. ScaleFilter and ScaleBack
 * resize width and spacing for a while, and Draw renders from whatever the slots hold.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
    public class GridLines : Filter
    {
        /// <summary>
        /// Width and spacing saved by ScaleFilter for ScaleBack to restore; both stay 0 until
        /// ScaleFilter has run once.
        /// </summary>
        private int orgSize = 0, orgWidth = 0;

        public override void Init()
        {
            effectType = EffectType.EtGridLines;
            info.Initialize(effectType, true, false, true,
              new IntParameter[] { 
				new IntParameter(LanguageItem.Width, 1, 1, 100, LanguageItem.WidthDescription, "px"),
				new IntParameter(LanguageItem.Size, 20, 1, 500, LanguageItem.SizeDescription, "px")},
              new BoolParameter[] { 
				new BoolParameter(LanguageItem.Vignetting, false, LanguageItem.VignettingDescription), 
				new BoolParameter(LanguageItem.DrawVertical, true, LanguageItem.DrawVerticalDescription),
				new BoolParameter(LanguageItem.DrawHorizontal, true, LanguageItem.DrawHorizontalDescription),
				new BoolParameter(LanguageItem.Uniform, false, LanguageItem.UniformDescription) },
              new ColorParameter[] { 
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Vertical),
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.VerticalAlt),
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Horizontal),
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.HorizontalAlt) },
              new ListParameter[] { 
				new ListParameter(LanguageItem.Opacity, 100, 0, 100, LanguageItem.OpacityDescription, "")}
            );
        }

        public override void RandomValues()
        {
            info.Int1 = Utility.Rand(rand, 1, 5);
            info.Int2 = Utility.Rand(rand, 2, 19);
            info.Bool1 = Utility.Rand(rand, 100) > 50;
            // Both directions start enabled and at most one is then switched off, so a random grid
            // always has at least one direction.
            info.Bool2 = info.Bool3 = true;
            if (Utility.Rand(rand, 100) > 75) info.Bool2 = false;
            else if (Utility.Rand(rand, 100) > 75) info.Bool3 = false;
            info.Bool4 = Utility.Rand(rand, 100) > 75;
            // With Bool4 set, all four colours share one random colour; otherwise each colour is
            // chosen on its own.
            if (info.Bool4)
                info.Color1 = info.Color2 = info.Color3 = info.Color4 = PMS.RandomColor(rand, false);
            else
            {
                info.Color1 = PMS.RandomColor(rand, false);
                info.Color2 = PMS.RandomColor(rand, false);
                info.Color3 = PMS.RandomColor(rand, false);
                info.Color4 = PMS.RandomColor(rand, false);
            }
        }

        public override IFilter Clone()
        {
            return new GridLines(this);
        }

        public override int GetParamCount()
        {
            return 60;
        }

        public override void SetParam(int index)
        {
            info.Int2 = 20;
            // Presets come in three bands of 20: both directions, Bool2 only, then Bool3 only. For
            // example, index 27 falls in the second band and gives Int1 = 1 + 7/5 = 2.
            if (index < 20)
            {
                info.Int1 = 1 + index / 5;
                info.Bool2 = true;
                info.Bool3 = true;
            }
            else if (index < 40)
            {
                info.Int1 = 1 + (index - 20) / 5;
                info.Bool2 = true;
                info.Bool3 = false;
            }
            else
            {
                info.Int1 = 1 + (index - 40) / 5;
                info.Bool2 = false;
                info.Bool3 = true;
            }
            // Colours are re-randomised on every call, so the same index can give different
            // colours.
            info.Color1 = PMS.RandomColor(rand, false);
            info.Color2 = PMS.RandomColor(rand, false);
            info.Color3 = PMS.RandomColor(rand, false);
            info.Color4 = PMS.RandomColor(rand, false);
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextInt12(language);
        }

        public override void ScaleFilter(float aScale, int par1)
        {
            // Call ScaleBack once after each ScaleFilter; a second ScaleFilter before it
            // overwrites the saved values with already scaled ones.
            orgWidth = info.Int1;
            orgSize = info.Int2;
            // aScale is a percentage and the result is never below 1. For example, width 3 at
            // aScale 50 gives 1.5, truncated to 1, and spacing 20 gives 10.
            info.Int1 = (int)Math.Max(1, info.Int1 * aScale / 100);
            info.Int2 = (int)Math.Max(1, info.Int2 * aScale / 100);
        }

        public override void ScaleBack()
        {
            info.Int2 = orgSize;
            info.Int1 = orgWidth;
        }

        public GridLines()
        {
            Init();
        }

        public GridLines(GridLines gridLines)
        {
            Init();
            // Init builds fresh slots first, then the source's Clone overload is given this
            // instance to fill.
            gridLines.Clone(this);
        }

        public GridLines(int width, Color color)
        {
            Init();
            // Width is at least 1 and spacing is three widths, with only Bool2 lines drawn and one
            // colour throughout.
            info.Int1 = Math.Max(1, width);
            info.Int2 = 3 * info.Int1;
            info.Bool1 = false;
            info.Bool2 = true;
            info.Bool3 = false;
            info.Color1 = info.Color2 = info.Color3 = info.Color4 = color;
        }

        /// <summary>
        /// Reads 100 when info is absent; the setter ignores values outside 0 to 100.
        /// </summary>
        public int Opacity { get { return info != null ? info.List1 : 100; } set { if (info != null && value >= 0 && value <= 100) info.List1 = value; } }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Drawing goes onto the clone so srcImg is left unchanged; rotation 0 makes Draw
            // choose HighSpeed smoothing.
            var clone = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(clone);
            Draw(g, new RectangleF(0, 0, clone.Width, clone.Height), null, 0);
            g.Dispose();
            g = null;
            return clone;
        }

        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            var fill = info.Bool1;
            int w = info.Int1, h = info.Int2;
            if (info.List1 == 0) return;
            // Opacity is applied by writing an alpha into the stored colours for this draw; the
            // block at the end resets them to alpha 255.
            if (info.List1 != 100)
            {
                info.Color1 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color1.R, info.Color1.G, info.Color1.B);
                info.Color2 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color2.R, info.Color2.G, info.Color2.B);
                info.Color3 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color3.R, info.Color3.G, info.Color3.B);
                info.Color4 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color4.R, info.Color4.G, info.Color4.B);
            }
            // Lines at multiples of 90 degrees stay axis-aligned, so antialiasing is used only for
            // other angles.
            g.SmoothingMode = (rotationAngle % 90 == 0) ? SmoothingMode.HighSpeed : SmoothingMode.AntiAlias;
            Pen myPen = new Pen(Color1, w);
            var x = (int)layoutRectangle.X;
            var y = (int)layoutRectangle.Y;
            var width = (int)layoutRectangle.Width;
            var height = (int)layoutRectangle.Height;
            int hw2 = w / 2;
            // With Bool1 set, counting starts at 0 and shifts by +hw2 so the first line's outer
            // edge sits on the rectangle edge. Without it, counting starts at 1 and shifts by -hw2
            // so each line ends at a multiple of the spacing.
            int start = fill ? 0 : 1;
            int ostart = fill ? hw2 : -hw2;
            int i = 0;
            //Horizontal
            if (info.Bool2)
            {
                int limit = height / h;
                // Take height 100, spacing 20, width 4 and Bool1 set: limit is 5 and lines fall at
                // offsets 2, 22, 42, 62 and 82. Offset 102 is skipped below, and the closing line
                // goes at 98.
                for (i = start; i < limit + 1; i++)
                {
                    // Comparing against start makes the first drawn line use the first colour of
                    // the pair in both layouts.
                    myPen.Color = i % 2 == start ? Color1 : Color2;
                    int d = i * h + ostart;
                    // Drops the last loop line when it would overlap or pass the closing edge line
                    // drawn after the loop.
                    if (i == limit && fill && height - d - hw2 < w) continue;
                    g.DrawLine(myPen, x, y + d, x + width, y + d);
                }
            }
            // The closing edge line of this direction. Its colour continues the alternation from
            // where the loop ended.
            if (fill && info.Bool2)
            {
                // i is limit + 1 here because continue still advances it. In the example above i
                // is 6, so the closing line takes Color1.
                myPen.Color = i % 2 == start ? Color1 : Color2;
                int d = height - ostart;
                g.DrawLine(myPen, x, y + d, x + width, y + d);
            }
            //Vertical
            if (info.Bool3)
            {
                // This pass works like the horizontal one, measured along width and coloured from
                // Color3 and Color4. i is reset, so the closing line below depends only on this
                // loop.
                int limit = width / h;
                for (i = start; i < limit + 1; i++)
                {
                    myPen.Color = i % 2 == start ? Color3 : Color4;
                    int d = i * h + ostart;
                    if (i == limit && fill && width - d - hw2 < w) continue;
                    g.DrawLine(myPen, x + d, y, x + d, y + height);
                }
            }
            if (fill && info.Bool3)
            {
                myPen.Color = i % 2 == start ? Color3 : Color4;
                int d = width - ostart;
                g.DrawLine(myPen, x + d, y, x + d, y + height);
            }
            myPen.Dispose();
            myPen = null;
            if (info.List1 != 100)
            {
                // Restoring alpha 255 rather than the earlier value treats the stored colours as
                // opaque between draws.
                info.Color1 = System.Drawing.Color.FromArgb(255, info.Color1.R, info.Color1.G, info.Color1.B);
                info.Color2 = System.Drawing.Color.FromArgb(255, info.Color2.R, info.Color2.G, info.Color2.B);
                info.Color3 = System.Drawing.Color.FromArgb(255, info.Color3.R, info.Color3.G, info.Color3.B);
                info.Color4 = System.Drawing.Color.FromArgb(255, info.Color4.R, info.Color4.G, info.Color4.B);
            }
        }
    }
}
