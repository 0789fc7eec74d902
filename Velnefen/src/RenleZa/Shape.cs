/*
 * Draws a grid of repeated shapes as an image filter and keeps its settings as one line of text.
 * Draw fills an optional background, lays out cells from Count and the rectangle's width, and asks
 * GetShapePath for each cell's outline, which ShapeProvider builds either from a preset shape or
 * by fitting a clip-art path. GetBrush supplies solid or gradient brushes scaled by the shared
 * opacity, while scale, set by ScaleFilter, only changes the border pen. Save and Open write and
 * read the same '|'-separated field order, and the copy constructor relies on that order to
 * duplicate a Shape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace RenleZa
{
	/// <summary>
	/// A pattern of shapes in a grid: Count shapes across, square cells, each shape Width and
	/// Height percent of its cell, turned by Angle. Shapes alternate Color1 and Color2 (or the
	/// gradients 1 and 2) over a Color3 background (or gradient 3). With Shift every second row
	/// moves half a cell; with FillOut the grid runs on past the edges. With ClipArt the shape is
	/// clip-art item ClipArtIndex.
	/// </summary>
	public class Shape : Filter
	{
		public ShapeType shapeType = ShapeType.Star5_1;
		/// <summary>
		/// Shapes per row; Draw treats values below 1 as 1 and derives the cell size and the row
		/// count from it.
		/// </summary>
		public int Count = 5;
		/// <summary>
		/// Width and Height are percentages of the cell, so 80 leaves a 10 % margin on each side of
		/// the shape.
		/// </summary>
		public int Width = 80;
		public int Height = 80;
		/// <summary>
		/// Degrees, handed to ShapeProvider with each cell's shape.
		/// </summary>
		public int Angle;
		public float BorderWidth = 2;
		public Color BorderColor = Color.Black;
		public Color GapColor = Color.White;
		public bool Background = true;
		public bool Border;
		public bool Fill = true;
		public bool FillOut;
		public bool Shift;
		public bool Outline;
		public bool D3Effect;
		public bool Shadow;
		public bool Curve;
		public bool Antialias = true;
		public bool FlipX;
		public bool FlipY;
		public bool ClipArt;
		public int ClipArtIndex;
		public bool UseGradient1;
		public bool UseGradient2;
		public bool UseGradient3;
		public MCGradient mcGradient1 = new MCGradient();
		public MCGradient mcGradient2 = new MCGradient();
		public MCGradient mcGradient3 = new MCGradient();
		public BrushPen brushPen = new BrushPen(Color.Black, Color.White, 1f, false);
		/// <summary>
		/// Not part of Save; the copy constructor shares the same list.
		/// </summary>
		public List<ClipArtItem> clipArtItems;
		/// <summary>
		/// Multiplier from ScaleFilter; it only widens or narrows the border pen, which never drops
		/// below 1 pixel.
		/// </summary>
		private float scale = 1;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false, new ColorParameter(Color.FromArgb(255, 0, 0)), new ColorParameter(Color.FromArgb(255, 255, 0)), new ColorParameter(Color.White), new ColorParameter(Color.Black), new ColorParameter(Color.White));
		}

		public Shape()
		{
			effectType = EffectType.Shape;
			Init();
		}

		public Shape(EffectType effectType)
		{
			// Init builds the FilterInfo from effectType, so effectType is set before Init is
			// called.
			this.effectType = effectType;
			Init();
			// Ellipse1 and Ellipse2 reuse this filter with the ellipse as the preset shape.
			if (effectType == EffectType.Ellipse1 || effectType == EffectType.Ellipse2)
				shapeType = ShapeType.Ellipse;
		}

		public Shape(EffectType effectType, string data) : this(effectType)
		{
			Open(data);
		}

		public Shape(EffectType effectType, List<ClipArtItem> clipArtItems) : this(effectType)
		{
			this.clipArtItems = clipArtItems;
			// Clip art is switched on only when a non-empty list is supplied.
			ClipArt = clipArtItems != null && clipArtItems.Count > 0;
		}

		public Shape(Shape shape) : this(shape.effectType)
		{
			clipArtItems = shape.clipArtItems;
			// Save/Open copies every saved setting, gradients included, into this object's own
			// MCGradient instances; brushPen and scale are not in the saved text, so they are
			// copied separately.
			Open(shape.Save());
			brushPen = new BrushPen(shape.brushPen);
			scale = shape.scale;
		}

		public override IFilter Clone()
		{
			return new Shape(this);
		}

		public ShapeType Type
		{
			get { return shapeType; }
			set { shapeType = value; }
		}

		public int Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		public override void ScaleFilter(float aScale, int par1)
		{
			// aScale is a percentage and calls multiply: two calls with 50 leave scale at 0.25
			// until ScaleBack.
			scale *= aScale / 100;
		}

		public override void ScaleBack()
		{
			scale = 1;
		}

		private Color WithOpacity(Color c)
		{
			// opacity is a percent of the colour's own alpha: alpha 255 at opacity 50 gives 127
			// after integer division.
			return Color.FromArgb(c.A * opacity / 100, c);
		}

		private Brush GetBrush(int index, RectangleF rect)
		{
			// Index 1 and 2 pick the first two colours or gradients; any other index means the
			// background, number 3.
			MCGradient g = index == 1 ? mcGradient1 : index == 2 ? mcGradient2 : mcGradient3;
			bool use = index == 1 ? UseGradient1 : index == 2 ? UseGradient2 : UseGradient3;
			if (use)
			{
				// The gradient spans rect, which Draw passes as the whole drawing area, so it runs
				// across the pattern rather than inside each cell; the caller disposes the brush.
				g.Opacity = opacity;
				return g.GetGradientBrush(rect);
			}
			return new SolidBrush(WithOpacity(index == 1 ? Color1 : index == 2 ? Color2 : Color3));
		}

		/// <summary>
		/// The outline of one shape in the cell rectangle.
		/// </summary>
		public GraphicsPath GetShapePath(RectangleF cell)
		{
			// Example: a 100 x 100 cell with Width 80 and Height 60 gives an 80 x 60 box offset
			// 10, 20 inside the cell.
			float w = cell.Width * Width / 100f, h = cell.Height * Height / 100f;
			RectangleF r = new RectangleF(cell.X + (cell.Width - w) / 2, cell.Y + (cell.Height - h) / 2, w, h);
			GraphicsPath gp;
			// ClipArtIndex is clamped into the list, so an index past the end uses the last item.
			if (ClipArt && clipArtItems != null && clipArtItems.Count > 0)
				gp = ShapeProvider.GetGraphicsPath(clipArtItems[Math.Max(0, Math.Min(clipArtItems.Count - 1, ClipArtIndex))].gp, r.X, r.Y, r.Width, r.Height, Angle, FlipX, FlipY);
			else
			{
				gp = ShapeProvider.GetGraphicsPath(shapeType, r, Angle, Curve);
				// Clip-art paths are mirrored by ShapeProvider itself; preset shapes are mirrored
				// here about the centre of their box, x becoming 2 * centre - x, so with centre 50
				// a point at 40 moves to 60.
				if (FlipX || FlipY)
				{
					using (Matrix m = new Matrix(FlipX ? -1 : 1, 0, 0, FlipY ? -1 : 1, FlipX ? 2 * (r.X + r.Width / 2) : 0, FlipY ? 2 * (r.Y + r.Height / 2) : 0))
						gp.Transform(m);
				}
			}
			return gp;
		}

		public void Draw(Graphics g, RectangleF rect)
		{
			// The state is saved so the clip and smoothing mode set here stay local; Restore at
			// the end undoes both.
			GraphicsState state = g.Save();
			g.SetClip(rect, CombineMode.Intersect);
			g.SmoothingMode = Antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
			if (Background)
			{
				using (Brush b = GetBrush(3, rect))
					g.FillRectangle(b, rect);
			}
			int count = Math.Max(1, Count);
			// Example: 500 x 350 with Count 5 gives 100-pixel cells, 4 rows (the ceiling of 3.5)
			// and top = -25, so the grid is centred vertically and the clip cuts the half rows at
			// top and bottom.
			float cell = rect.Width / count;
			int rows = Math.Max(1, (int)Math.Ceiling(rect.Height / cell));
			float top = rect.Y + (rect.Height - rows * cell) / 2;
			// FillOut adds one more row and column on every side so shapes cut by the edges still
			// show.
			int extra = FillOut ? 1 : 0;
			using (Brush b1 = GetBrush(1, rect), b2 = GetBrush(2, rect))
			using (Pen border = new Pen(WithOpacity(BorderColor), Math.Max(1, BorderWidth * scale)))
			using (SolidBrush shadow = new SolidBrush(Color.FromArgb(96 * opacity / 100, 0, 0, 0)))
			{
				for (int j = -extra; j < rows + extra; j++)
				{
					// C# gives a negative remainder for negative j (-1 % 2 is -1), so the extra
					// FillOut row above still counts as odd and the rows keep alternating.
					float shift = Shift && (j % 2 != 0) ? cell / 2 : 0;
					// A shifted row starts one cell further left so its half-cell offset leaves no
					// gap at the left edge.
					for (int i = -extra - (shift > 0 ? 1 : 0); i < count + extra; i++)
					{
						RectangleF r = new RectangleF(rect.X + i * cell + shift, top + j * cell, cell, cell);
						using (GraphicsPath gp = GetShapePath(r))
						{
							// GetShapePath returns null for an empty clip-art path; such cells are
							// skipped.
							if (gp == null) continue;
							// Shadow offset: a 100-pixel cell gives 4 pixels, never less than 1;
							// Shadow and D3Effect draw the same shadow, filled first so the shape
							// covers it.
							float d = Math.Max(1, cell / 25);
							if (Shadow || D3Effect)
							{
								using (Matrix m = new Matrix())
								using (GraphicsPath sp = (GraphicsPath)gp.Clone())
								{
									m.Translate(d, d);
									sp.Transform(m);
									g.FillPath(shadow, sp);
								}
							}
							if (Fill)
								g.FillPath(((i + j) % 2 == 0) ? b1 : b2, gp);
							if (Border)
								g.DrawPath(border, gp);
							if (Outline)
								g.DrawPath(brushPen.pen, gp);
						}
					}
				}
			}
			g.Restore(state);
		}

		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			Draw(g, layoutRectangle);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// The pattern covers the whole of the image MyImage.NewImage returns for srcImg,
			// including the background when Background is set.
			Bitmap dstImg = MyImage.NewImage(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
				Draw(g, new RectangleF(0, 0, dstImg.Width, dstImg.Height));
			return dstImg;
		}

		public override void RandomColors()
		{
			Color1 = ColorSpace.PMS.RandomColor(rand, true);
			Color2 = ColorSpace.PMS.RandomColor(rand, true);
			Color3 = ColorSpace.PMS.GetLightColor(rand);
			BorderColor = ColorSpace.PMS.GetDarkColor(rand);
		}

		/// <summary>
		/// Random shape, size and colours; width is the image width, which sets the number of
		/// shapes (cells of 20 to 200 pixels).
		/// </summary>
		public void RandomValues(int width)
		{
			ShapeType[] types = { ShapeType.Star5_1, ShapeType.Heart1, ShapeType.Hexagon, ShapeType.Ellipse, ShapeType.Cross1, ShapeType.Star8, ShapeType.Rhombus, ShapeType.Club, ShapeType.Spades, ShapeType.Kite };
			shapeType = types[rand.Next(types.Length)];
			// Example: width 1000 and a divisor of 125 give Count 8; the divisor runs from 20 to
			// 200.
			Count = Math.Max(1, width / (20 + rand.Next(181)));
			Width = Height = 50 + rand.Next(51);
			// One chance in four of a random angle; otherwise the shapes stay upright.
			Angle = rand.Next(4) == 0 ? rand.Next(360) : 0;
			Shift = rand.Next(2) == 0;
			Border = rand.Next(3) == 0;
			RandomColors();
		}

		public override void RandomValues()
		{
			RandomValues(500);
		}

		/// <summary>
		/// Built-in pattern number index: the same number always gives the same pattern.
		/// </summary>
		public override void OpenCSV(int index)
		{
			// A Random seeded with index makes the same number give the same pattern; the filter's
			// own generator is put back afterwards, so later random calls continue as before.
			Random r = new Random(index);
			Random keep = rand;
			rand = r;
			RandomValues(1000);
			rand = keep;
		}

		public override void Open(int index)
		{
			OpenCSV(index);
		}

		/// <summary>
		/// Settings separated by '|': type, count, width, height, angle, border width, the colours
		/// 1..3, border and gap colour, opacity, 13 switches and the clip-art index.
		/// </summary>
		public override string Save()
		{
			// BorderWidth uses the invariant culture so its decimal point reads back the same in
			// any locale; Open parses it the same way.
			CultureInfo ci = CultureInfo.InvariantCulture;
			// 32 fields; Open reads them in exactly this order and splits on every '|', so each
			// gradient text must stay a single field.
			return string.Join("|", new string[] {
				((int)shapeType).ToString(), Count.ToString(), Width.ToString(), Height.ToString(), Angle.ToString(), BorderWidth.ToString(ci),
				Color1.ToArgb().ToString(), Color2.ToArgb().ToString(), Color3.ToArgb().ToString(), BorderColor.ToArgb().ToString(), GapColor.ToArgb().ToString(), opacity.ToString(),
				Background.ToString(), Border.ToString(), Fill.ToString(), FillOut.ToString(), Shift.ToString(), Outline.ToString(), D3Effect.ToString(),
				Shadow.ToString(), Curve.ToString(), Antialias.ToString(), FlipX.ToString(), FlipY.ToString(), ClipArt.ToString(), ClipArtIndex.ToString(),
				UseGradient1.ToString(), UseGradient2.ToString(), UseGradient3.ToString(), mcGradient1.Save(), mcGradient2.Save(), mcGradient3.Save() });
		}

		public override void Open(string data)
		{
			// Missing fields or non-numbers raise the usual index or parse exceptions; nothing is
			// caught here.
			string[] s = data.Split('|');
			int k = 0;
			shapeType = (ShapeType)int.Parse(s[k++]);
			Count = int.Parse(s[k++]);
			Width = int.Parse(s[k++]);
			Height = int.Parse(s[k++]);
			Angle = int.Parse(s[k++]);
			BorderWidth = float.Parse(s[k++], CultureInfo.InvariantCulture);
			Color1 = Color.FromArgb(int.Parse(s[k++]));
			Color2 = Color.FromArgb(int.Parse(s[k++]));
			Color3 = Color.FromArgb(int.Parse(s[k++]));
			BorderColor = Color.FromArgb(int.Parse(s[k++]));
			GapColor = Color.FromArgb(int.Parse(s[k++]));
			opacity = int.Parse(s[k++]);
			// The first 12 switches go through the array; ClipArt, the 13th, is read right after
			// them.
			bool[] b = new bool[12];
			for (int i = 0; i < 12; i++)
				b[i] = bool.Parse(s[k++]);
			Background = b[0]; Border = b[1]; Fill = b[2]; FillOut = b[3]; Shift = b[4]; Outline = b[5];
			D3Effect = b[6]; Shadow = b[7]; Curve = b[8]; Antialias = b[9]; FlipX = b[10]; FlipY = b[11];
			ClipArt = bool.Parse(s[k++]);
			ClipArtIndex = int.Parse(s[k++]);
			UseGradient1 = bool.Parse(s[k++]);
			UseGradient2 = bool.Parse(s[k++]);
			UseGradient3 = bool.Parse(s[k++]);
			mcGradient1.Open(s[k++]);
			mcGradient2.Open(s[k++]);
			mcGradient3.Open(s[k++]);
		}

		public override void Dispose()
		{
			mcGradient1.Dispose();
			mcGradient2.Dispose();
			mcGradient3.Dispose();
		}
	}
}
