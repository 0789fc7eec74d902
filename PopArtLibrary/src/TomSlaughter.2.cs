/*
 * Renders clip-art shapes in a layout chosen by effectType. TomSlaughter1 and 2 give a 3 x 3 grid
 * of colored tiles, each holding the shape. Camera1 to 3 give a two-tone backdrop with a filled
 * and outlined shape. CutOut1 gives a photo frame with the photo showing through the shape, and
 * CutOut2 a grayscale photo with a color cutout and a drop shadow. The chosen item is clipIndex,
 * mirrored in info.String1 as its name so AfterOpen can restore the choice from saved settings.
 * Apply clamps clipIndex through SetClipIndex before any drawing method reads
 * clipArtItems[clipIndex].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class TomSlaughter : Filter
	{
		/// <summary>
		/// Shared by reference with clones. Each item supplies the shape path gp, plus the
		/// fontFamily and character that form its saved name.
		/// </summary>
		public List<ClipArtItem> clipArtItems;
		/// <summary>
		/// May hold any value after SetParam or RandomValues; SetClipIndex clamps it to the list
		/// before it is used for drawing.
		/// </summary>
		public int clipIndex;

		/// <summary>
		/// brush1, brush2 and pen are reused across calls and recolored for each draw, so every
		/// drawing step sets their colors first.
		/// </summary>
		readonly SolidBrush brush1 = new SolidBrush(Color.Black);
		readonly SolidBrush brush2 = new SolidBrush(Color.White);
		readonly Pen pen = new Pen(Color.Black, 5);

		public TomSlaughter(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		/// <summary>
		/// The item list is assigned before ClipArtIndex so the index can be clamped and String1
		/// set; Init then reads that name into the string parameter.
		/// </summary>
		public TomSlaughter(TomSlaughter tomSlaughter)
		{
			effectType = tomSlaughter.effectType;
			clipArtItems = tomSlaughter.clipArtItems;
			ClipArtIndex = tomSlaughter.ClipArtIndex;
			Init();
		}

		public static bool IsTomSlaughter(EffectType type)
		{
			if (type == EffectType.TomSlaughter1 || type == EffectType.TomSlaughter2
				|| type == EffectType.Camera1 || type == EffectType.Camera2
				|| type == EffectType.Camera3 || type == EffectType.CutOut1
				|| type == EffectType.CutOut2)
				return true;
			else
				return false;
		}

		public override void Init()
		{
			// ClipArtName is read before Initialize so the string parameter carries the current
			// item's name; with no list, it is whatever String1 already holds.
			info.stringPar[0] = new StringParameter(ClipArtName);
			info.Initialize(effectType, true, true, false);
		}

		public override void AfterOpen()
		{
			// Restores the selection from the saved name; if no item matches, the current index is
			// kept.
			ClipArtName = info.String1;
		}

		public override void RandomValues()
		{
			if (clipArtItems != null)
				clipIndex = Utility.Rand(rand, clipArtItems.Count);
		}

		public override IFilter Clone()
		{
			return new TomSlaughter(this);
		}

		public override int GetParamCount()
		{
			// SetParam stores the index as given. It is clamped the next time ClipArtIndex or
			// ClipArtName is read, or when Apply runs.
			return 60;
		}

		public override int GetParamMainIndex()
		{
			return 0;
		}

		public override void SetParam(int index)
		{
			clipIndex = index;
		}

		public int ClipArtIndex
		{
			get
			{
				SetClipIndex(clipIndex);
				return clipIndex;
			}
			set
			{
				SetClipIndex(value);
			}
		}

		private void SetClipIndex(int index)
		{
			if (clipArtItems != null)
			{
				clipIndex = Utility.Clamp(index, 0, clipArtItems.Count - 1);
				// String1 is the item's fontFamily and character joined by a space, the same form
				// the ClipArtName setter compares against.
				info.String1 = clipArtItems[clipIndex].fontFamily + " " + clipArtItems[clipIndex].character;
			}
		}

		private string ClipArtName
		{
			get
			{
				SetClipIndex(clipIndex);
				return info.String1;
			}
			set
			{
				if (clipArtItems != null)
					for (int i = 0; i < clipArtItems.Count; i++)
					{
						// Requires an exact match; the first matching item wins.
						if (clipArtItems[i].fontFamily + " " + clipArtItems[i].character == value)
						{
							clipIndex = i;
							info.String1 = value;
							break;
						}
					}
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			if (clipArtItems == null)
				return (Bitmap)srcImg.Clone();
			SetClipIndex(clipIndex);
			if (this.effectType == EffectType.CutOut1)
				return CutOut1(srcImg);
			if (this.effectType == EffectType.CutOut2)
				return CutOut2(srcImg);
			if (this.effectType == EffectType.Camera1 || this.effectType == EffectType.Camera2 || this.effectType == EffectType.Camera3)
				return Camera(srcImg);
			return ApplySlaughter(srcImg);
		}

		private Bitmap CutOut1(Bitmap srcImg)
		{
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			SolidBrush whiteBrush = new SolidBrush(Color.White);
			TextureBrush textureBrush = new TextureBrush(srcImg);

			// Integer division makes the band width a whole number of pixels, at least 1; 800x600
			// gives 24. The photo frame lies between edge and 2 * edge, white fills inward to 3 *
			// edge, and the shape is placed inside that.
			float edge = Math.Max(1, Math.Min(dstImg.Width, dstImg.Height) / 25);
			float space = edge;

			GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				3 * edge, 3 * space, dstImg.Width - 6 * edge, dstImg.Height - 6 * space, 0, false, false, false);

			g.SmoothingMode = SmoothingMode.None;
			g.Clear(Color.White);
			// The texture brush tiles the source from the origin, so each filled pixel shows the
			// photo pixel at the same position.
			g.FillRectangle(textureBrush, edge, space, dstImg.Width - 2 * edge, (float)dstImg.Height - 2 * space);
			g.FillRectangle(whiteBrush, 2 * edge, 2 * space, dstImg.Width - 4 * edge, (float)dstImg.Height - 4 * space);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(textureBrush, path);
			g.Dispose(); g = null;
			whiteBrush.Dispose(); whiteBrush = null;
			textureBrush.Dispose(); textureBrush = null;
			path.Dispose(); path = null;

			return dstImg;
		}

		private Bitmap CutOut2(Bitmap srcImg)
		{
			Bitmap grayImg = ((Filter)new Grayscale()).Apply(srcImg);
			Bitmap dstImg = MyImage.NewImage(grayImg);

			int minSide = Math.Max(1, Math.Min(grayImg.Width, grayImg.Height));
			float space = minSide / 25f;

			GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				space, space, grayImg.Width - 2 * space, grayImg.Height - 2 * space, 0, false, false, false);

			Graphics g = Graphics.FromImage(dstImg);
			TextureBrush textureBrush = new TextureBrush(srcImg);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(textureBrush, path);
			g.Dispose(); g = null;

			DropShadow dropShadow = new DropShadow();
			// Shadow settings grow with image size. A 600-pixel shorter side gives offsets of 7
			// and an Int3 of 70.
			dropShadow.info.Int1 = 4 + minSide / 200;
			dropShadow.info.Int2 = 4 + minSide / 200;
			dropShadow.info.Int3 = 40 + minSide / 20;

			// The original's position is taken before Apply and used to shift the shadowed cutout
			// back into line with the grayscale image.
			Point borderPoint = dropShadow.OrgImagePosition(dstImg);
			dropShadow.Apply(ref dstImg);

			g = Graphics.FromImage(grayImg);
			g.DrawImage(dstImg, -borderPoint.X, -borderPoint.Y);
			g.Dispose(); g = null;

			Utility.DisposeImage(ref dstImg);
			textureBrush.Dispose(); textureBrush = null;
			path.Dispose(); path = null;

			return grayImg;
		}

		private Bitmap Camera(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			int midH = h / 2;
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			g.SmoothingMode = SmoothingMode.None;

			if (this.effectType == EffectType.Camera1)
			{
				g.Clear(Color.FromArgb(0x0, 0x76, 0xbe));
				brush1.Color = Color.FromArgb(0xff, 0x28, 0);
				brush2.Color = Color.White;
			}
			else if (this.effectType == EffectType.Camera2)
			{
				g.Clear(Color.FromArgb(0xff, 0xd5, 0x0c));
				brush1.Color = Color.FromArgb(0xff, 0x3d, 0x19);
				brush2.Color = Color.FromArgb(0x6b, 0x6e, 0x75);
			}
			else if (this.effectType == EffectType.Camera3)
			{
				g.Clear(Color.FromArgb(0x2c, 0xce, 0x85));
				brush1.Color = Color.FromArgb(0xff, 0xa0, 0);
				brush2.Color = Color.White;
			}
			// The lower part, from h / 2 down, is filled with brush1; for odd heights it takes the
			// extra row.
			g.FillRectangle(brush1, 0, midH, w, h - midH);

			g.SmoothingMode = SmoothingMode.AntiAlias;
			int margin1 = w / 10;
			int margin2 = h / 10;
			GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				margin1, margin2, w - 2 * margin1, h - 2 * margin2, 0, false, false, false);
			// Outline width follows image size: 800x600 gives 7 pixels, with a floor of 1.
			pen.Width = Math.Max(1, (w + h) / 200);
			pen.LineJoin = LineJoin.Round;
			g.FillPath(brush2, path);
			g.DrawPath(pen, path);
			path.Dispose(); path = null;
			g.Dispose(); g = null;

			return dstImg;
		}

		private Bitmap ApplySlaughter(Bitmap srcImg)
		{
			bool flag = false;
			// w and h are one tile. The canvas holds a 3 x 3 grid of tiles, each drawn with its
			// own background and shape colors.
			Size size = Utility.MaxImageSize(srcImg.Width, srcImg.Height, 3, 3, out flag);
			int w = size.Width;
			int h = size.Height;

			Bitmap dstImg = MyImage.NewImage(srcImg, 3 * w, 3 * h, Color.White);
			Graphics g = Graphics.FromImage(dstImg);
			Color color1 = Color.FromArgb(0x47, 0x6b, 0xb2);
			Color color2 = Color.FromArgb(0xcd, 0xcd, 0xcd);
			if (this.effectType == EffectType.TomSlaughter1)
			{
				Color color3 = Color.FromArgb(0xe5, 0x5c, 0x2d);
				Color color4 = Color.FromArgb(0xf7, 0xea, 0x11);
				DrawHats(g, color3, color2, 0, 0, w, h);
				DrawHats(g, color2, color3, w, 0, w, h);
				DrawHats(g, Color.FromArgb(0x84, 0xcc, 0xc1), color3, 2 * w, 0, w, h);
				DrawHats(g, Color.Black, color1, 0, h, w, h);
				DrawHats(g, color4, Color.Black, w, h, w, h);
				DrawHats(g, color3, Color.FromArgb(0xb2, 0xb2, 0xb2), 2 * w, h, w, h);
				DrawHats(g, color1, Color.Black, 0, 2 * h, w, h);
				DrawHats(g, Color.FromArgb(0xea, 0x98, 0x22), color1, w, 2 * h, w, h);
				DrawHats(g, Color.Black, Color.White, 2 * w, 2 * h, w, h);
			}
			else
			{
				Color color3 = Color.FromArgb(0xcc, 0x66, 0x34);
				Color color4 = Color.FromArgb(0xf6, 0xdd, 0x62);
				DrawHats(g, Color.Black, color1, 0, 0, w, h);
				DrawHats(g, Color.FromArgb(0x8f, 0xbf, 0x98), color2, w, 0, w, h);
				DrawHats(g, color4, color1, 2 * w, 0, w, h);
				DrawHats(g, Color.White, Color.Black, 0, h, w, h);
				DrawHats(g, color3, Color.White, w, h, w, h);
				DrawHats(g, Color.Black, Color.White, 2 * w, h, w, h);
				DrawHats(g, Color.FromArgb(0xb2, 0xb2, 0xb2), color1, 0, 2 * h, w, h);
				DrawHats(g, color4, color3, w, 2 * h, w, h);
				DrawHats(g, color1, color2, 2 * w, 2 * h, w, h);
			}
			g.Dispose(); g = null;
			return dstImg;
		}

		private void DrawHats(Graphics g, Color c1, Color c2, int x, int y, int w, int h)
		{
			try
			{
				g.SmoothingMode = SmoothingMode.None;
				brush1.Color = c1;
				g.FillRectangle(brush1, x, y, w, h);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// The shape keeps a 10 percent margin of the tile on each side.
				int margin1 = w / 10;
				int margin2 = h / 10;
				GraphicsPath graphicsPath = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
					x + margin1, y + margin2, w - 2 * margin1, h - 2 * margin2, 0, false, false, false);
				brush2.Color = c2;
				g.FillPath(brush2, graphicsPath);
				graphicsPath.Dispose(); graphicsPath = null;
			}
			catch (Exception ex)
			{
				// A failure in one tile is reported, and the remaining tiles are still drawn.
				MyMsgBox.ErrorBoxDev(ex);
			}
		}
	}
}
