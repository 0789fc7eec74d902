/*
 * Renders an image as falling-block pieces. Apply snaps each grid cell to the nearest palette
 * color, clears the image to black and scans cells top to bottom. For each uncovered cell it tries
 * to grow a small piece of matching neighbours and draws it square by square with a bevel. With
 * Bool1, black cells stay empty, the top rows are mostly left clear and one random piece is added
 * near the top center. The grid values cx, cy and s and the colors and done arrays come from the
 * base class after Init(srcImg).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
	public class Tetris : LegoBase
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_Tetris;
			base.info.Initialize(this.effectType, false, false, true,
						new IntParameter(LanguageItem.x05d6, 20, 5, 200, LanguageItem.x05d5, "px"), null, null, null,
						new BoolParameter(LanguageItem.x05e6, true, LanguageItem.x05e5),
						null, null, null,
						new ColorParameter(Color.FromArgb(192, 0, 192), LanguageItem.x00ce),
						new ColorParameter(Color.FromArgb(0, 192, 0), LanguageItem.x00cf),
						new ColorParameter(Color.FromArgb(192, 0, 0), LanguageItem.x00d0),
						new ColorParameter(Color.FromArgb(249, 214, 22), LanguageItem.x00d1),
						new ColorParameter(Color.FromArgb(0, 0, 192), LanguageItem.x00d2),
						new ColorParameter(Color.FromArgb(0, 192, 192), LanguageItem.x00d3),
						new ColorParameter(Color.FromArgb(224, 224, 224), LanguageItem.x00d4)
			);
		}
		public override void RandomValues()
		{
			base.info.RandomValues(this.rand);
			base.info.Int1 = Utility.Rand(this.rand, 10, 21);
		}
		public override IFilter Clone()
		{
			return base.Clone((IFilter)(new Tetris()));
		}
		public Tetris() : base()
		{
			this.Init();
		}
		public override int GetParamCount()
		{
			return 20;
		}
		public override int GetParamMainIndex()
		{
			return 0;
		}
		public override void SetParam(int index)
		{
			// Index 0 gives cell size 10, index 19 gives 29; main index 0 is the smallest.
			this.info.Int1 = 10 + index;
		}
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return this.info.TextInt1(language, 1);
		}
		public int Pixelsize
		{
			set
			{
				// Sets the field s directly as well as the stored setting.
				this.info.Int1 = (this.s = value);
			}
		}
		public override Bitmap Apply(Bitmap srcImg)
		{
			try
			{
				Bitmap srcNoBrushImg = base.Init(srcImg);
				for (int cx1 = 0; cx1 < this.cx; cx1++)
				{
					for (int cy1 = 0; cy1 < this.cy; cy1++)
					{
						this.colors[cx1, cy1] = this.GetTetrisColor(srcNoBrushImg.GetPixel(cx1 * this.s, cy1 * this.s));
					}
				}
				Graphics g = Graphics.FromImage(srcNoBrushImg);
				g.SmoothingMode = SmoothingMode.None;
				// Everything not covered by a piece stays black.
				g.Clear(Color.Black);
				SolidBrush brush = new SolidBrush(Color.Black);
				bool showCenter = this.info.Bool1;
				for (int cy1 = 0; cy1 < this.cy; cy1++)
				{
					for (int cx1 = 0; cx1 < this.cx; cx1++)
					{
						if (!this.done[cx1, cy1])
						{
							this.done[cx1, cy1] = true;
							Color color = this.colors[cx1, cy1];

							if (showCenter)
							{
								// With Bool1 the palette includes black (see GetTetrisColor);
								// cells snapped to it are left as empty board, and rows 0–4 are
								// never filled.
								if (ColorSpace.MyColor.IsBlack(color))
									continue;
								if (cy1 < 5)
									continue;
								bool isBlack = false;
								// One draw per row from cy1 up to row 19, and any zero draw skips
								// the cell: row 5 gets fifteen draws, row 10 ten, and rows 20 and
								// below none, so pieces thin out toward the top.
								for (int j = cy1; j < 20; j++)
								{
									if (Utility.Rand(rand, 10) == 0)
									{
										isBlack = true;
										break;
									}
								}
								if (isBlack)
									continue;
							}

							// Small random width limit handed to GetX; its result countX is the
							// width in cells of the piece's first row.
							int maxcy = Utility.Rand(this.rand, 1, 4);
							int countX = GetX(cx1, cy1, maxcy);
							// tetristype becomes the row count of the base rectangle passed to
							// DrawBlock (0 means draw nothing), and tetristype2 selects the extra
							// squares DrawBlock adds around it.
							int tetristype = 0;
							int tetristype2 = 0;
							tetristype = 1;
							for (int j = 0; j < countX; j++)
								this.done[cx1 + j, cy1] = true;
							if (countX == 4)
							{
								tetristype = 1;
							}
							else if (countX == 3)
							{
								tetristype = 1;
								// A three-wide row gains one square below its left, middle or
								// right cell, depending on which one matches first.
								if (MatchColors(cx1, cy1, cx1, cy1 + 1))
								{
									tetristype2 = 1;
								}
								else if (MatchColors(cx1, cy1, cx1 + 1, cy1 + 1))
								{
									tetristype2 = 2;
									done[cx1 + 1, cy1 + 1] = true;
								}
								else if (MatchColors(cx1, cy1, cx1 + 2, cy1 + 1))
								{
									tetristype2 = 3;
									done[cx1 + 2, cy1 + 1] = true;
								}
							}
							else if (countX == 2)
							{
								// Two wide: a 2x2 square if both cells below match; otherwise a
								// one-row piece whose extra squares step down and to the right
								// (shape 4) or down and to the left (shape 5).
								if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1 + 1, cy1 + 1))
								{
									tetristype = 2;
									done[cx1 + 1, cy1 + 1] = done[cx1, cy1 + 1] = true;
								}
								else if (MatchColors(cx1, cy1, cx1 + 1, cy1 + 1) && MatchColors(cx1, cy1, cx1 + 2, cy1 + 1))
								{
									tetristype = 1;
									tetristype2 = 4;
									this.Done(cx1 + 1, cy1 + 1);
									this.Done(cx1 + 2, cy1 + 1);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1 - 1, cy1 + 1))
								{
									tetristype = 1;
									tetristype2 = 5;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1 - 1, cy1 + 1);
								}
								else
								{
									tetristype = showCenter ? 0 : 1;
								}
							}
							else if (countX == 1)
							{
								// A single column first tries a four-tall bar, then three tall
								// with a side square on row 1 or 2, then two tall with two squares
								// in a neighbouring column.
								if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1, cy1 + 2) && MatchColors(cx1, cy1, cx1, cy1 + 3))
								{
									tetristype = 4;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1, cy1 + 2);
									this.Done(cx1, cy1 + 3);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1, cy1 + 2) && MatchColors(cx1, cy1, cx1 + 1, cy1 + 1))
								{
									tetristype = 3;
									tetristype2 = 6;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1, cy1 + 2);
									this.Done(cx1 + 1, cy1 + 1);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1, cy1 + 2) && MatchColors(cx1, cy1, cx1 - 1, cy1 + 1))
								{
									tetristype = 3;
									tetristype2 = 7;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1, cy1 + 2);
									this.Done(cx1 - 1, cy1 + 1);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1, cy1 + 2) && MatchColors(cx1, cy1, cx1 + 1, cy1 + 2))
								{
									tetristype = 3;
									tetristype2 = 8;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1, cy1 + 2);
									this.Done(cx1 + 1, cy1 + 2);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1, cy1 + 2) && MatchColors(cx1, cy1, cx1 - 1, cy1 + 2))
								{
									tetristype = 3;
									tetristype2 = 9;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1, cy1 + 2);
									this.Done(cx1 - 1, cy1 + 2);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1 + 1, cy1 + 1) && MatchColors(cx1, cy1, cx1 + 1, cy1 + 2))
								{
									tetristype = 2;
									tetristype2 = 10;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1 + 1, cy1 + 1);
									this.Done(cx1 + 1, cy1 + 2);
								}
								else if (MatchColors(cx1, cy1, cx1, cy1 + 1) && MatchColors(cx1, cy1, cx1 - 1, cy1 + 1) && MatchColors(cx1, cy1, cx1 - 1, cy1 + 2))
								{
									tetristype = 2;
									tetristype2 = 11;
									this.Done(cx1, cy1 + 1);
									this.Done(cx1 - 1, cy1 + 1);
									this.Done(cx1 - 1, cy1 + 2);
								}
								else
								{
									tetristype = showCenter ? 0 : 1;
								}
							}
							if (showCenter && tetristype != 0)
							{
								// Another random drop whose odds shrink with depth: row 5 draws
								// from 10 values and row 50 from 100.
								if (Utility.Rand(rand, 2 * cy1) == 0)
									tetristype = 0;
							}
							if (!showCenter && tetristype == 0)
								tetristype = 1;
							if (tetristype != 0)
							{
								DrawBlock(g, color, cx1, cy1, countX, tetristype, tetristype2);
							}
						}
					}
				}
				if (showCenter)
				{
					// The extra piece takes one of the seven palette parameters.
					DrawRandomBlock(g, info.colorPar[Utility.Rand(rand, 7)].Value, -1, -1);
				}
				brush.Dispose();
				brush = null;
				g.Dispose();
				g = null;
				return ApplyBrush(srcImg, srcNoBrushImg);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
				// The caller gets null instead of an image after the error is shown.
				return null;
			}
		}
		public void DrawRandomBlock(Graphics g, Color color, int i, int j)
		{
			int sx = 1, sy = 1, block = 0;
			// Draws 0 and 1 give a horizontal or vertical four-bar, 2 and 3 a 2x2 square, and the
			// rest a shape from the tables.
			int f = Utility.Rand(this.rand, 12);
			if (f == 0)
			{
				sx = 4;
				sy = 1;
			}
			else if (f == 1)
			{
				sx = 1;
				sy = 4;
			}
			else if (f == 2 || f == 3)
			{
				sx = 2;
				sy = 2;
			}
			else
			{
				// block selects both the base size and the extra-square shape: block 4 gives a 2x1
				// row plus shape 4, and block 6 gives a 1x3 column plus the square at (i + 1, j +
				// 1).
				block = Utility.Rand(rand, 1, 11);
				int[] abx = { 3, 3, 3, 2, 2, 1, 1, 1, 1, 1, 1 };
				sx = abx[block - 1];
				int[] aby = { 1, 1, 1, 1, 1, 3, 3, 3, 3, 2, 2 };
				sy = aby[block - 1];
			}

			// Negative coordinates center the piece horizontally, at row 0 for the vertical bar
			// and row 1 otherwise.
			if (i < 0 || j < 0)
				DrawBlock(g, color, (cx - sx) / 2, sy == 4 ? 0 : 1, sx, sy, block);
			else
				DrawBlock(g, color, i, j, sx, sy, block);
		}

		void DrawBlock(Graphics g, Color color, int i, int j, int countx, int county, int tetristype)
		{
			for (int si = 0; si < countx; si++)
			{
				for (int sj = 0; sj < county; sj++)
				{
					DrawRectangle(g, color, i + si, j + sj);
				}
			}

			// Extra squares hang off the base rectangle; each number matches the tetristype2
			// chosen in Apply.
			if (tetristype == 1)
				DrawRectangle(g, color, i, j + 1);
			else if (tetristype == 2)
				DrawRectangle(g, color, i + 1, j + 1);
			else if (tetristype == 3)
				DrawRectangle(g, color, i + 2, j + 1);
			else if (tetristype == 4)
			{
				DrawRectangle(g, color, i + 1, j + 1);
				DrawRectangle(g, color, i + 2, j + 1);
			}
			else if (tetristype == 5)
			{
				DrawRectangle(g, color, i, j + 1);
				DrawRectangle(g, color, i - 1, j + 1);
			}
			else if (tetristype == 6)
			{
				DrawRectangle(g, color, i + 1, j + 1);
			}
			else if (tetristype == 7)
			{
				DrawRectangle(g, color, i - 1, j + 1);
			}
			else if (tetristype == 8)
			{
				DrawRectangle(g, color, i + 1, j + 2);
			}
			else if (tetristype == 9)
			{
				DrawRectangle(g, color, i - 1, j + 2);
			}
			else if (tetristype == 10)
			{
				DrawRectangle(g, color, i + 1, j + 1);
				DrawRectangle(g, color, i + 1, j + 2);
			}
			else if (tetristype == 11)
			{
				DrawRectangle(g, color, i - 1, j + 1);
				DrawRectangle(g, color, i - 1, j + 2);
			}
		}

		void DrawRectangle(Graphics g, Color color, int i, int j)
		{
			int x = i * s;
			int y = j * s;
			// Border and bevel widths in pixels: s = 20 gives 1 and 2.
			int sb = Math.Max(1, s / 20);
			int sd = Math.Max(1, s / 10);
			SolidBrush brush = new SolidBrush(Color.Black);
			// The black square is sb larger than a cell, so it overlaps the next cell and leaves a
			// dark seam between squares.
			g.FillRectangle(brush, x, y, s + sb, s + sb);
			brush.Color = ColorSpace.MyColor.MultiplyColor(color, 255, 192);
			g.FillRectangle(brush, x + sb, y + sb, s - sb, s - sb);
			brush.Color = ColorSpace.MyColor.MultiplyColor(color, 128, 192);
			// The triangle shades the lower-right half before the plain-color face is laid on top.
			g.FillPolygon(brush, new Point[] { new Point(x + s, y + sb), new Point(x + s, y + s), new Point(x + sb, y + s) });
			brush.Color = color;
			// The face is inset by sb + sd: with s = 20 it starts 3 px in and is 15 px wide.
			g.FillRectangle(brush, x + sb + sd, y + sb + sd, s - sb - 2 * sd, s - sb - 2 * sd);
			brush.Dispose();
			brush = null;
		}

		Color GetTetrisColor(Color color)
		{
			// An eighth entry, black, exists only with Bool1, so only then can cells map to black.
			Color[] colorlist = new Color[info.Bool1 ? 8 : 7];
			colorlist[0] = base.info.Color1;
			colorlist[1] = base.info.Color2;
			colorlist[2] = base.info.Color3;
			colorlist[3] = base.info.Color4;
			colorlist[4] = base.info.Color5;
			colorlist[5] = base.info.Color6;
			colorlist[6] = base.info.Color7;
			if (info.Bool1)
				colorlist[7] = Color.Black;
			return MyColor.GetNearestColor(colorlist, color);
		}
	}
}
