/*
 * Turns a text block into a GDI+ outline and paints it with its effects. GetGraphicsPath lays the
 * string out in the rectangle with the chosen font and style, mirrors it and bends it through
 * Warp. The rendering Draw then paints that path over an optional background in a fixed order:
 * glow, shadow or 3D extrusion, fill, outline and border. The smaller Draw clips to a shape and
 * hands over its bounds, and Apply draws on a copy of a bitmap. Every colour is faded by the
 * opacity percent, and sizes follow the scale that resizes multiply in and ScaleBack resets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Xml;
using Velnefen;

namespace RenleZa
{
	/// <summary>
	/// A text block: font, size (pixels) and style, alignment in the layout rectangle, fill in
	/// ForeColor, outline, border, background in BackColor, drop shadow, glow, 3D extrusion,
	/// mirror, vertical writing and a warp of the letters' outline.
	/// </summary>
	public class TextTool : Filter
	{
		/// <summary>
		/// Matched by exact family name, both for the installed symbol fonts and for the Dingbats
		/// test.
		/// </summary>
		private static readonly string[] dingbatNames = { "Wingdings", "Wingdings 2", "Wingdings 3", "Webdings", "Symbol", "ZapfDingbats", "Dingbats", "Marlett" };
		public string Text = "";
		public string FamilyName = "Arial";
		public int TextSize = 40;
		public bool Bold, Italic, Underline, Strikeout;
		public StringAlignment Alignment = StringAlignment.Center;
		public StringAlignment LineAlignment = StringAlignment.Center;
		public bool Outline, Border, Background, DropShadow, D3Effect, Vertical, FlipX, FlipY;
		public bool GlowEffect;
		public Color GlowColor = Color.White;
		public int GlowSize = 5;
		public WarpType WarpType = WarpType.None;
		public int WarpStrength = 50;
		public Color ForeColor = Color.Black;
		public Color BackColor = Color.White;
		public int Angle;
		/// <summary>
		/// Product of all resize factors since the last ScaleBack; it multiplies the text size,
		/// effect widths and glow widths.
		/// </summary>
		private float scale = 1;

		public override void Init()
		{
			effectType = EffectType.Text;
			info = new FilterInfo(effectType, false, false);
		}

		public TextTool()
		{
			Init();
		}

		public TextTool(Color foreColor, Color backColor, int angle, FontFamily[] privateFontFamilies) : this()
		{
			ForeColor = foreColor;
			BackColor = backColor;
			Angle = angle;
			this.privateFontFamilies = privateFontFamilies;
		}

		/// <summary>
		/// Chains through the four-argument constructor to this(), so Init runs first. The private
		/// font array is shared, not duplicated. A new field has to be added here and in SetXML, or
		/// Clone and saved documents lose it.
		/// </summary>
		public TextTool(TextTool t) : this(t.ForeColor, t.BackColor, t.Angle, t.privateFontFamilies)
		{
			Text = t.Text;
			FamilyName = t.FamilyName; TextSize = t.TextSize;
			Bold = t.Bold; Italic = t.Italic; Underline = t.Underline; Strikeout = t.Strikeout;
			Alignment = t.Alignment; LineAlignment = t.LineAlignment;
			Outline = t.Outline; Border = t.Border; Background = t.Background; DropShadow = t.DropShadow; D3Effect = t.D3Effect;
			Vertical = t.Vertical; FlipX = t.FlipX; FlipY = t.FlipY;
			GlowEffect = t.GlowEffect; GlowColor = t.GlowColor; GlowSize = t.GlowSize;
			WarpType = t.WarpType; WarpStrength = t.WarpStrength; opacity = t.opacity; scale = t.scale;
		}

		public override IFilter Clone()
		{
			return new TextTool(this);
		}

		/// <summary>
		/// Writes (save) or reads the text with its font, size, style, alignment, effects,
		/// colours and the scale of a resize.
		/// </summary>
		public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlElement)
		{
			// The same calls serve save and load; each last argument equals the field's initial
			// value.
			XML.SetString(save, xmlDoc, xmlElement, "Text", ref Text, "");
			XML.SetString(save, xmlDoc, xmlElement, "FamilyName", ref FamilyName, "Arial");
			XML.SetInt(save, xmlDoc, xmlElement, "TextSize", ref TextSize, 40);
			XML.SetBool(save, xmlDoc, xmlElement, "Bold", ref Bold, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Italic", ref Italic, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Underline", ref Underline, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Strikeout", ref Strikeout, false);
			XML.SetEnum(save, xmlDoc, xmlElement, "Alignment", ref Alignment);
			XML.SetEnum(save, xmlDoc, xmlElement, "LineAlignment", ref LineAlignment);
			XML.SetBool(save, xmlDoc, xmlElement, "Outline", ref Outline, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Border", ref Border, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Background", ref Background, false);
			XML.SetBool(save, xmlDoc, xmlElement, "DropShadow", ref DropShadow, false);
			XML.SetBool(save, xmlDoc, xmlElement, "D3Effect", ref D3Effect, false);
			XML.SetBool(save, xmlDoc, xmlElement, "Vertical", ref Vertical, false);
			XML.SetBool(save, xmlDoc, xmlElement, "FlipX", ref FlipX, false);
			XML.SetBool(save, xmlDoc, xmlElement, "FlipY", ref FlipY, false);
			XML.SetBool(save, xmlDoc, xmlElement, "GlowEffect", ref GlowEffect, false);
			XML.SetColor(save, xmlDoc, xmlElement, "GlowColor", ref GlowColor, Color.White);
			XML.SetInt(save, xmlDoc, xmlElement, "GlowSize", ref GlowSize, 5);
			XML.SetEnum(save, xmlDoc, xmlElement, "WarpType", ref WarpType);
			XML.SetInt(save, xmlDoc, xmlElement, "WarpStrength", ref WarpStrength, 50);
			XML.SetColor(save, xmlDoc, xmlElement, "ForeColor", ref ForeColor, Color.Black);
			XML.SetColor(save, xmlDoc, xmlElement, "BackColor", ref BackColor, Color.White);
			XML.SetInt(save, xmlDoc, xmlElement, "Angle", ref Angle, 0);
			XML.SetFloat(save, xmlDoc, xmlElement, "Scale", ref scale, 1);
		}

		public int Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		/// <summary>
		/// The symbol fonts installed on this computer.
		/// </summary>
		public IEnumerable<FontFamily> dingbatsFontFamilies
		{
			get
			{
				List<FontFamily> list = new List<FontFamily>();
				using (InstalledFontCollection fonts = new InstalledFontCollection())
				{
					foreach (FontFamily f in fonts.Families)
						if (Array.IndexOf(dingbatNames, f.Name) >= 0)
							list.Add(f);
				}
				return list;
			}
		}

		/// <summary>
		/// True when the font is a symbol font.
		/// </summary>
		public bool Dingbats
		{
			get { return Array.IndexOf(dingbatNames, FamilyName) >= 0; }
		}

		FontFamily[] privateFontFamilies;

		public FontFamily GetFontFamily(string name)
		{
			return Fonts.GetFontFamily(name, privateFontFamilies);
		}

		/// <summary>
		/// aScale is a percent: resizes of 50 and then 200 give 1 * 0.5 * 2 = 1.
		/// </summary>
		public override void ScaleFilter(float aScale, int par1)
		{
			scale *= aScale / 100;
		}

		public override void ScaleBack()
		{
			scale = 1;
		}

		private FontStyle Style
		{
			get
			{
				// Combines the four flags into one FontStyle, for example Bold and Underline give
				// Bold | Underline.
				return (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0) | (Underline ? FontStyle.Underline : 0) | (Strikeout ? FontStyle.Strikeout : 0);
			}
		}

		/// <summary>
		/// The outline of the text in the rectangle, aligned, mirrored and warped.
		/// </summary>
		public GraphicsPath GetGraphicsPath(RectangleF rect)
		{
			GraphicsPath gp = new GraphicsPath();
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = Alignment;
				format.LineAlignment = LineAlignment;
				if (Vertical) format.FormatFlags = StringFormatFlags.DirectionVertical;
				// An unknown name falls back to the generic sans-serif family.
				FontFamily family = GetFontFamily(FamilyName) ?? FontFamily.GenericSansSerif;
				FontStyle style = Style;
				// A family that lacks the combined style is drawn Regular instead.
				if (!family.IsStyleAvailable(style)) style = FontStyle.Regular;
				// The em size is at least 1 pixel, however small the scale.
				gp.AddString(Text ?? "", family, (int)style, Math.Max(1, TextSize * scale), rect, format);
			}
			// An empty text gives no points, so it skips the flip and the warp, whose bounds would
			// be empty.
			if (gp.PointCount == 0) return gp;
			if (FlipX || FlipY)
			{
				// Mirrors about the rectangle's centre lines: with X = 10 and Width = 100, x' = -x
				// + 120, so 10 goes to 110 and 110 to 10.
				using (Matrix m = new Matrix(FlipX ? -1 : 1, 0, 0, FlipY ? -1 : 1, FlipX ? 2 * rect.X + rect.Width : 0, FlipY ? 2 * rect.Y + rect.Height : 0))
					gp.Transform(m);
			}
			if (WarpType != WarpType.None)
				Warp(gp, gp.GetBounds());
			return gp;
		}

		/// <summary>
		/// Moves every point of the outline by the warp: arch and wave bend the lines, bulge
		/// swells the middle, the trapezium and rhombus kinds slant the box.
		/// </summary>
		private void Warp(GraphicsPath gp, RectangleF b)
		{
			PointF[] p = gp.PathPoints;
			byte[] t = gp.PathTypes;
			float s = WarpStrength / 100f;
			for (int i = 0; i < p.Length; i++)
			{
				// u and v place the point in the path's bounds, 0 at the left or top and 1 at the
				// right or bottom; a zero-sized side gives 0.
				float u = b.Width > 0 ? (p[i].X - b.X) / b.Width : 0;
				float v = b.Height > 0 ? (p[i].Y - b.Y) / b.Height : 0;
				float arc = (float)Math.Sin(u * Math.PI);
				float dx = 0, dy = 0, k = 1;
				switch (WarpType)
				{
					// At the middle of the width arc is 1, so strength 50 on a 100-pixel-high box
					// lifts the points by 50 pixels, and the ends by nothing.
					case WarpType.Arch: dy = -arc * s * b.Height; break;
					case WarpType.Wave: dy = (float)Math.Sin(u * 2 * Math.PI) * s * b.Height / 2; break;
					case WarpType.Flag: dy = (float)Math.Sin(u * 2 * Math.PI) * s * b.Height / 4 * (1 - v); break;
					// k stretches the distance from the horizontal centre line cy: strength 50
					// makes the middle 1.5 times as tall.
					case WarpType.Bulge: k = 1 + arc * s; break;
					case WarpType.Rise: dy = -u * s * b.Height; break;
					case WarpType.Sink: dy = u * s * b.Height; break;
					case WarpType.TrapeziumUpper: dx = (u - 0.5f) * b.Width * s * (1 - v); break;
					case WarpType.TrapeziumLower: dx = (u - 0.5f) * b.Width * s * v; break;
					case WarpType.TrapeziumLeft: k = 1 + s * (1 - u); break;
					case WarpType.TrapeziumRight: k = 1 + s * u; break;
					case WarpType.RhombusLeft: dx = -(v - 0.5f) * b.Width * s / 2; break;
					case WarpType.RhombusRight: dx = (v - 0.5f) * b.Width * s / 2; break;
				}
				float cy = b.Y + b.Height / 2;
				p[i] = new PointF(p[i].X + dx, cy + (p[i].Y - cy) * k + dy);
			}
			// The point count is unchanged, so the old point types still fit. The moved points are
			// rebuilt into a path that replaces the content of gp.
			GraphicsPath warped = new GraphicsPath(p, t, gp.FillMode);
			gp.Reset();
			gp.AddPath(warped, false);
			warped.Dispose();
		}

		private Color Faded(Color c)
		{
			// Scales only alpha: alpha 255 at opacity 50 gives 127, with integer division.
			return Color.FromArgb(c.A * opacity / 100, c);
		}

		/// <summary>
		/// Draws the text in the rectangle; a closed path (a shape layer) clips it, else only its
		/// bounds are used.
		/// </summary>
		public void Draw(Graphics g, RectangleF rect, GraphicsPath path, bool closedFigure)
		{
			// The saved state is restored afterwards, so the clip does not stay on the caller's
			// Graphics.
			GraphicsState state = g.Save();
			if (path != null && closedFigure)
				MyGraphics.SetClip(g, path);
			Draw(g, path != null ? path.GetBounds() : rect, null, Angle);
			g.Restore(state);
		}

		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (Background)
			{
				using (SolidBrush b = new SolidBrush(Faded(BackColor)))
					g.FillRectangle(b, layoutRectangle);
			}
			// Only the text path is turned by rotationAngle; the background and the border stay
			// upright.
			using (GraphicsPath gp = GetGraphicsPath(layoutRectangle))
			{
				if (rotationAngle != 0)
				{
					using (Matrix m = new Matrix())
					{
						m.RotateAt(rotationAngle, MyMath.Center(layoutRectangle));
						gp.Transform(m);
					}
				}
				// d is the base effect width, one twentieth of the scaled size and at least 1:
				// size 40 gives 2.
				float d = Math.Max(1, TextSize * scale / 20);
				if (GlowEffect)
				{
					// The widest pen is drawn first and is the faintest. With glow size 5, alpha
					// runs from 2/7 of the faded glow alpha at width 10 up to 2/3 at width 2.
					for (int i = GlowSize; i > 0; i--)
						using (Pen pen = new Pen(Color.FromArgb(Faded(GlowColor).A * 2 / (i + 2), GlowColor), 2 * i * scale))
						{
							pen.LineJoin = LineJoin.Round;
							g.DrawPath(pen, gp);
						}
				}
				if (DropShadow || D3Effect)
				{
					// With d = 2, the 3D effect stacks four darkened copies at offsets 4, 3, 2 and
					// 1, the farthest first, so nearer ones cover it. A plain shadow is one
					// half-black copy at offset 2d.
					int steps = D3Effect ? (int)Math.Ceiling(d * 2) : 1;
					for (int i = steps; i > 0; i--)
						using (GraphicsPath sp = (GraphicsPath)gp.Clone())
						using (Matrix m = new Matrix())
						using (SolidBrush b = new SolidBrush(D3Effect ? Faded(System.Windows.Forms.ControlPaint.Dark(ForeColor)) : Color.FromArgb(128 * opacity / 100, 0, 0, 0)))
						{
							float o = D3Effect ? i : 2 * d;
							m.Translate(o, o);
							sp.Transform(m);
							g.FillPath(b, sp);
						}
				}
				// The fill comes after the glow and shadows, so it lies on top of them.
				using (SolidBrush b = new SolidBrush(Faded(ForeColor)))
					g.FillPath(b, gp);
				// The outline uses the background colour at width d / 2.
				if (Outline)
					using (Pen pen = new Pen(Faded(BackColor), d / 2))
						g.DrawPath(pen, gp);
			}
			// The border width is one thirtieth of the scaled size, at least 1 pixel.
			if (Border)
				using (Pen pen = new Pen(Faded(ForeColor), Math.Max(1, TextSize * scale / 30)))
					g.DrawRectangle(pen, layoutRectangle.X, layoutRectangle.Y, layoutRectangle.Width, layoutRectangle.Height);
		}

		/// <summary>
		/// Draws the text across the whole image at its own angle, on a copy of the source.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
				Draw(g, new RectangleF(0, 0, dstImg.Width, dstImg.Height), null, Angle);
			return dstImg;
		}
	}
}
