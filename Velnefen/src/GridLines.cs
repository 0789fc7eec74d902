/*
 * Draws a grid of straight lines over an image or into a given rectangle. Int1 is the line width,
 * Int2 the spacing, Bool1 puts lines on the outer edges, Bool2 and Bool3 switch horizontal and
 * vertical lines, and List1 is the opacity. Horizontal lines alternate Color1/Color2 and vertical
 * lines Color3/Color4. ScaleFilter saves width and spacing before shrinking them, and ScaleBack
 * restores them, so the two calls must be paired.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Summary description for GridLines.
	/// </summary>
	public class GridLines : Filter
	{
		int orgSize;
		int orgWidth;
		
		public override void Init()
		{
			effectType = EffectType.GridLines;	// 229;
			info = new FilterInfo(effectType,
				true, false, true, 
				new IntParameter(LanguageItem.Startwidth, 1, 1, 100, LanguageItem.StartwidthInfo, "px"),
				new IntParameter(LanguageItem.Widthofagap, 20, 1, 500, LanguageItem.AsmallIncreaseBestWidth, "px"),
				
				null, null, null, null, 
				
				new BoolParameter(LanguageItem.Frame, false, LanguageItem.AddaframeInfo),
				new BoolParameter(LanguageItem.HorizontalLines, true, LanguageItem.HorizontalLinesInfo),
				new BoolParameter(LanguageItem.VerticalLines, true, LanguageItem.VerticalLinesInfo),
				new BoolParameter(LanguageItem.OneColor, false, LanguageItem.OneColorInfo), 
				
				null, 
				
				new ColorParameter(Color.FromArgb(0,0,0), LanguageItem.Color1),
				new ColorParameter(Color.FromArgb(0,0,0), LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(0,0,0), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(0,0,0), LanguageItem.Color4),

				null, null,
				
				new ListParameter(LanguageItem.Opacity, 100, 0, 100, LanguageItem.OpacityInfo, ""),
				null,null
			);
		}

		/// <summary>
		/// Width is 1 to 5 and spacing 2 to 20. At most one direction is switched off, and each is
		/// dropped only with about 24% chance, so a grid always keeps lines in some direction.
		/// Bool4 gives all four colours the same value.
		/// </summary>
		public override void RandomValues()
		{
			info.Int1 = 1+rand.Next(5);
			info.Int2 = 2+rand.Next(19);
			info.Bool1 = rand.Next(100)>50;
			info.Bool2 = info.Bool3 = true;
			if (rand.Next(100)>75)
				info.Bool2 = false;
			else if (rand.Next(100)>75)
				info.Bool3 = false;
			info.Bool4 = rand.Next(100)>75;
			if (info.Bool4)
			{
				info.Color1 = info.Color2 = info.Color3 = info.Color4 = ColorSpace.PMS.RandomColor(rand);
			}
			else
			{
				info.Color1 = ColorSpace.PMS.RandomColor(rand);
				info.Color2 = ColorSpace.PMS.RandomColor(rand);
				info.Color3 = ColorSpace.PMS.RandomColor(rand);
				info.Color4 = ColorSpace.PMS.RandomColor(rand);
			}
				
		}

		public override IFilter Clone()
		{
			return new GridLines(this);
		}

		/// <summary>
		/// There are 60 presets in three groups of 20: both directions, horizontal only, and
		/// vertical only. Width is 1+(index%20)/5 and the gap is 20, so index 27 gives width 2 with
		/// horizontal lines only. Colours are random each time.
		/// </summary>
		public override int GetParamCount()
		{
			return 60;
		}
		public override void SetParam(int index)
		{	// header
			info.Int2 = 20;
			if (index < 20)
			{ 
				info.Int1 = 1+index/5;
				info.Bool2 = true;
				info.Bool3 = true;
			}
			else if (index < 40)
			{
				info.Int1 = 1+(index-20)/5;
				info.Bool2 = true;
				info.Bool3 = false;
			}
			else
			{
				info.Int1 = 1+(index-40)/5;
				info.Bool2 = false;
				info.Bool3 = true;
			}
			info.Color1 = ColorSpace.PMS.RandomColor(rand);
			info.Color2 = ColorSpace.PMS.RandomColor(rand);
			info.Color3 = ColorSpace.PMS.RandomColor(rand);
			info.Color4 = ColorSpace.PMS.RandomColor(rand);
		}

		public override string GetParamName(int language, int index)
		{	// header
			return info.Text12(language);
		}



		/// <summary>
		/// aScale is a percentage and the result is truncated but kept at least 1. At 50%, width 3
		/// becomes 1 and spacing 20 becomes 10.
		/// </summary>
		public override void ScaleFilter(float aScale, int par1)
		{
			orgWidth = info.Int1;
			orgSize = info.Int2;

			info.Int1 = (int)Math.Max(1, info.Int1 * aScale / 100);
			info.Int2 = (int)Math.Max(1, info.Int2 * aScale / 100);
		}
		public override void ScaleBack()
		{
			info.Int2 = orgSize;
			info.Int1 = orgWidth;
		}


		public GridLines(): base()
		{
			Init();
		}
		
		public GridLines(GridLines gridLines): base()
		{
			Init();
			gridLines.info.Clone(this);
		}
		
		public GridLines(string file): base()
		{
			Init();
			Open(file);
		}

		/// <summary>
		/// The spacing is three times the width, with horizontal lines only, no edge lines, and one
		/// colour for all four slots.
		/// </summary>
		public GridLines(int width, Color color): base()
		{
			Init();
			info.Int1 = Math.Max(1, width);
			info.Int2 = 3*info.Int1;
			info.Bool1 = false;
			info.Bool2 = true;
			info.Bool3 = false;
			info.Color1 = info.Color2 = info.Color3 = info.Color4 = color;
		}

		public int Opacity
		{
			get
			{
				if (info == null)
					return 100;
				else
					return info.List1;
			}
			// Values outside 0 to 100 are ignored, as is any value when info is null.
			set
			{
				if ((info != null) && (value >= 0) && (value <= 100))
					info.List1 = value;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap tImage = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(tImage);

			// The rotation is 0, so Draw turns smoothing off for this whole-image pass.
			Draw(g, new RectangleF(0, 0, tImage.Width, tImage.Height), null, 0);

			g.Dispose();
			g = null;
			return tImage;
		}
		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			bool OnOutside = info.Bool1;
			int lineWidth = info.Int1;
			int distance = info.Int2;

			// An opacity of 0 draws nothing. Any other value below 100 writes a reduced alpha into
			// the four info colours for the duration of the draw. At the end they are reset to
			// 255, so any alpha they held before is not kept.
			if (info.List1 == 0)
				return;
			if (info.List1 != 100)
			{
				info.Color1 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color1.R, info.Color1.G, info.Color1.B);
				info.Color2 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color2.R, info.Color2.G, info.Color2.B);
				info.Color3 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color3.R, info.Color3.G, info.Color3.B);
				info.Color4 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color4.R, info.Color4.G, info.Color4.B);
			}

			// Smoothingmode
			if ((rotationAngle % 90)==0)
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			else
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			Pen pen = new Pen(Color1, lineWidth);

			int x0 = (int)layoutRectangle.X;
			int y0 = (int)layoutRectangle.Y;
			int width = (int)layoutRectangle.Width;
			int height = (int)layoutRectangle.Height;

			// With edge lines, the loop starts at index 0 and shifts each line inward by half its
			// width, so the edge line stays inside. Without them, index 0 is skipped and lines
			// shift back by half a width.
			int extra = lineWidth/2;
			int black;
			if (OnOutside)
				black = 0;
			else
				black = 1;

			int correction;
			if (OnOutside)
				correction = extra;
			else correction = -extra;

			int i = 0;

			if (info.Bool2) // horizontal lijnen
			{
				// Take height 100, spacing 20, width 4 with edge lines: y runs 2, 22, ... 102. The
				// last one fails height-y-extra >= lineWidth and is skipped, and the closing line
				// below lands at 98 instead.
				int imax = height/distance;
				for (i = black; i < imax+1; i++)
				{
					pen.Color = (i%2 == black) ? Color1 : Color2;
					int y = i*distance+correction;
					if ((i != imax) || !OnOutside || (height-y-extra >= lineWidth))
						g.DrawLine(pen, x0, y0 + y, x0+width, y0 + y);
				}
			}
			if (OnOutside && info.Bool2)
			{	// EINDE deel
				// This uses i as left by the horizontal loop.
				pen.Color = (i%2 == black) ? Color1 : Color2;
				// The colour parity comes from i as the loop left it, which is imax+1.
				int y = height-correction;
				g.DrawLine(pen, x0, y0 +y, x0+width, y0 +y);
			}

			if (info.Bool3) // verticale lijnen
			{
				int jmax = width/distance;
				for (i = black; i < jmax+1; i++)
				{
					pen.Color = (i%2 == black) ? Color3 : Color4;
					// Here y holds the horizontal offset; the same edge and closing-line rules
					// apply across the width.
					int y = i*distance+correction;
					if ((i != jmax) || !OnOutside || (width-y-extra >= lineWidth))
						g.DrawLine(pen, x0 + y, y0, x0 + y, y0+height);
				}
			}

			if (OnOutside && info.Bool3)
			{	// EINDE deel
				pen.Color = (i%2 == black) ? Color3 : Color4;
				int y = width-correction;
				g.DrawLine(pen, x0 +y, y0, x0 +y, y0+height);
			}
			pen.Dispose();
			pen = null;

			if (info.List1 != 100)
			{
				info.Color1 = Color.FromArgb(255, info.Color1.R, info.Color1.G, info.Color1.B);
				info.Color2 = Color.FromArgb(255, info.Color2.R, info.Color2.G, info.Color2.B);
				info.Color3 = Color.FromArgb(255, info.Color3.R, info.Color3.G, info.Color3.B);
				info.Color4 = Color.FromArgb(255, info.Color4.R, info.Color4.G, info.Color4.B);
			}
		}

	} // end class GridLines
	
} // end namespace
