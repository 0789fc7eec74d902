/*
 * Overlays a grid of straight lines on an image, alternating two colors among horizontal lines and
 * two among vertical lines. Init declares the width, spacing, invert, direction and color
 * parameters that RandomValues and SetParam later fill. ScaleFilter scales width and spacing by a
 * percentage and keeps the prior values in two fields that ScaleBack writes back, so the two calls
 * belong together in that order. Apply draws onto a clone of the source through Draw, which can
 * also paint into any Graphics. Draw briefly rewrites the alpha of the four stored colors from
 * Opacity and sets it back to 255 when it is done.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// The Grid filter is used to draw a rectangular Grid on top of an image. It can be used as a background for presentations or web pages.
	/// </summary>
	public class GridLines : Filter {

		public override void Init() {
			this.effectType = EffectType.GRID_LINES;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.GridLineWidth, 1, 1, 100, LanguageItem.GridLineWidthTip, "px"),
					new IntParameter(LanguageItem.GridSize, 20, 1, 500, LanguageItem.GridSizeTip, "px") },
				new BoolParameter[] {
					new BoolParameter(LanguageItem.Invert, false, LanguageItem.InvertTip),
					new BoolParameter(LanguageItem.HorizontalLines, true, LanguageItem.HorizontalLinesTip),
					new BoolParameter(LanguageItem.VerticalLines, true, LanguageItem.VerticalLinesTip),
					new BoolParameter(LanguageItem.SameColors, false, LanguageItem.SameColorsTip) },
				new ColorParameter[] {
					new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Color1),
					new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Color2),
					new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Color3),
					new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Color4) },
				new ListParameter[] {
					new ListParameter(LanguageItem.Opacity, 100, 0, 100, LanguageItem.OpacityTip, "") });
		}
		public override void RandomValues() {
			info.Int1 = Utility.Rand(rand, 1, 5);
			info.Int2 = Utility.Rand(rand, 2, 19);
			info.Bool1 = Utility.Rand(rand, 100) > 50;
			info.Bool2 = info.Bool3 = true;
			// At most one direction is switched off, so every random setup still draws at least
			// one set of lines.
			if(Utility.Rand(rand, 100) > 75) info.Bool2 = false;
			else if(Utility.Rand(rand, 100) > 75) info.Bool3 = false;
			info.Bool4 = Utility.Rand(rand, 100) > 75;
			if(info.Bool4) {
				// Same-colors mode shares one random color among all four line colors.
				info.Color1 = info.Color2 = info.Color3 = info.Color4 = ColorSpace.PMS.RandomColor(rand, false);
			} else {
				info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
				info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
				info.Color3 = ColorSpace.PMS.RandomColor(rand, false);
				info.Color4 = ColorSpace.PMS.RandomColor(rand, false);
			}
		}
		public override IFilter Clone() { return new GridLines(this); }

		public override int GetParamCount() {
			return 60;
		}
		/// <summary>
		/// Sixty presets, all with spacing 20, in three groups of twenty: both directions,
		/// horizontal only, then vertical only. Within a group the width is 1 plus the index over
		/// 5, so 1 to 4; for example, index 27 gives width 2, horizontal only.
		/// </summary>
		public override void SetParam(int index) {
			info.Int2 = 20;
			if(index < 20) {
				info.Int1 = 1 + index / 5; info.Bool2 = true; info.Bool3 = true;
			} else if(index < 40) {
				info.Int1 = 1 + (index - 20) / 5; info.Bool2 = true; info.Bool3 = false;
			} else {
				info.Int1 = 1 + (index - 40) / 5; info.Bool2 = false; info.Bool3 = true;
			}
			info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
			info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
			info.Color3 = ColorSpace.PMS.RandomColor(rand, false);
			info.Color4 = ColorSpace.PMS.RandomColor(rand, false);
		}
		public override string GetParamName(int language, int index) {
			return info.TextInt12(language);
		}

		private int orgSize;
		private int orgWidth;
		/// <summary>
		/// aScale is a percentage, with a floor of 1 pixel. Width 3 at 50 gives 1.5, which
		/// truncates to 1, and spacing 20 becomes 10.
		/// </summary>
		public override void ScaleFilter(float aScale, int par1) {
			orgWidth = info.Int1;
			orgSize = info.Int2;
			info.Int1 = (int)Math.Max(1, info.Int1 * aScale / 100.0f);
			info.Int2 = (int)Math.Max(1, info.Int2 * aScale / 100.0f);
		}

		public override void ScaleBack() {
			info.Int2 = orgSize;
			info.Int1 = orgWidth;
		}
		/// <summary>
		/// GridLines constructor.
		/// </summary>
		public GridLines() {
			Init();
		}

		public GridLines(GridLines gridLines) {
			Init();
			gridLines.Clone(this);
		}

		/// <summary>
		/// Builds a one-color, horizontal-only grid whose spacing is three times the width; width 0
		/// becomes 1, with spacing 3.
		/// </summary>
		public GridLines(int width, Color color) {
			Init();
			info.Int1 = Math.Max(1, width);
			info.Int2 = 3 * info.Int1;
			info.Bool1 = false; info.Bool2 = true; info.Bool3 = false;
			info.Color1 = info.Color2 = info.Color3 = info.Color4 = color;
		}
		/// <summary>
		/// Backed by List1. The setter ignores values outside 0 to 100, and the getter reports 100
		/// when there is no info.
		/// </summary>
		public int Opacity {
			get { return info == null ? 100 : info.List1; }
			set { if(info != null && value >= 0 && value <= 100) info.List1 = value; }
		}
		/// <summary>
		/// Apply GridLines filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied GridLines effect.</param>
		/// <returns>Image with GridLines effect, that is generated with Bitmap source.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			Draw(g, new RectangleF(0,0,dstImg.Width, dstImg.Height), null, 0);
			g.Dispose(); g = null;
			return dstImg;
		}
		// GridLines effect.
		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle) {
			bool invert = info.Bool1;
			int width = info.Int1;
			int size = info.Int2;

			// Returning before any alpha is changed means nothing has to be restored.
			if(info.List1 == 0) return; // Transparent
			if(info.List1 != 100) {
				info.Color1 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color1.R, info.Color1.G, info.Color1.B);
				info.Color2 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color2.R, info.Color2.G, info.Color2.B);
				info.Color3 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color3.R, info.Color3.G, info.Color3.B);
				info.Color4 = Color.FromArgb(MyGraphics.GetAlpha(Opacity), info.Color4.R, info.Color4.G, info.Color4.B);
			}
			// At multiples of 90 degrees the lines stay axis-aligned, so they are drawn without
			// anti-aliasing to keep their edges sharp.
			g.SmoothingMode = (rotationAngle % 90 == 0) ? SmoothingMode.None : SmoothingMode.AntiAlias;
			Pen pen = new Pen(Color1, width);

			int X = (int)layoutRectangle.X, Y = (int)layoutRectangle.Y;
			int Width = (int)layoutRectangle.Width, Height = (int)layoutRectangle.Height;

			// Non-inverted grids start at index 1, with lines centred half a width before each
			// multiple of the spacing. Inverted grids start at 0, with lines pushed half a width
			// inward. With width 5 and spacing 20, non-inverted lines fall at 18, 38, 58 and
			// inverted ones at 2, 22, 42.
			int WidthHalf = width/2;
			int intervalBegin = invert ? 0:1;
			int intervalShift = invert ? WidthHalf : -WidthHalf;
			int intervalEnd = 0;
			int shift, i = 0;
			if(info.Bool2) { // Horizontal - draws the horizontal lines using the horizontal thickness
				// With height 100 and spacing 20, iMax is 5. In inverted mode the last line, at
				// 102, is skipped because 100 - 102 - 2 is less than the width of 5.
				int iMax = Height / size;
				intervalEnd = intervalBegin;
				for(i=intervalEnd; i<iMax+1; ++i) {
					// Parity is compared with the starting index, so the first line drawn always
					// takes the first color of its pair.
					pen.Color = (i % 2 == intervalBegin) ? Color1 : Color2;
					shift = i*size + intervalShift;
					if(i != iMax || !invert || Height-shift-WidthHalf >= width) g.DrawLine(pen, X, Y + shift, X + Width, Y + shift);
				}
			}
			// The loop leaves i at iMax + 1, which picks the color. The extra line lies half a
			// width above the bottom edge (98 for height 100, width 5), so an inverted grid ends
			// flush with the border.
			if(invert && info.Bool2) { // Anti-aliasing fix
				pen.Color = (i % 2 == intervalBegin) ? Color1 : Color2;
				shift = Height - intervalShift;
				g.DrawLine(pen, X, Y + shift, X + Width, Y + shift);
			}
			if(info.Bool3) { // Vertical - draws the vertical lines using the vertical thickness
				int iMax = Width / size;
				intervalEnd = intervalBegin;
				for(i=intervalEnd; i<iMax+1; ++i) {
					pen.Color = (i % 2 == intervalBegin) ? Color3 : Color4;
					shift = i * size + intervalShift;
					if(i != iMax || !invert || Width-shift-WidthHalf >= width) g.DrawLine(pen, X + shift, Y, X + shift, Y + Height);
				}
			}
			// Here i comes from the vertical loop, and the extra line lies half a width inside the
			// right edge.
			if(invert && info.Bool3) { // Anti-aliasing fix
				pen.Color = (i % 2 == intervalBegin) ? Color3 : Color4;
				shift = Width - intervalShift;
				g.DrawLine(pen, X + shift, Y, X + shift, Y + Height);
			}
			pen.Dispose(); pen = null;

			if(info.List1 != 100) {
				info.Color1 = Color.FromArgb(255, info.Color1.R, info.Color1.G, info.Color1.B);
				info.Color2 = Color.FromArgb(255, info.Color2.R, info.Color2.G, info.Color2.B);
				info.Color3 = Color.FromArgb(255, info.Color3.R, info.Color3.G, info.Color3.B);
				info.Color4 = Color.FromArgb(255, info.Color4.R, info.Color4.G, info.Color4.B);
			}
		}
	}
}
