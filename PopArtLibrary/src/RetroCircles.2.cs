/*
 * Paints a grid of square cells in two colors, each cell split into parts with an antialiased
 * circle on top, then passes the drawing and the source to ApplyBrush. Cell size is the source
 * width divided by the number of circles per row. List1 chooses whether cells alternate by row or
 * as a checkerboard, and how the squares underneath are split. Squares are drawn in a first pass
 * without smoothing and circles in a second pass with it, so the circles lie over all the squares.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class RetroCircles : Filter
	{
		public override void Init()
		{
			effectType = EffectType.RetroCircles;
			info.Initialize(effectType, false, true, true,
				new IntParameter[] { new IntParameter(LanguageItem.Components, 10, 1, 100, LanguageItem.NumberOfComponents, "") },
				new BoolParameter[]{null, new BoolParameter(LanguageItem.ApplyBackground, true, LanguageItem.DrawColorBehindCircles)},
				new ColorParameter[] {new ColorParameter(Color.FromArgb(183, 216, 75), LanguageItem.Color1), new ColorParameter(Color.FromArgb(32, 32, 32), LanguageItem.Color2)},
				new ListParameter[] { new ListParameter(LanguageItem.Style1, 0, 0, 3, LanguageItem.StyleOptions, "") }
			);
		}
		
		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 2, 11);
			info.Bool1 = Utility.Rand(rand, 100) > 90;
			info.Bool2 = Utility.Rand(rand, 100) > 25;
			RandomColors();
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new RetroCircles());
		}

		public override int GetParamCount() { return 24; }
		
		public override int GetParamMainIndex() { return 4; }
		
		public override void SetParam(int index)
		{
			// Preset i draws 1 + i circles per row, so the 24 presets cover 1 to 24.
			info.Int1 = 1 + index;
			info.Bool1 = false;
			info.Bool2 = true;
			RandomColors();
		}
		
		public RetroCircles() { Init(); }
		
		public override void RandomColors()
		{
			// Makes Color1 dark and Color2 light or the reverse, so the two colors always
			// contrast.
			if (Utility.Rand(rand, 100) > 50)
			{
				info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
				info.Color2 = ColorSpace.PMS.GetLightColor(rand);
			}
			else
			{
				info.Color1 = ColorSpace.PMS.GetLightColor(rand);
				info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
			}
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			int numberOfCirclesOnRow = info.Int1;
			// Example: width 1000 with 10 per row gives 100 px cells and 50 px half squares; a
			// height of 750 gives 7 full rows. Max(1, ...) keeps these sizes positive for tiny
			// images.
			int circleSizePixels = Math.Max(1, srcWidth / numberOfCirclesOnRow);
			int squareSize = Math.Max(1, circleSizePixels / 2);
			int numberOfRows = Math.Max(1, srcHeight / circleSizePixels);
			Bitmap result;
			// With Bool2 the canvas is trimmed to whole cells (1000x700 in the example) and filled
			// with Color1; otherwise it keeps the source size. The loops run over the source size,
			// so cells past a trimmed edge are cut off by the canvas.
			if (info.Bool2)
			{
				result = MyImage.NewImage(srcImg, numberOfCirclesOnRow * circleSizePixels, numberOfRows * circleSizePixels, info.Color1);
			}
			else
			{
				result = MyImage.NewImage(srcImg, info.Color1);
			}
			Graphics g = Graphics.FromImage(result);
			g.SmoothingMode = SmoothingMode.None;
			SolidBrush brushA = new SolidBrush(info.Color1);
			SolidBrush brushB = new SolidBrush(info.Color2);
			for (int x = 0; x * circleSizePixels < srcWidth; x++)
			{
				for (int y = 0; y * circleSizePixels < srcHeight; y++)
				{
					// Style 0 alternates whole rows, with even rows as A cells; the other styles
					// use a checkerboard by x + y.
					if ((info.List1 == 0 && y % 2 == 0) || (info.List1 != 0 && (x + y) % 2 == 0))
					{
						// A cells are filled with Color2, then get Color1 on the left half in
						// styles 0 and 3, or on the top-left and bottom-right quarters in style 2;
						// in style 1 they stay plain Color2. The +1 covers a pixel lost when the
						// cell size is odd.
						g.FillRectangle(brushB, x * circleSizePixels, y * circleSizePixels, circleSizePixels, circleSizePixels);
						if (info.List1 == 0 || info.List1 == 3)
						{
							g.FillRectangle(brushA, x * circleSizePixels, y * circleSizePixels, squareSize, circleSizePixels);
						}
						else if (info.List1 == 2)
						{
							g.FillRectangle(brushA, x * circleSizePixels, y * circleSizePixels, squareSize, squareSize);
							g.FillRectangle(brushA, x * circleSizePixels + squareSize, y * circleSizePixels + squareSize, squareSize + 1, squareSize + 1);
						}
					}
					else
					{
						// B cells keep the Color1 background and get Color2 in the same shapes.
						if (info.List1 == 0 || info.List1 == 3)
						{
							g.FillRectangle(brushB, x * circleSizePixels, y * circleSizePixels, squareSize, circleSizePixels);
						}
						else if (info.List1 == 2)
						{
							g.FillRectangle(brushB, x * circleSizePixels, y * circleSizePixels, squareSize, squareSize);
							g.FillRectangle(brushB, x * circleSizePixels + squareSize, y * circleSizePixels + squareSize, squareSize + 1, squareSize + 1);
						}
					}
				}
			}
			// Each circle takes the color opposite its cell's base fill; in style 0 its left half
			// is repainted through a clip in the other color, so each half of the circle contrasts
			// with the half square behind it.
			g.SmoothingMode = SmoothingMode.AntiAlias;
			for (int x = 0; x * circleSizePixels < srcWidth; x++)
			{
				for (int y = 0; y * circleSizePixels < srcHeight; y++)
				{
					if ((info.List1 == 0 && y % 2 == 0) || (info.List1 != 0 && (x + y) % 2 == 0))
					{
						g.FillEllipse(brushA, x * circleSizePixels, y * circleSizePixels, circleSizePixels, circleSizePixels);
						if (info.List1 == 0)
						{
							g.Clip = new Region(new Rectangle(x * circleSizePixels, y * circleSizePixels, squareSize, circleSizePixels));
							g.FillEllipse(brushB, x * circleSizePixels, y * circleSizePixels, circleSizePixels, circleSizePixels);
							// The clip is reset each time so the next circle is drawn unclipped.
							g.ResetClip();
						}
					}
					else
					{
						g.FillEllipse(brushB, x * circleSizePixels, y * circleSizePixels, circleSizePixels, circleSizePixels);
						if (info.List1 == 0)
						{
							g.Clip = new Region(new Rectangle(x * circleSizePixels, y * circleSizePixels, squareSize, circleSizePixels));
							g.FillEllipse(brushA, x * circleSizePixels, y * circleSizePixels, circleSizePixels, circleSizePixels);
							g.ResetClip();
						}
					}
				}
			}
			brushA.Dispose();
			brushA = null;
			brushB.Dispose();
			brushB = null;
			g.Dispose();
			g = null;
			// The brushes and Graphics are released before the finished pattern goes to ApplyBrush
			// together with the source.
			return ApplyBrush(srcImg, result);
		}
	}
}
