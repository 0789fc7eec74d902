/*
 * Renders a repeating two-colour cell pattern taken from one of six digit-string tiles, either
 * over the whole image or as a frame around the scaled source. SquareTile parses a square grid of
 * digits, Meander's Init builds the six tiles, and info.Int2 chooses one. Apply picks the cell
 * count and, for double borders, runs ApplyMeander twice, the second time on the first result with
 * colours 3 and 4. ApplyMeander paints the tile's 0 cells, optionally with thread rows or as a
 * strip rotated onto four edges, and passes the result through ApplyBrush. SetParam and
 * GetParamName map 24 preset indexes onto tile and flag choices, overwriting info.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// A square grid is parsed from a string of size*size digits read row by row, so character x +
	/// y*size becomes tiles[x, y]. If the length differs, every cell stays 0. Each character goes
	/// through int.Parse, so it must be a digit.
	/// </summary>
	public class SquareTile
	{
		public int[,] tiles;
		public int size = 4;

		public SquareTile(int size, string index)
		{
			this.size = size;
			tiles = new int[size,size];
			if (index.Length == size*size)
			{
				for (int y = 0; y < size; y++)
				{
					for (int x = 0; x < size; x++)
					{
						tiles[x, y] = int.Parse(index.Substring(x + y * size, 1));
					}
				}
			}
		}
	}

	public class Meander : Filter
	{
		/// <summary>
		/// Holds six tiles of side 4, 6, 8, 10, 12 and 14, filled by Init. info.Int2 indexes this
		/// array, so it must stay below TURN_COUNT.
		/// </summary>
		private SquareTile[] square = new SquareTile[6];
		private const int TURN_COUNT = 6;

		public Meander(EffectType effectType)
			: base()
		{
			this.effectType = effectType;
			Init();
		}

		public override void Init()
		{
			if (effectType == EffectType.MeanderBorder)
			{
				info = new FilterInfo(effectType, false, true, true,
					new IntParameter(LanguageItem.TileSize, 8, 3, 100, LanguageItem.TileSizeToolTip),
					new IntParameter(LanguageItem.Symmetry, 4, 0, 5, LanguageItem.SymmetryToolTip),
					null, null,
					new BoolParameter(LanguageItem.Inverted, false, LanguageItem.InvertedToolTip),
					new BoolParameter(LanguageItem.DoubleBorder, false, LanguageItem.DoubleBorderToolTip),
					null,
					new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.Color1),
					new ColorParameter(Color.FromArgb(220, 20, 60), LanguageItem.Color2),
					new ColorParameter(Color.FromArgb(249, 224, 140), LanguageItem.Color3),
					new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.Color4),
					null
					);
			}
			else
			{
				info = new FilterInfo(effectType, false, true, true,
					new IntParameter(LanguageItem.TileSize, 8, 1, 100, LanguageItem.TileSizeToolTip),
					new IntParameter(LanguageItem.Symmetry, 4, 0, 5, LanguageItem.SymmetryToolTip),
					null, null, null, null,
					new BoolParameter(LanguageItem.Alternate, true, LanguageItem.AlternateToolTip),
					new BoolParameter(LanguageItem.Inverted, false, LanguageItem.InvertedToolTip),
					new BoolParameter(LanguageItem.Thread, true, LanguageItem.ThreadToolTip),
					new BoolParameter(LanguageItem.Border, false, LanguageItem.BorderToolTip),
					new BoolParameter(LanguageItem.DoubleBorder, false, LanguageItem.DoubleBorderToolTip),
					new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.Color1),
					new ColorParameter(Color.FromArgb(220, 20, 60), LanguageItem.Color2),
					new ColorParameter(Color.FromArgb(249, 224, 140), LanguageItem.Color3),
					new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.Color4),
					null, null, null, null, null);
			}

			// The tiles are rebuilt on every Init call, after the parameters, in order of growing
			// side.
			int i = 0;

			square[i++] = new SquareTile(4, "0001010101001111");

			square[i++] = new SquareTile(6, "000001011101010001010111010000111111");

			square[i++] = new SquareTile(8, "0000000101111101010001010101010101010001010111110100000011111111");

			square[i++] = new SquareTile(10, "0000000001011111110101000001010101110101010100010101010111010101000001010111111101000000001111111111");

			square[i++] = new SquareTile(12, "000000000001011111111101010000000101010111110101010100010101010101010101010101000101010101111101010100000001010111111111010000000000111111111111");

			square[i++] = new SquareTile(14, "0000000000000101111111111101010000000001010101111111010101010000010101010101110101010101010001010101010101110101010101000001010101011111110101010000000001010111111111110100000000000011111111111111");
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Int1 ends up in 4..20 and Int2 in 0..5, replacing whatever info.RandomValues chose
			// for them.
			info.Int1 = 4 + rand.Next(17);
			info.Int2 = rand.Next(TURN_COUNT);
			info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
		}

		public override IFilter Clone()
		{
			Meander meander = new Meander(effectType);
			return info.Clone(meander);
		}

		public override int GetParamCount()
		{
			return 24;
		}

		/// <summary>
		/// Splits 24 indexes into four groups of six: the offset within a group picks the tile and
		/// the group picks the flags, while Int1 is fixed at 6. For example, index 14 gives tile 2
		/// with the third group's flags.
		/// </summary>
		public override void SetParam(int index)
		{
			if (effectType == EffectType.MeanderBorder)
			{
				if (index < 6)
				{
					info.Int2 = index;
					info.Bool1 = false;
					info.Bool2 = false;
				}
				else if (index < 12)
				{
					info.Int2 = index - 6;
					info.Bool1 = false;
					info.Bool2 = true;
				}
				else if (index < 18)
				{
					info.Int2 = index - 12;
					info.Bool1 = true;
					info.Bool2 = false;
				}
				else
				{
					info.Int2 = index - 18;
					info.Bool1 = true;
					info.Bool2 = true;
				}
				// In border mode Bool1 is set false after the group choice, so only Bool2 differs
				// between groups there.
				info.Bool1 = false;
				info.Int1 = 6;
			}
			else
			{
				if (index < 6)
				{
					info.Int2 = index;
					info.Bool3 = false;
					info.Bool4 = false;
					info.Bool5 = false;
				}
				else if (index < 12)
				{
					info.Int2 = index - 6;
					info.Bool3 = true;
					info.Bool4 = false;
					info.Bool5 = false;
				}
				else if (index < 18)
				{
					info.Int2 = index - 12;
					info.Bool3 = false;
					info.Bool4 = true;
					info.Bool5 = false;
				}
				else
				{
					info.Int2 = index - 18;
					info.Bool3 = false;
					info.Bool4 = true;
					info.Bool5 = true;
				}
				info.Int1 = 6;
				info.Bool1 = false;
				info.Bool2 = false;
			}
		}

		public override String GetParamName(int language, int index)
		{
			// SetParam writes into info, so naming a preset also applies it.
			SetParam(index);
			if (effectType == EffectType.MeanderBorder)
			{
				return info.TextIntBool(language, 2, 1, 2);
			}
			else
			{
				return info.TextIntBool(language, 2, 4);
			}
		}

		/// <summary>
		/// Returns true for every MeanderBorder, and for MeanderThread only when Bool4 is set;
		/// every other effect type gets false.
		/// </summary>
		private bool Border
		{
			get
			{
				if (effectType == EffectType.MeanderBorder)
				{
					return true;
				}
				else if (effectType == EffectType.MeanderThread)
				{
					if (info.Bool4)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Returns true in border mode when Bool2 is set, and in thread mode only when both Bool4
		/// and Bool5 are set.
		/// </summary>
		private bool DoubleBorder
		{
			get
			{
				if (effectType == EffectType.MeanderBorder)
				{
					if (info.Bool2)
					{
						return true;
					}
				}
				else if (effectType == EffectType.MeanderThread)
				{
					if (info.Bool4 && info.Bool5)
					{
						return true;
					}
				}
				return false;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// ApplyMeander subtracts 2 from this value when drawing a border, so the minimum of 3
			// keeps at least one repeat.
			int tileSize = Border ? Math.Max(3, info.Int1) : info.Int1;
			if (DoubleBorder)
			{
				Bitmap tmp = ApplyMeander(srcImg, tileSize, info.Color1, info.Color2);
				// The second pass takes the first result as its source, so its frame surrounds the
				// first one. The intermediate is disposed afterwards.
				Bitmap dst = ApplyMeander(tmp, tileSize + 2, info.Color3, info.Color4);
				Utility.DisposeImage(ref tmp);
				return dst;
			}
			else
			{
				return ApplyMeander(srcImg, tileSize, info.Color1, info.Color2);
			}
		}

		/// <summary>
		/// int1 is the number of tile repeats across the width, so the pattern spans int1 * tile
		/// side cells horizontally.
		/// </summary>
		private Bitmap ApplyMeander(Bitmap srcImg, int int1, Color c1, Color c2)
		{
			int w = srcImg.Width, h = srcImg.Height;
			SquareTile tile = square[info.Int2];
			int size = tile.size;
			// In border mode only Bool1 is read, as invert. Otherwise Bool1, Bool2 and Bool3 give
			// alternate, invert and thread.
			bool alternate = false, invert, thread = false;
			int tileSize = int1;
			if (effectType == EffectType.MeanderBorder)
			{
				invert = info.Bool1;
			}
			else
			{
				alternate = info.Bool1;
				invert = info.Bool2;
				thread = info.Bool3;
			}
			if (Border)
			{
				alternate = false;
				thread = false;
				tileSize -= 2;
			}
			// sizeN is the pixel size of one cell, at least 1. yCount follows the image's aspect
			// ratio, rounded down to whole tiles and never below one tile. For example, 800x600
			// with tileSize 8 and tile side 4 gives xCount 32, sizeN 25, yCount 24 and t = 6 tile
			// rows.
			int sizeN = Math.Max(1, w / (tileSize * size));
			int xCount = tileSize * size;
			int yCount = xCount * h / w;
			yCount = yCount < size ? size : yCount - yCount % size;
			int t = yCount / size;
			if (thread)
			{
				// Each tile row gains two extra cell rows as a gap, so the example's 24 rows
				// become 36.
				yCount += t * 2;
			}
			Bitmap dstImg;
			int xCountBorder = xCount, yCountBorder = yCount;
			// For a border, both counts grow by one tile on each side and are saved. Only one
			// strip is drawn here, one tile high and as long as the longer side, and it is later
			// rotated onto all four edges.
			if (Border)
			{
				xCount += 2 * size;
				yCount += 2 * size;
				xCountBorder = xCount;
				yCountBorder = yCount;
				xCount = Math.Max(xCount, yCount);
				yCount = size;
			}
			// The background takes the colour not used for cells, so invert swaps which colour
			// fills the 0 cells.
			dstImg = MyImage.NewImage(srcImg, xCount * sizeN, yCount * sizeN, invert ? c1 : c2);
			Graphics graphics = Graphics.FromImage(dstImg);
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			// The brush starts with Color3 for the thread lines and is switched to the cell colour
			// afterwards.
			SolidBrush brush = new SolidBrush(info.Color3);
			brush.Color = info.Color3;
			if (thread)
			{
				for (int y = 0; y < t; y++)
				{
					// Each thread line is one cell tall at cell row (y+1)*(size+2)-2, which is
					// rows 4, 10, 16 and so on for side 4, the first row of each gap.
					int yy = ((y + 1) * (size + 2) - 2) * sizeN;
					graphics.FillRectangle(brush, 0, yy, dstImg.Width, sizeN);
				}
			}
			brush.Color = invert ? c2 : c1;
			for (int x = 0; x < xCount; x++)
			{
				for (int y = 0; y < yCount; y++)
				{
					int tileIndex = 0;
					// In alternate mode every odd tile row reads the tile shifted by half its
					// side, so neighbouring rows are offset like brickwork.
					if (alternate && (y / size) % 2 == 1)
					{
						tileIndex = tile.tiles[(x + size / 2) % size, y % size];
		}
		else
		{
						tileIndex = tile.tiles[x % size, y % size];
		}
					// Only 0 cells are painted; 1 cells keep the background colour.
					if (tileIndex == 0)
					{
						int r = y / size;
						if (thread)
						{
							// Adding r*2 pushes tile row r down past the r two-row gaps inserted
							// above it.
							graphics.FillRectangle(brush, x * sizeN, (y + r * 2) * sizeN, sizeN, sizeN);
						}
		else
		{
							graphics.FillRectangle(brush, x * sizeN, y * sizeN, sizeN, sizeN);
						}
	}
				}
			}
			graphics.Dispose();
			graphics = null;
			// Restores the saved counts and builds a canvas one cell larger than the frame. The
			// strip is then drawn along each edge in turn.
			if (Border)
			{
				xCount = xCountBorder;
				yCount = yCountBorder;
				Bitmap borderImg = (Bitmap)dstImg.Clone();
				Utility.DisposeImage(ref dstImg);
				dstImg = MyImage.NewImage(srcImg, (xCount + 1) * sizeN, (yCount + 1) * sizeN, invert ? c1 : c2);
				graphics = Graphics.FromImage(dstImg);
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				// topleft
				graphics.DrawImage(borderImg, 0, 0);
				// topright
				borderImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				// Each 90-degree rotation turns the strip onto the next edge clockwise: right,
				// bottom, left, and finally back to the top.
				graphics.DrawImage(borderImg, (xCount + 1 - size) * sizeN, 0);
				// bottomright
				borderImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				graphics.DrawImage(borderImg, dstImg.Width - borderImg.Width, (yCount + 1 - size) * sizeN);
				// bottomleft
				borderImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				graphics.DrawImage(borderImg, 0, dstImg.Height - borderImg.Height);
				// topleft
				borderImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				// Redraws the first two tiles of the top strip over the top-left corner after the
				// other edges have been placed.
				graphics.DrawImage(borderImg, new Rectangle(0, 0, size * 2 * sizeN, size * sizeN), 0, 0, size * 2 * sizeN, size * sizeN, GraphicsUnit.Pixel);
				// topmiddle
				graphics.FillRectangle(brush, (xCount + 1 - size) * sizeN, 0, sizeN, sizeN);
				// right
				graphics.FillRectangle(brush, dstImg.Width - sizeN, (yCount + 1 - size) * sizeN, sizeN, sizeN);
				// bottommiddle
				graphics.FillRectangle(brush, (size - 1) * sizeN, dstImg.Height - sizeN, sizeN, sizeN);
				// left
				graphics.FillRectangle(brush, 0, (size - 1) * sizeN, sizeN, sizeN);
				// center
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
				// The source is scaled with bicubic interpolation into the inner area, one tile in
				// from each edge.
				graphics.DrawImage(srcImg, new Rectangle(size * sizeN, size * sizeN, (xCount - 2 * size + 1) * sizeN, (yCount - 2 * size + 1) * sizeN), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
				graphics.Dispose();
				graphics = null;
				Utility.DisposeImage(ref borderImg);
				// final shift
				borderImg = MyImage.NewImage(srcImg, (xCount + 3) * sizeN, (yCount + 3) * sizeN, invert ? c1 : c2);
				graphics = Graphics.FromImage(borderImg);
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				graphics.DrawImage(dstImg, sizeN, sizeN);
				graphics.Dispose();
				graphics = null;
				Utility.DisposeImage(ref dstImg);
				dstImg = borderImg;
			}
			brush.Dispose();
			brush = null;
			// The finished pattern is combined with the untouched source through ApplyBrush.
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
