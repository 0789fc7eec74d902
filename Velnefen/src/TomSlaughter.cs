/*
 * Draws the selected clip-art shape over the image in one of seven looks chosen by effectType. The
 * looks are a framed stencil cut from the photo, a colour cut-out with a drop shadow on a
 * grayscale copy, a two-tone poster with an outlined shape, and a 3×3 grid of coloured tiles.
 * Apply dispatches only once a clip-art list is present, and each drawing method reads its shape
 * from clipArtItems[clipIndex]. The brush and pen fields get their colours or width overwritten by
 * the methods before drawing. Only the clip-art name is saved, and Open matches it back to an
 * index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	public class TomSlaughter : Filter
	{
		public override void Init()
		{
			if (info != null)
			{
				info.previewSingle = true;
			}
		}

		/// <summary>
		/// The copy constructor hands this same list to the clone.
		/// </summary>
		public List<ClipArtItem> clipArtItems;

		public int clipIndex;
		public override void RandomValues()
		{
			if (clipArtItems != null)
			{
				// Picks any index of the list. Without a list, the index is left as it is.
				clipIndex = rand.Next(clipArtItems.Count);
			}
		}

		public override IFilter Clone()
		{
			return new TomSlaughter(this);
		}

		public static bool IsTomSlaughter(EffectType type)
		{
			return type == EffectType.SlaughterHouseBlvd ||
				type == EffectType.BeachBlvd ||
				type == EffectType.Camera ||
				type == EffectType.TheCameraDied ||
				type == EffectType.NationalGeographic ||
				type == EffectType.Stencil1 ||
				type == EffectType.Stencil2;
		}

		private SolidBrush brush1 = new SolidBrush(Color.Black);

		private SolidBrush brush2 = new SolidBrush(Color.White);

		private Pen pen = new Pen(Color.Black, 5);

		public TomSlaughter(EffectType effectType)
		{
			Init();
			this.effectType = effectType;
		}

		public TomSlaughter(TomSlaughter tomSlaughter)
		{
			Init();
			effectType = tomSlaughter.effectType;
			clipArtItems = tomSlaughter.clipArtItems;
			ClipArtIndex = tomSlaughter.ClipArtIndex;
		}

		public int ClipArtIndex
		{
			set
			{
				// Clamps to 0 through Count−1. With an empty list the upper clamp gives −1.
				clipIndex = Math.Max(0, value);
				if (clipArtItems != null) clipIndex = Math.Min(clipIndex, clipArtItems.Count - 1);
			}
			get
			{
				// The getter also clamps and stores the result, so a clipIndex set out of range
				// directly is corrected on the next read.
				clipIndex = Math.Max(0, clipIndex);
				if (clipArtItems != null) clipIndex = Math.Min(clipIndex, clipArtItems.Count - 1);
				return clipIndex;
			}
		}

		public string ClipArtName
		{
			set
			{
				if (clipArtItems != null)
				{
					for (int i = 0; i < clipArtItems.Count; i++)
					{
						// A name is the font family and the character joined by a space. A value
						// with no match leaves the index unchanged.
						if (clipArtItems[i].fontFamily + " " + clipArtItems[i].character == value)
						{
							ClipArtIndex = i;
							return;
						}
					}
				}
			}
			get
			{
				if (clipArtItems != null && ClipArtIndex < clipArtItems.Count)
				{
					return clipArtItems[ClipArtIndex].fontFamily + " " + clipArtItems[ClipArtIndex].character;
				}
				return "";
			}
		}

		public override void Open(string file)
		{
			string[] s = filterIO.Split(file);
			// Only the first field of the split text is used, and it goes through the name lookup.
			this.ClipArtName = s[0];
		}

		public override string Save()
		{
			return ClipArtName;
		}

		public override int GetParamCount()
		{
			return 60;
		}

		public override int GetParamMainIndex()
		{
			return 0;
		}

		public override void SetParam(int index)
		{
			// SetParam clamps the index against the list through ClipArtIndex. Drawing methods
			// index clipIndex directly and not through ClipArtIndex.
			ClipArtIndex = index;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// Without clip art there is no shape to draw, so a copy is returned. Types outside the
			// stencil and camera groups fall through to the tile grid.
			if (clipArtItems == null)
			{
				return (Bitmap)srcImg.Clone();
			}
			if (effectType == EffectType.Stencil1)
			{
				return CutOut1(srcImg);
			}
			if (effectType == EffectType.Stencil2)
			{
				return CutOut2(srcImg);
			}
			if (effectType == EffectType.Camera ||
				effectType == EffectType.TheCameraDied ||
				effectType == EffectType.NationalGeographic)
			{
				return Camera(srcImg);
			}
			return ApplySlaughter(srcImg);
		}

		// cut shape out
		private Bitmap CutOut1(Bitmap srcImg)
		{
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			SolidBrush brush = new SolidBrush(Color.White);
			TextureBrush tb = new TextureBrush(srcImg);
			// The border unit is a twenty-fifth of the shorter side, at least 1. A 500×400 image
			// gives 16, so the photo shows as a 16-pixel frame band, then a white gap, then the
			// shape inset by 48 pixels.
			float wAdd = Math.Max(1, Math.Min(dstImg.Width, dstImg.Height) / 25);
			float hAdd = wAdd;
			Drawing2D.GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				3 * wAdd, 3 * hAdd, dstImg.Width - 6 * wAdd, dstImg.Height - 6 * hAdd, 0, false, false, false);
			g.SmoothingMode = Drawing2D.SmoothingMode.None;
			g.Clear(Color.White);
			g.FillRectangle(tb, wAdd, hAdd, dstImg.Width - 2 * wAdd, dstImg.Height - 2 * hAdd);
			g.FillRectangle(brush, 2 * wAdd, 2 * hAdd, dstImg.Width - 4 * wAdd, dstImg.Height - 4 * hAdd);
			g.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;
			// The texture brush tiles the source from the canvas origin, so the shape shows the
			// photo at its own position.
			g.FillPath(tb, path);
			g.Dispose();
			g = null;
			brush.Dispose();
			brush = null;
			tb.Dispose();
			tb = null;
			path.Dispose();
			path = null;
			return dstImg;
		}

		// drop shadow
		private Bitmap CutOut2(Bitmap srcImg)
		{
			// The grayscale copy becomes the background. The colour shape is painted on a separate
			// image so the shadow can be built from it alone.
			Bitmap dst = ((new Grayscale()).Apply(srcImg));
			Bitmap dstImg2 = MyImage.NewImage(dst);
			int min = Math.Max(1, Math.Min(dst.Width, dst.Height));
			float add = min / 25f;
			Drawing2D.GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				add, add, dst.Width - 2 * add, dst.Height - 2 * add, 0, false, false, false);
			Graphics g = Graphics.FromImage(dstImg2);
			TextureBrush tb = new TextureBrush(srcImg);
			g.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;
			g.FillPath(tb, path);
			g.Dispose();
			g = null;
			DropShadow ds = new DropShadow();
			// The shadow settings grow with the shorter side: 400 pixels gives 6, 6 and 60.
			ds.info.Int1 = 4 + min / 200;
			ds.info.Int2 = 4 + min / 200;
			ds.info.Int3 = 40 + min / 20;
			// The position comes from the unshadowed image, before Apply replaces dstImg2 through
			// ref. Drawing at its negation lines the shape up with the grayscale background.
			Point p = ds.OrgImagePosition(dstImg2);
			ds.Apply(ref dstImg2);
			g = Graphics.FromImage(dst);
			g.DrawImage(dstImg2, -p.X, -p.Y);
			g.Dispose();
			g = null;
			Utility.DisposeImage(ref dstImg2);
			tb.Dispose();
			tb = null;
			path.Dispose();
			path = null;
			return dst;
		}

		// camera
		private Bitmap Camera(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;

			// brush1 fills the lower half, including the extra row of an odd height. A height of
			// 101 puts the split at row 50 and fills 51 rows.
			int h2 = h / 2;
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			g.SmoothingMode = Drawing2D.SmoothingMode.None;
			if (effectType == EffectType.Camera)
			{
				g.Clear(Color.FromArgb(0, 118, 190));
				brush1.Color = Color.FromArgb(255, 40, 0);
				brush2.Color = Color.White;
			}
			else if (effectType == EffectType.TheCameraDied)
			{
				g.Clear(Color.FromArgb(255, 213, 12));
				brush1.Color = Color.FromArgb(255, 61, 25);
				brush2.Color = Color.FromArgb(107, 110, 117);
			}
			else if (effectType == EffectType.NationalGeographic)
			{
				g.Clear(Color.FromArgb(44, 206, 133));
				brush1.Color = Color.FromArgb(255, 160, 0);
				brush2.Color = Color.White;
			}
			g.FillRectangle(brush1, 0, h2, w, h - h2);
			g.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;
			int wAdd = w / 10;
			int hAdd = h / 10;
			Drawing2D.GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
				wAdd, hAdd, w - 2 * wAdd, h - 2 * hAdd, 0, false, false, false);
			// The outline width follows the image size, so 800×600 gives 7, and it is never under
			// 1.
			pen.Width = Math.Max(1, (w + h) / 200);
			pen.LineJoin = Drawing2D.LineJoin.Round;
			g.FillPath(brush2, path);
			g.DrawPath(pen, path);
			path.Dispose();
			path = null;
			g.Dispose();
			g = null;
			return dstImg;
		}

		// slaughter house
		private Bitmap ApplySlaughter(Bitmap srcImg)
		{
			// Utility.MaxImageSize sizes each tile for a 3×3 layout, and the white canvas holds
			// three tiles in each direction.
			Size sz = Utility.MaxImageSize(srcImg.Width, srcImg.Height, 3, 3);
			int width = sz.Width;
			int height = sz.Height;
			Bitmap dstImg = MyImage.NewImage(srcImg, 3 * width, 3 * height, Color.White);
			Graphics g = Graphics.FromImage(dstImg);
			Color grayColor = Color.FromArgb(71, 107, 178);
			Color blueColor = Color.FromArgb(205, 205, 205);
			// There are two fixed palettes of nine background and shape colour pairs: one for
			// SlaughterHouseBlvd, one for the other types that reach here.
			if (effectType == EffectType.SlaughterHouseBlvd)
			{
				Color orangeColor = Color.FromArgb(229, 92, 45);
				Color yellowColor = Color.FromArgb(247, 234, 17);
				DrawHats(g, orangeColor, blueColor, 0, 0, width, height);
				DrawHats(g, blueColor, orangeColor, width, 0, width, height);
				DrawHats(g, Color.FromArgb(132, 204, 193), orangeColor, 2 * width, 0, width, height);
				DrawHats(g, Color.Black, grayColor, 0, height, width, height);
				DrawHats(g, yellowColor, Color.Black, width, height, width, height);
				DrawHats(g, orangeColor, Color.FromArgb(178, 178, 178), 2 * width, height, width, height);
				DrawHats(g, grayColor, Color.Black, 0, 2 * height, width, height);
				DrawHats(g, Color.FromArgb(234, 152, 34), grayColor, width, 2 * height, width, height);
				DrawHats(g, Color.Black, Color.White, 2 * width, 2 * height, width, height);
			}
			else
			{
				Color redColor = Color.FromArgb(204, 102, 52);
				Color yellowColor = Color.FromArgb(246, 221, 98);
				DrawHats(g, Color.Black, grayColor, 0, 0, width, height);
				DrawHats(g, Color.FromArgb(143, 191, 152), blueColor, width, 0, width, height);
				DrawHats(g, yellowColor, grayColor, 2 * width, 0, width, height);
				DrawHats(g, Color.White, Color.Black, 0, height, width, height);
				DrawHats(g, redColor, Color.White, width, height, width, height);
				DrawHats(g, Color.Black, Color.White, 2 * width, height, width, height);
				DrawHats(g, Color.FromArgb(178, 178, 178), grayColor, 0, 2 * height, width, height);
				DrawHats(g, yellowColor, redColor, width, 2 * height, width, height);
				DrawHats(g, grayColor, blueColor, 2 * width, 2 * height, width, height);
			}
			g.Dispose();
			g = null;
			return dstImg;
		}

		private void DrawHats(Graphics g, Color c1, Color c2, int x, int y, int w, int h)
		{
			try
			{
				// The tile background is filled without anti-aliasing. The shape, inset a tenth of
				// the tile on each side, is then filled with c2 and smoothed.
				g.SmoothingMode = Drawing2D.SmoothingMode.None;
				brush1.Color = c1;
				g.FillRectangle(brush1, x, y, w, h);
				g.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;
				int wAdd = w / 10;
				int hAdd = h / 10;
				Drawing2D.GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp,
					x + wAdd, y + hAdd, w - 2 * wAdd, h - 2 * hAdd, 0, false, false, false);
				brush2.Color = c2;
				g.FillPath(brush2, path);
				path.Dispose();
				path = null;
			}
			catch (Exception e)
			{
				// A failure in one tile is reported and swallowed, so the remaining tiles are
				// still drawn.
				MyMsgBox.ErrorBoxDev(e);
			}
		}
	}
}
