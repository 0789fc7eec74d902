using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace RenleZa
{
	/// <summary>
	/// A grid of shapes in several colours: TotCount cells along the shorter side, each cell one
	/// shape in a colour picked (by a stored seed, so a drawing repeats) from colours 1 to
	/// ColorCount-1; colour 0 is the background when Background is on.
	/// </summary>
	public class MCShape : Filter
	{
		public const int MAX_COLORS = 10;
		public ShapeType[] SHAPE_TYPE = { ShapeType.Ellipse, ShapeType.Rectangle, ShapeType.Star5_1, ShapeType.Heart1, ShapeType.Hexagon, ShapeType.Rhombus, ShapeType.TriangleTop, ShapeType.Cross1, ShapeType.Star8, ShapeType.Spiral };
		public ShapeType shapeType = ShapeType.Ellipse;
		private Color[] colors = new Color[MAX_COLORS];
		public int ColorCount = 4;
		public int TotCount = 18;
		public int Size = 90;
		public bool Background = true;
		public bool FillOut;
		private int seed;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false);
		}

		public MCShape()
		{
			effectType = EffectType.MCShape;
			Init();
			OpenCSV(0);
		}

		public MCShape(MCShape mcShape) : this()
		{
			Open(mcShape.Save());
			opacity = mcShape.opacity;
		}

		public override IFilter Clone()
		{
			return new MCShape(this);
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

		public void SetColor(int index, Color color)
		{
			colors[index] = color;
		}

		public void Draw(Graphics g, RectangleF rect)
		{
			Random r = new Random(seed);
			int n = Math.Max(1, TotCount);
			float cell = Math.Min(rect.Width, rect.Height) / n;
			int across = (int)Math.Ceiling(rect.Width / cell), down = (int)Math.Ceiling(rect.Height / cell);
			int extra = FillOut ? 1 : 0;
			GraphicsState state = g.Save();
			g.SetClip(rect, CombineMode.Intersect);
			if (Background)
			{
				using (SolidBrush b = new SolidBrush(Color.FromArgb(colors[0].A * opacity / 100, colors[0])))
					g.FillRectangle(b, rect);
			}
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				for (int j = -extra; j < down + extra; j++)
				{
					for (int i = -extra; i < across + extra; i++)
					{
						Color c = colors[ColorCount > 1 ? 1 + r.Next(Math.Min(MAX_COLORS, ColorCount) - 1) : 0];
						brush.Color = Color.FromArgb(c.A * opacity / 100, c);
						float s = cell * Size / 100;
						RectangleF sr = new RectangleF(rect.X + i * cell + (cell - s) / 2, rect.Y + j * cell + (cell - s) / 2, s, s);
						using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(shapeType, sr, 0, false))
							g.FillPath(brush, gp);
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
			Bitmap dstImg = MyImage.NewImage(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				Draw(g, new RectangleF(0, 0, dstImg.Width, dstImg.Height));
			}
			return dstImg;
		}

		public override void RandomColors()
		{
			for (int i = 0; i < MAX_COLORS; i++)
				colors[i] = ColorSpace.PMS.RandomColor(rand, true);
			seed = rand.Next();
		}

		/// <summary>
		/// Random colours and layout; with width (the image width) also the number of cells and
		/// with shape also a random shape.
		/// </summary>
		public void RandomValues(int width, bool shape)
		{
			TotCount = Math.Max(2, width / (20 + rand.Next(100)));
			RandomValues(shape);
		}

		public void RandomValues(bool shape)
		{
			if (shape)
				shapeType = SHAPE_TYPE[rand.Next(SHAPE_TYPE.Length)];
			ColorCount = 2 + rand.Next(MAX_COLORS - 1);
			RandomColors();
		}

		public override void RandomValues()
		{
			RandomValues(true);
		}

		/// <summary>
		/// Built-in pattern number index: the same number always gives the same pattern.
		/// </summary>
		public override void OpenCSV(int index)
		{
			Random keep = rand;
			rand = new Random(index);
			TotCount = 18;
			RandomValues(index > 0);
			rand = keep;
		}

		public override void Open(int index)
		{
			OpenCSV(index);
		}

		/// <summary>
		/// Type, colour count, cell count, size, background, fill-out and seed, then the ten
		/// colours, separated by '|'.
		/// </summary>
		public override string Save()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append((int)shapeType).Append('|').Append(ColorCount).Append('|').Append(TotCount).Append('|').Append(Size).Append('|')
				.Append(Background).Append('|').Append(FillOut).Append('|').Append(seed);
			foreach (Color c in colors)
				sb.Append('|').Append(c.ToArgb());
			return sb.ToString();
		}

		public override void Open(string data)
		{
			string[] s = data.Split('|');
			shapeType = (ShapeType)int.Parse(s[0]);
			ColorCount = int.Parse(s[1]);
			TotCount = int.Parse(s[2]);
			Size = int.Parse(s[3]);
			Background = bool.Parse(s[4]);
			FillOut = bool.Parse(s[5]);
			seed = int.Parse(s[6]);
			for (int i = 0; i < MAX_COLORS; i++)
				colors[i] = Color.FromArgb(int.Parse(s[7 + i]));
		}
	}
}
