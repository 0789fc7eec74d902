/*
 * Holds up to 20 colour stops in parallel arrays, of which the first count are drawn. StopColors
 * folds each stop's opacity and the filter opacity into alpha. GetColorAt interpolates those
 * colours at one position, and GetColorBlend turns them into a GDI+ ColorBlend for
 * GetGradientBrush, which Draw uses to fill a rectangle. Apply either fills a new image through
 * Draw or, with ColorMap set, builds a 256-entry table from GetColorAt and recolours each pixel by
 * its BT.709 grey value. Save and Open write and read all 20 slots as '$'-separated text.
 * OpenCSV(int) loads presets through SetColors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;

namespace RenleZa
{
	/// <summary>
	/// A gradient of up to 20 colour stops, each with a position (0..1) and an opacity (0..100).
	/// Drawn linear at Angle, mirrored (bilinear, axial), radial or square around the centre
	/// (CenterX, CenterY in percent of the rectangle; Scale in percent of the half diagonal).
	/// As a colour map (the effect kinds and the fire and blueprint presets) Apply gives each
	/// pixel the gradient colour at its brightness; otherwise Apply fills the image.
	/// </summary>
	public class MCGradient : Filter
	{
		public const int MAX_COLORS = 20;
		/// <summary>
		/// colors, positions and opacities are always MAX_COLORS long; only the first count entries
		/// are drawn, but all of them are saved.
		/// </summary>
		private Color[] colors = new Color[MAX_COLORS];
		private float[] positions = new float[MAX_COLORS];
		private int[] opacities = new int[MAX_COLORS];
		/// <summary>
		/// count is kept within 2..20 by the Count setter and by Open.
		/// </summary>
		private int count = 2;
		public GradientType GradientType = GradientType.Linear;
		public int Angle;
		public int Scale = 100;
		public int Offset;
		public bool Reverse;
		public int CenterX = 50;
		public int CenterY = 50;
		public bool ColorMap;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false);
		}

		public MCGradient()
		{
			Init();
			for (int i = 0; i < MAX_COLORS; i++)
			{
				// Every slot gets a colour, alternating black and white, so raising Count later
				// never exposes an empty stop.
				colors[i] = i % 2 == 0 ? Color.Black : Color.White;
				opacities[i] = 100;
			}
			Count = 2;
		}

		public MCGradient(EffectType effectType) : this()
		{
			this.effectType = effectType;
			ColorMap = true;
			// Init runs again so info is rebuilt with the effect type just set.
			Init();
			// ColorGradient5pt loads preset 5 (five colours), ColorGradient7pt loads preset 6
			// (seven colours), and any other type loads preset 0.
			OpenCSV(effectType == EffectType.ColorGradient5pt ? 5 : effectType == EffectType.ColorGradient7pt ? 6 : 0);
		}

		public MCGradient(MCGradient mcGradient) : this()
		{
			effectType = mcGradient.effectType;
			Init();
			// The copy goes through a Save/Open round trip, so positions are rounded to 4
			// decimals. ColorMap is not in that text and is copied separately.
			Open(mcGradient.Save());
			ColorMap = mcGradient.ColorMap;
		}

		public MCGradient(string data) : this()
		{
			Open(data);
		}

		public override IFilter Clone()
		{
			return new MCGradient(this);
		}

		public int Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		/// <summary>
		/// Number of stops in use; setting it spreads the stops evenly from 0 to 1.
		/// </summary>
		public int Count
		{
			get { return count; }
			set
			{
				// For example, 1 becomes 2 with positions 0 and 1, and 5 gives 0, 0.25, 0.5, 0.75
				// and 1. Setting Count overwrites any positions made by SetPosition, so
				// SetPosition must come after it.
				count = Math.Max(2, Math.Min(MAX_COLORS, value));
				for (int i = 0; i < count; i++)
					positions[i] = (float)i / (count - 1);
			}
		}

		public void SetColor(int index, Color color)
		{
			colors[index] = color;
		}

		public Color GetColor(int index)
		{
			return colors[index];
		}

		public void SetPosition(int index, float position)
		{
			positions[index] = position;
		}

		/// <summary>
		/// The gradient colour at position t (0..1), mixed from the two stops around it.
		/// </summary>
		public Color GetColorAt(float t)
		{
			Color[] c = StopColors();
			if (Reverse) t = 1 - t;
			if (t <= positions[0]) return c[0];
			for (int i = 1; i < count; i++)
			{
				if (t <= positions[i])
				{
					float d = positions[i] - positions[i - 1];
					// Two stops at the same place give d = 0 and take the upper stop. With stops
					// at 0 and 0.5, black to white, t = 0.25 gives f = 0.5 and channel 127,
					// truncated from 127.5.
					float f = d <= 0 ? 1 : (t - positions[i - 1]) / d;
					return Color.FromArgb((int)(c[i - 1].A + (c[i].A - c[i - 1].A) * f), (int)(c[i - 1].R + (c[i].R - c[i - 1].R) * f),
						(int)(c[i - 1].G + (c[i].G - c[i - 1].G) * f), (int)(c[i - 1].B + (c[i].B - c[i - 1].B) * f));
				}
			}
			return c[count - 1];
		}

		private Color[] StopColors()
		{
			Color[] c = new Color[count];
			for (int i = 0; i < count; i++)
				c[i] = Color.FromArgb(opacities[i] * 255 / 100 * opacity / 100, colors[i]);
			return c;
		}

		private ColorBlend GetColorBlend(bool mirror, bool fromOutside)
		{
			// Mirroring walks the stops out and back; with count 3, k runs 0, 1, 2, 1, 0.
			int n = mirror ? 2 * count - 1 : count;
			ColorBlend cb = new ColorBlend(n);
			Color[] c = StopColors();
			for (int i = 0; i < n; i++)
			{
				int k = i < count ? i : 2 * count - 2 - i;
				float p = positions[k];
				if (Reverse) p = 1 - p;
				// Positions 0, 0.5 and 1 become 0, 0.25, 0.5, 0.75 and 1, with the first half
				// squeezed into 0..0.5 and reflected into 0.5..1.
				if (mirror) p = i < count ? p / 2 : 1 - p / 2;
				// A path gradient blend runs from the outline (0) to the centre (1), so flipping
				// puts stop 0 at the centre.
				if (fromOutside) p = 1 - p;
				cb.Colors[i] = c[k];
				cb.Positions[i] = Math.Max(0, Math.Min(1, p));
			}
			// ColorBlend needs rising positions from 0 to 1.
			if (fromOutside)
			{
				Array.Reverse(cb.Colors);
				Array.Reverse(cb.Positions);
			}
			// The ends are forced to 0 and 1, and the loop makes positions non-decreasing, so 0,
			// 0.6, 0.3, 1 becomes 0, 0.6, 0.6, 1.
			cb.Positions[0] = 0;
			cb.Positions[n - 1] = 1;
			for (int i = 1; i < n; i++)
				cb.Positions[i] = Math.Max(cb.Positions[i], cb.Positions[i - 1]);
			return cb;
		}

		public Brush GetGradientBrush(Rectangle rect)
		{
			return GetGradientBrush((RectangleF)rect);
		}

		public Brush GetGradientBrush(RectangleF rect)
		{
			// A width or height of at least 1 keeps the rectangle non-empty for the brush
			// constructors.
			rect = new RectangleF(rect.X, rect.Y, Math.Max(1, rect.Width), Math.Max(1, rect.Height));
			if (GradientType == GradientType.NONE)
				return new SolidBrush(StopColors()[0]);
			if (GradientType == GradientType.Radial || GradientType == GradientType.Square || GradientType == GradientType.Polygon)
			{
				PointF c = new PointF(rect.X + rect.Width * CenterX / 100f, rect.Y + rect.Height * CenterY / 100f);
				// r is the half diagonal scaled by Scale: a 300×400 rectangle has a half diagonal
				// of 250, so at Scale 100 and centred, the shape reaches the corners.
				float r = (float)MyMath.Pythagoras(rect.Width / 2f, rect.Height / 2f) * Math.Max(1, Scale) / 100f;
				GraphicsPath gp = new GraphicsPath();
				if (GradientType == GradientType.Radial) gp.AddEllipse(c.X - r, c.Y - r, 2 * r, 2 * r);
				else gp.AddRectangle(new RectangleF(c.X - r, c.Y - r, 2 * r, 2 * r));
				PathGradientBrush pb = new PathGradientBrush(gp);
				pb.CenterPoint = c;
				pb.InterpolationColors = GetColorBlend(false, true);
				return pb;
			}
			// The two colours given here are replaced by InterpolationColors on the next line.
			// TileFlipX repeats the blend mirrored beyond the brush rectangle.
			LinearGradientBrush lb = new LinearGradientBrush(rect, Color.Black, Color.White, Angle, true);
			lb.InterpolationColors = GetColorBlend(GradientType == GradientType.BiLinear || GradientType == GradientType.Axial, false);
			lb.WrapMode = WrapMode.TileFlipX;
			return lb;
		}

		public void Draw(Graphics g, RectangleF rect)
		{
			if (GradientType == GradientType.Radial || GradientType == GradientType.Square || GradientType == GradientType.Polygon)
			{
				// The path brush paints only inside its outline; the rest takes the last colour.
				using (SolidBrush outside = new SolidBrush(GetColorAt(1)))
					g.FillRectangle(outside, rect);
			}
			using (Brush brush = GetGradientBrush(rect))
				g.FillRectangle(brush, rect);
		}

		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			Draw(g, layoutRectangle);
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.NewImage(srcImg);
			if (!ColorMap)
			{
				using (Graphics g = Graphics.FromImage(dstImg))
					Draw(g, new RectangleF(0, 0, dstImg.Width, dstImg.Height));
				return dstImg;
			}
			Color[] map = new Color[256];
			for (int i = 0; i < 256; i++)
				map[i] = GetColorAt(i / 255f);
			int width = srcImg.Width, height = srcImg.Height;
			// Both bitmaps are locked as 32bpp ARGB, so each pixel is four bytes in the order B,
			// G, R, A.
			BitmapData sData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData dData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* s = (byte*)sData.Scan0.ToPointer() + y * sData.Stride;
				byte* d = (byte*)dData.Scan0.ToPointer() + y * dData.Stride;
				for (int x = 0; x < width; x++, s += 4, d += 4)
				{
					Color c = map[GrayscaleBT709.GetGrayscaleBT709(s[2], s[1], s[0])];
					d[2] = c.R;
					d[1] = c.G;
					d[0] = c.B;
					// The source alpha is scaled by the map alpha, so 255 and 128 give 128.
					d[3] = (byte)(s[3] * c.A / 255);
				}
			}
			srcImg.UnlockBits(sData);
			dstImg.UnlockBits(dData);
			return dstImg;
		}

		/* ------------------------------------------------------------------ */

		/// <summary>
		/// "r,g,b$" for the 20 stops, then type, count, angle, opacity, scale, offset, the 20
		/// positions, reverse, centre x and y and the 20 stop opacities, each closed by '$'.
		/// </summary>
		public override string Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Color c in colors)
				sb.Append(c.R).Append(',').Append(c.G).Append(',').Append(c.B).Append('$');
			sb.Append((int)GradientType).Append('$').Append(count).Append('$').Append(Angle).Append('$').Append(opacity).Append('$').Append(Scale).Append('$').Append(Offset).Append('$');
			foreach (float p in positions)
				sb.Append(p.ToString("0.0000", CultureInfo.InvariantCulture)).Append('$');
			sb.Append(Reverse).Append('$').Append(CenterX).Append('$').Append(CenterY).Append('$');
			foreach (int o in opacities)
				sb.Append(o).Append('$');
			return sb.ToString();
		}

		public override void Open(string data)
		{
			// The text must hold the full layout Save writes; k advances through the fields in
			// that order.
			string[] s = data.Split('$');
			int k = 0;
			for (int i = 0; i < MAX_COLORS; i++)
			{
				colors[i] = FilterIO.StringToColor(s[k++]);
			}
			GradientType = (GradientType)int.Parse(s[k++]);
			// count is clamped, but the saved positions are kept rather than re-spread.
			count = Math.Max(2, Math.Min(MAX_COLORS, int.Parse(s[k++])));
			Angle = int.Parse(s[k++]);
			opacity = int.Parse(s[k++]);
			Scale = int.Parse(s[k++]);
			Offset = int.Parse(s[k++]);
			for (int i = 0; i < MAX_COLORS; i++)
				positions[i] = float.Parse(s[k++], CultureInfo.InvariantCulture);
			Reverse = bool.Parse(s[k++]);
			CenterX = int.Parse(s[k++]);
			CenterY = int.Parse(s[k++]);
			for (int i = 0; i < MAX_COLORS; i++)
				opacities[i] = int.Parse(s[k++]);
		}

		public override void Open(int index)
		{
			OpenCSV(index);
		}

		public override void OpenCSV(string data)
		{
			Open(data);
		}

		/// <summary>
		/// One of the built-in gradients; the index wraps around.
		/// </summary>
		public override void OpenCSV(int index)
		{
			// The double modulo keeps negative indices in range, so -1 gives preset 6.
			switch (((index % 7) + 7) % 7)
			{
				case 0: SetColors(0, Color.FromArgb(120, 60, 10), Color.FromArgb(230, 160, 40), Color.FromArgb(255, 230, 150), Color.FromArgb(200, 130, 30)); break;
				case 1: SetColors(90, Color.FromArgb(60, 20, 0), Color.FromArgb(200, 100, 0), Color.FromArgb(255, 200, 90)); break;
				case 2: SetColors(0, Color.FromArgb(30, 30, 30), Color.FromArgb(180, 180, 180), Color.FromArgb(30, 30, 30)); break;
				case 3: SetColors(90, Color.FromArgb(110, 20, 20), Color.FromArgb(230, 60, 40), Color.FromArgb(250, 200, 120)); break;
				case 4: SilverGradient(); break;
				case 5: SetColors(0, Color.Red, Color.Yellow, Color.Lime, Color.Blue, Color.Magenta); break;
				default: SetColors(0, Color.Black, Color.Blue, Color.Cyan, Color.Lime, Color.Yellow, Color.Red, Color.White); break;
			}
		}

		private void SetColors(int angle, params Color[] stops)
		{
			GradientType = GradientType.Linear;
			Angle = angle;
			// Only the first stops.Length slots get new colours and full opacity; the later slots
			// keep their values.
			Count = stops.Length;
			for (int i = 0; i < stops.Length; i++)
			{
				colors[i] = stops[i];
				opacities[i] = 100;
			}
		}

		public void SilverGradient() { SetColors(90, Color.FromArgb(90, 90, 90), Color.FromArgb(235, 235, 235), Color.FromArgb(150, 150, 150), Color.FromArgb(245, 245, 245), Color.FromArgb(110, 110, 110)); }

		public void FireGradient()
		{
			SetColors(0, Color.Black, Color.FromArgb(128, 0, 0), Color.Red, Color.Orange, Color.Yellow, Color.White);
			ColorMap = true;
		}

		public void BlueGradient() { SetColors(90, Color.FromArgb(0, 60, 160), Color.FromArgb(90, 160, 255), Color.FromArgb(210, 235, 255)); }

		public void DarkBlueGradient() { SetColors(90, Color.FromArgb(0, 0, 40), Color.FromArgb(0, 30, 100), Color.FromArgb(20, 70, 160)); }

		/// <summary>
		/// Dark lines become white on the paper colour.
		/// </summary>
		public void BlueprintGradient(Color color)
		{
			// As a colour map, grey 0 maps to white and grey 255 maps to color.
			SetColors(0, Color.White, color);
			ColorMap = true;
		}

		public override void RandomColors()
		{
			for (int i = 0; i < count; i++)
				colors[i] = ColorSpace.PMS.RandomColor(rand, false);
		}

		public override void RandomValues()
		{
			// This gives 2 to 5 stops and a radial gradient about one time in three.
			Count = 2 + rand.Next(4);
			Angle = rand.Next(360);
			GradientType = rand.Next(3) == 0 ? GradientType.Radial : GradientType.Linear;
			RandomColors();
		}
	}
}
