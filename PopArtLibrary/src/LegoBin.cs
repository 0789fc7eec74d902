/*
 * Turns an image into a mosaic of bricks in three variants chosen by effectType: Lego, Ministeck
 * and Bricks. LegoBase.Init pixelates the source into cells of Int1 pixels and sizes the shared
 * colors and done grids. Apply then posterizes the image, samples one colour per cell, may snap it
 * to a palette, and fills the cells. It then walks the grid row by row, merging equal-coloured
 * neighbours into bricks whose shapes depend on the variant. MatchColors refuses cells already
 * marked done, which keeps bricks from overlapping. Lego then adds studs and Ministeck a
 * brightness/contrast pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{	
	//Effects: Lego

	public class Lego : LegoBase
    {
		/// <summary>
		/// The defaults depend on effectType, so the constructor sets effectType before calling
		/// Init. For the Lego variant the second switch enhances colours, and for the other
		/// variants it generates a reference image.
		/// </summary>
		public override void Init()
		{
			info.Initialize(
				base.effectType,
				false, false, true,
				new IntParameter[]
				{
					new IntParameter(LanguageItem.size, effectType == EffectType.Lego ? 20 : 15, 8, 200, LanguageItem.brickSizePixels, "px"),
					new IntParameter(LanguageItem.resolution, effectType == EffectType.Lego ? 220 : 255, 1, 255, LanguageItem.representationResolution, "")
				},
				new BoolParameter[]
				{
					new BoolParameter(LanguageItem.perspectiveView, false, LanguageItem.perspectiveView_Desc),
					(effectType == EffectType.Lego) ? new BoolParameter(LanguageItem.enhanceColors, true, LanguageItem.EnhanceColors_Desc) : new BoolParameter(LanguageItem.generateReferenceImage, true, LanguageItem.generateReferenceImage_Desc)
				}
			);
		}

		/// <summary>
		/// Randomizes everything first, then overrides the cell size and the posterize level with
		/// their own ranges.
		/// </summary>
		public override void RandomValues()
        {
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 10, 41);
			info.Int2 = 155 + Utility.Rand(rand, 101);
		}
		
		public override IFilter Clone() => Clone(new Lego(effectType));

		// #########################################################################

		GaussianBlur gaussianBlur = new GaussianBlur(8);
        Sharpen sharpen = new Sharpen();
        DropShadow dropShadow = new DropShadow();
        BrightnessContrast brightnessContrast = new BrightnessContrast(0, 105);

        Color[] legoColors = null;
        Color[] ministeckColors = null;

		public Lego(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override int GetParamCount() => 20;
		public override int GetParamMainIndex() => 3;

		/// <summary>
		/// Twenty presets, where 10 to 19 repeat the values of 0 to 9. For example, index 13 gives
		/// Int1 = 16 and Int2 = 190.
		/// </summary>
		public override void SetParam(int index)
		{
			if (index < 10)
			{
				info.Int1 = 10 + 2 * index;
				info.Int2 = 175 + 5 * index;
			}
			else
			{
				info.Int1 = 10 + 2 * (index - 10);
				info.Int2 = 175 + 5 * (index - 10);
			}
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt12(language);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			try
			{
				// Sets s, cx, cy, colors and done, which every later step reads, so it must run
				// before anything else in Apply.
				Bitmap copyImg = Init(srcImg);

				posterize.info.Int1 = info.Int2;
				posterize.Apply(ref copyImg);

				for (int i = 0; i < this.cx; i++)
				{
					for (int j = 0; j < this.cy; j++)
					{
						// Each cell's colour is taken from its top-left pixel; after pixelation
						// the whole cell shares that colour.
						Color c = copyImg.GetPixel(i * s, j * s);

						// For Bricks neither palette branch matches, so Bricks colours stay as
						// posterized.
						if (info.Bool2 || effectType == EffectType.Bricks)
						{
							if (effectType == EffectType.Lego) c = GetLegoColor(c);
							else if (effectType == EffectType.Ministeck) c = GetMinisteckColor(c);
						}

						// Colour classes: almost black becomes 16,16,16 unless Bool1 is set, dark
						// stays black under Bool1 or is scaled otherwise, and very light becomes
						// pure white. Cells that land on the same value later merge into bigger
						// bricks.
						if (c.R < 16 && c.G < 16 && c.B < 16 && !info.Bool1)
							colors[i, j] = Color.FromArgb(16, 16, 16);
						else if (c.R <= 32 && c.G <= 32 && c.B <= 32)
							colors[i, j] = info.Bool1 ? Color.Black : c.MultiplyColor(2, 1);
						else if (c.R > 224 && c.G > 224 && c.B > 224)
							colors[i, j] = Color.White;
						else colors[i, j] = c;
						done[i, j] = false;
					}
				}

				Graphics g = Graphics.FromImage(copyImg);

				g.SmoothingMode = SmoothingMode.None;

				SolidBrush brush = new SolidBrush(Color.Black);

				for (int i = 0; i < cx; i++)
				{
					for (int j = 0; j < cy; j++)
					{
						// This first pass paints every cell flat, and the brick pass below draws
						// outlines and bevels on top of it.
						if (!info.Bool1 && effectType != EffectType.Lego)
							brush.Color = colors[i, j].MultiplyColor(6, 12);
						else
							brush.Color = colors[i, j];

						g.FillRectangle(brush, i * s, j * s, s, s);
					}
				}

				g.SmoothingMode = (info.Bool1 || effectType == EffectType.Bricks) ? SmoothingMode.None : SmoothingMode.AntiAlias;

				// Outline width scales with the cell size, with a minimum of 1. For example, s =
				// 20 gives 0.67, raised to 1, for Lego or Bool1, and 1.0 for the others.
				float border = Math.Max(1, (info.Bool1 || effectType == EffectType.Lego) ? s / 30f : s / 20f);

				Pen p1 = new Pen(Color.FromArgb(info.Bool1 ? 128 : 64, 0, 0, 0), border);
				Pen p2 = new Pen(Color.FromArgb(32, 0, 0, 0), border);
				brush.Color = Color.FromArgb(48, 0, 0, 0);

				for (int j = 0; j < cy; j++)
				{
					for (int i2 = 0; i2 < cx; i2++)
					{
						if (done[i2, j]) continue;
						Color c = colors[i2, j];

						//set max size
						int max = 2;
						// Lego picks the longest brick at random. With Rand returning 0–2 the
						// limit is 2, 3–4 gives 3, 5–6 gives 6 and any higher value gives 4.
						// Bricks keeps max = 2.
						if (effectType == EffectType.Lego)
						{
							max = Utility.Rand(rand, 10);
							if (max < 3) max = 2;
							else if (max < 5) max = 3;
							else if (max < 7) max = 6;
							else max = 4;
						}
						else if (effectType == EffectType.Ministeck)
						{
							max = Utility.Rand(rand, 2, 2);
							if (max == 3) max = Utility.Rand(rand, 2, 2);
						}

						//get width
						int _width = GetX(i2, j, max);
						// Bricks only ever spans one row, so its cells are marked done at once.
						if (effectType == EffectType.Bricks)
							for (int i = 0; i < _width; i++) done[i2 + i, j] = true;

						//set max height
						int _height = 1;
						int diagonal = 0;

						if (effectType == EffectType.Lego)
						{
							// Narrow Lego bricks may grow taller at random. Each column of the
							// brick counts matching cells downward, and the smallest count becomes
							// the height, so the brick stays a full rectangle of one colour.
							max = _width <= 2 ? 2 + Utility.Rand(rand, 5) : 2;
							if (max == 5) max = 4;

							int[] heights = new int[_width];

							for (int i = 0; i < _width; i++)
							{
								heights[i] = 1;

								for (int j2 = j + 1; j2 < j + max; j2++)
								{
									if (!MatchColors(i2, j, i2 + i, j2)) break;
									heights[i]++;
								}
							}

							_height = heights[0];
							for (int i = 1; i < heights.Length; i++)
								if (heights[i] < _height) _height = heights[i];
							if (_height == 5) _height = 4;

							// All covered cells are marked only after the height is fixed, because
							// MatchColors rejects done cells and would otherwise cut the scan
							// short.
							for (int i = 0; i < _width; i++)
								for (int j2 = 0; j2 < _height; j2++)
									done[i2 + i, j + j2] = true;
						}
						else if (effectType == EffectType.Ministeck)
						{
							// Ministeck pieces are 1x3, 2x2, 2x1, 1x2, 1x1, or three-cell L shapes
							// recorded in diagonal (1 to 4). Each test compares cells against the
							// start cell (i2, j).
							_height = 1;
							for (int i = 0; i < _width; i++) done[i2 + i, j] = true;

							if (_width == 3)
							{

							}
							else if (_width == 2)
							{
								// With two cells in the row: if both cells below match, the piece
								// is a 2x2 square. If only the cell under the left one matches, it
								// is L shape 4, and if only the cell under the right one matches,
								// it is L shape 3.
								if (MatchColors(i2, j, i2, j + 1) && MatchColors(i2, j, i2 + 1, j + 1))
								{
									_height = 2;
									done[i2, j + 1] = done[i2 + 1, j + 1] = true;
								}
								else if (MatchColors(i2, j, i2, j + 1))
								{
									diagonal = 4;
									done[i2, j + 1] = true;
								}
								else if (MatchColors(i2, j, i2 + 1, j + 1))
								{
									diagonal = 3;
									done[i2 + 1, j + 1] = true;
								}
							}
							else if (_width == 1)
							{
								// With one cell in the row, the order of tests decides the shape.
								// A straight run of three is tried first, then an L that adds the
								// lower-left cell (1) or the lower-right cell (2), then a vertical
								// pair, then a single cell. Marking i2 - 1 is reached only after
								// MatchColors has confirmed that the index is inside the grid.
								if (MatchColors(i2, j, i2, j + 1) && MatchColors(i2, j, i2, j + 2))
								{
									_height = 3;
									done[i2, j + 1] = done[i2, j + 2] = true;
								}
								else if (MatchColors(i2, j, i2, j + 1) && MatchColors(i2, j, i2 - 1, j + 1))
								{
									diagonal = 1;
									done[i2, j + 1] = done[i2 - 1, j + 1] = true;
								}
								else if (MatchColors(i2, j, i2, j + 1) && MatchColors(i2, j, i2 + 1, j + 1))
								{
									diagonal = 2;
									done[i2, j + 1] = done[i2 + 1, j + 1] = true;
								}
								else if (MatchColors(i2, j, i2, j + 1))
								{
									_height = 2;
									done[i2, j + 1] = true;
								}
								else
								{
									_height = 1;
								}
							}
						}

						if (!info.Bool1 && effectType == EffectType.Ministeck)
							p1.Color = Color.FromArgb(160 + Utility.Rand(rand, 65), 0, 0, 0);

						Rectangle rectangle = new Rectangle(i2 * s, j * s, _width * s, _height * s);

						Point[] points1 = null;
						Point[] points2 = null;
						Point[] points3 = null;
						Point[] points4 = null;
						Point[] points5 = null;

						// dX and dY give, in cell units, the six corners of the L outline, counted
						// from (i2, j). d2 and d12 are the x and y signs that move each corner
						// inward. For shape 1 the corners (0,0), (1,0), (1,2), (-1,2), (-1,1),
						// (0,1) cover the start cell and the two cells below it on the left.
						if (diagonal != 0)
						{
							int[] dX = null;
							int[] dY = null;
							int[] d2 = null;
							int[] d12 = null;

							//top
							if (diagonal == 1)
							{
								dX = new int[] { 0, 1, 1, -1, -1, 0 };
								dY = new int[] { 0, 0, 2, 2, 1, 1 };

								d2 = new int[] { 1, -1, -1, 1, 1, 1 };
								d12 = new int[] { 1, 1, -1, -1, 1, 1 };
							}
							//left
							else if (diagonal == 2)
							{
								dX = new int[] { 0, 1, 1, 2, 2, 0 };
								dY = new int[] { 0, 0, 1, 1, 2, 2 };

								d2 = new int[] { 1, -1, -1, -1, -1, 1 };
								d12 = new int[] { 1, 1, 1, 1, -1, -1 };
							}
							//right
							else if (diagonal == 3)
							{
								dX = new int[] { 0, 2, 2, 1, 1, 0 };
								dY = new int[] { 0, 0, 2, 2, 1, 1 };
								
								d2 = new int[] { 1, -1, -1, 1, 1, 1 };
								d12 = new int[] { 1, 1, -1, -1, -1, -1 };
							}
							//bottom
							else if (diagonal == 4)
							{
								dX = new int[] { 0, 2, 2, 1, 1, 0 };
								dY = new int[] { 0, 0, 1, 1, 2, 2 };

								d2 = new int[] { 1, -1, -1, -1, -1, 1 };
								d12 = new int[] { 1, 1, -1, -1, -1, -1 };

							}

							points1 = new Point[6];
							points2 = new Point[6];
							points3 = new Point[6];
							points4 = new Point[6];
							points5 = new Point[6];

							for (int i = 0; i < 6; i++)
							{
								points1[i] = new Point((i2 + dX[i]) * s, (j + dY[i]) * s);
								// The inset base grows with the piece size. For example, s = 20
								// with a 1x1 rectangle gives (20 + 20) / 18 = 2, so the four inner
								// outlines move 3, 4, 5 and 6 pixels inward.
								int d = Math.Max(1, (rectangle.Width + rectangle.Height) / 18);

								if (effectType != EffectType.Lego && !info.Bool1)
								{
									points2[i] = new Point((i2 + dX[i]) * s + d2[i] * (d + 1), (j + dY[i]) * s + d12[i] * (d + 1));
									points3[i] = new Point((i2 + dX[i]) * s + d2[i] * (d + 2), (j + dY[i]) * s + d12[i] * (d + 2));
									points4[i] = new Point((i2 + dX[i]) * s + d2[i] * (d + 3), (j + dY[i]) * s + d12[i] * (d + 3));
									points5[i] = new Point((i2 + dX[i]) * s + d2[i] * (d + 4), (j + dY[i]) * s + d12[i] * (d + 4));
								}
							}
						}

						// With Bool1, bricks get only a flat outline, dark grey on dark bricks so
						// it stays visible. Otherwise DrawRectangle paints bevel layers.
						if (info.Bool1)
						{
							if (c.R <= 32 && c.G <= 32 && c.B <= 32)
								p1.Color = Color.FromArgb(48, 48, 48);
							else
								p1.Color = Color.Black;

							if (points1 == null) g.DrawRectangle(p1, rectangle);
							else g.DrawPolygon(p1, points1);
						}
						else
						{
							if (c.R <= 32 && c.G <= 32 && c.B <= 32)
								p1.Color = Color.FromArgb(16, 16, 16);
							else
								p1.Color = Color.FromArgb(64, 0, 0, 0);

							if (points1 == null)
							{
								DrawRectangle(g, p1, c, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

								if (effectType == EffectType.Lego)
								{
									// Each test draws a fresh random number, and the first zero
									// out of 15 adds a faint outline one pixel larger or smaller.
									// This varies the brick edges a little.
									int n = 15;
									if (Utility.Rand(rand, n) == 0) DrawRectangle(g, p2, c, i2 * s, j * s, _width * s + 1, _height * s + 1);
									else if (Utility.Rand(rand, n) == 0) DrawRectangle(g, p2, c, i2 * s, j * s, _width * s + 1, _height * s - 1);
									else if (Utility.Rand(rand, n) == 0) DrawRectangle(g, p2, c, i2 * s, j * s, _width * s - 1, _height * s + 1);
									else if (Utility.Rand(rand, n) == 0) DrawRectangle(g, p2, c, i2 * s, j * s, _width * s - 1, _height * s - 1);
								}
							}
							else
							{
								DrawRectangle(g, p1, c, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, points2, points3, points4, points5);
							}
						}
					}
				}

				if (effectType == EffectType.Lego)
				{
					// The stud circle is inset 9/42 of a cell and is 24/42 of a cell wide. For
					// example, s = 42 gives an offset of 9 and a diameter of 24.
					RectangleF rf = new RectangleF(s * 9f / 42f, s * 9f / 42f, s * 24f / 42f, s * 24f / 42f);

					if (info.Bool1)
					{
						g.SmoothingMode = SmoothingMode.AntiAlias;

						Pen p = new Pen(Color.Black, Math.Max(1, (rf.Width + rf.Height) / 40f));
						
						for (int j = 0; j < cy; j++)
						{
							for (int i = 0; i < cx; i++)
							{
								Color c = colors[i, j];
								if (c.R <= 32 && c.G <= 32 && c.B <= 32)
									p.Color = Color.FromArgb(48, 48, 48);
								else if (c.R >= 224 && c.G >= 224 && c.B >= 224)
									p.Color = Color.FromArgb(208, 208, 208);
								else
									p.Color = Color.FromArgb(
										Math.Min(255, c.R * 8 / 7),
										Math.Min(255, c.G * 8 / 7),
										Math.Min(255, c.B * 8 / 7)
									);

								g.DrawEllipse(p, i * s + rf.X, j * s + rf.Y, rf.Width, rf.Height);
							}
						}

						p.Dispose();
						p = null;
					}
					else
					{ 
						// Apply takes copyImg by ref, so g is disposed and recreated on the bitmap
						// that copyImg refers to after blurring and sharpening.
						gaussianBlur.info.Int1 = 6;
						gaussianBlur.Apply(ref copyImg);
						sharpen.Apply(ref copyImg);
						g.Dispose();

						g = Graphics.FromImage(copyImg);
						g.SmoothingMode = SmoothingMode.AntiAlias;

						Bitmap img, temp;
						temp = MyImage.NewImage(srcImg, s, s);
						Graphics tempG = Graphics.FromImage(temp);
						tempG.SmoothingMode = SmoothingMode.AntiAlias;

						// The shadow offset and blur grow with the cell size. For example, s = 20
						// gives offsets -2 and 2 and blur values of 10.
						int shadowSize = 1 + Math.Max(1, s / 20);
						dropShadow.info.Int1 = -shadowSize;
						dropShadow.info.Int2 = shadowSize;
						dropShadow.info.Int3 = 5 + s / 4;
						dropShadow.info.Int4 = 5 + s / 4;

						List<KeyValuePair<string, Bitmap>> bitmaps = new List<KeyValuePair<string, Bitmap>>();

						for (int j = 0; j < cy; j++)
						{
							for (int i = 0; i < cx; i++)
							{
								// Stud images are cached by hex colour, so each distinct colour is
								// rendered and shadowed once. The search through the list is
								// linear.
								string id = ColorSpaceConverter.Color2HEX(colors[i, j]);
								img = null;

								foreach (var item in bitmaps)
								{
									if (item.Key == id)
									{
										img = item.Value;
										break;
									}
								}

								if (img == null)
								{
									// temp is cleared before each new stud, because the same
									// bitmap and Graphics are reused for every colour.
									MyImage.MakeTransparent(temp);

									Color color = colors[i, j];

									// Darker colours get a stronger multiplier so their studs stay
									// visible against the brick.
									if (color.R < 8 && color.G < 8 && color.B < 8)
										brush.Color = Color.FromArgb(16, 16, 16);
									else if (color.R < 32 && color.G < 32 && color.B < 32)
										brush.Color = color.MultiplyColor(15, 10);
									else if (color.R < 64 && color.G < 64 && color.B < 64)
										brush.Color = color.MultiplyColor(11, 10);
									else brush.Color = color.MultiplyColor(21, 20);

									tempG.FillEllipse(brush, rf);
										
									img = dropShadow.Apply(temp);
									bitmaps.Add(new KeyValuePair<string, Bitmap>(id, img));
								}

								if (img != null)
									g.DrawImage(img, i * s - (img.Width - s) / 2 - 1, j * s - (img.Height - s) / 2);
							}
						}

						// The cached stud bitmaps are disposed once every cell has been drawn.
						foreach (var item in bitmaps)
						{
							Bitmap img2 = item.Value;
							Utility.DisposeImage(ref img2);
						}
					}
				}
				else if (effectType == EffectType.Ministeck)
				{
					brightnessContrast.Apply(ref copyImg);
				}

				p1.Dispose();
				p1 = null;

				p2.Dispose();
				p2 = null;

				brush.Dispose();
				brush = null;

				g.Dispose();
				g = null;

				return ApplyBrush(srcImg, copyImg);
			}
			catch (Exception e)
			{
				// Any failure is reported through ErrorBoxDev and the filter returns null instead
				// of an image.
				MyMsgBox.ErrorBoxDev(e);
			}
			return null;
		}

		private void DrawRectangle(Graphics g, Pen pen, Color color, int x, int y, int width, int height)
		{
			DrawRectangle(g, pen, color, x, y, width, height, null, null, null, null);
		}

		/// <summary>
		/// Lego only gets an outline. The other variants get four nested layers, from
		/// MultiplyColor(20, 17) down to the plain colour, each drawn with a round-joined pen and
		/// then filled. For example, a 20x20 cell gives borderSize 2, raised to 3, so r1 is 14x14
		/// and r4 is 8x8.
		/// </summary>
		private void DrawRectangle(Graphics g, Pen pen, Color color, int x, int y, int width, int height, Point[] points1, Point[] points2, Point[] points3, Point[] points4)
		{
			if (effectType == EffectType.Lego)
			{
				g.DrawRectangle(pen, x, y, width, height);
			}
			else
			{
				int borderSize = Math.Max(1, (width + height) / 18);
				SolidBrush brush = new SolidBrush(color);
				Pen p = new Pen(brush.Color, Math.Max(1, 2 * borderSize));
				p.LineJoin = LineJoin.Round;

				if (points1 == null)
				{
					borderSize++;
					Rectangle r1 = new Rectangle(x + borderSize, y + borderSize, width - 2 * borderSize, height - 2 * borderSize);
					Rectangle r2 = new Rectangle(x + borderSize + 1, y + borderSize + 1, width - 2 * borderSize - 2, height - 2 * borderSize - 2);
					Rectangle r3 = new Rectangle(x + borderSize + 2, y + borderSize + 2, width - 2 * borderSize - 4, height - 2 * borderSize - 4);
					Rectangle r4 = new Rectangle(x + borderSize + 3, y + borderSize + 3, width - 2 * borderSize - 6, height - 2 * borderSize - 6);

					brush.Color = color.MultiplyColor(20, 17);
					p.Color = brush.Color;
					g.DrawRectangle(p, r1);
					g.FillRectangle(brush, r1);

					brush.Color = color.MultiplyColor(20, 18);
					p.Color = brush.Color;
					g.DrawRectangle(p, r2);
					g.FillRectangle(brush, r2);

					brush.Color = color.MultiplyColor(20, 19);
					p.Color = brush.Color;
					g.DrawRectangle(p, r3);
					g.FillRectangle(brush, r3);

					brush.Color = color;
					p.Color = brush.Color;
					g.DrawRectangle(p, r4);
					g.FillRectangle(brush, r4);
				}
				else
				{
					brush.Color = color.MultiplyColor(20, 17);
					p.Color = brush.Color;
					g.DrawPolygon(p, points1);
					g.FillPolygon(brush, points1);

					brush.Color = color.MultiplyColor(20, 18);
					p.Color = brush.Color;
					g.DrawPolygon(p, points2);
					g.FillPolygon(brush, points2);

					brush.Color = color.MultiplyColor(20, 19);
					p.Color = brush.Color;
					g.DrawPolygon(p, points3);
					g.FillPolygon(brush, points3);

					brush.Color = color;
					p.Color = brush.Color;
					g.DrawPolygon(p, points4);
					g.FillPolygon(brush, points4);
				}

				p.Dispose();
				p = null;
			}
		}

		/// <summary>
		/// The palette is copied from ColorSpace.Lego once on first use, and every call then
		/// returns the nearest palette entry.
		/// </summary>
		private Color GetLegoColor(Color color)
		{
			if (legoColors == null)
			{
				LegoColor[] legoColors = ColorSpace.Lego.colors;
				this.legoColors = new Color[legoColors.Length];
				for (int i = 0; i < legoColors.Length; i++)
				{
					this.legoColors[i] = legoColors[i].color;
				}
			}
			return MyColor.GetNearestColor(this.legoColors, color);
		}

		private Color GetMinisteckColor(Color color)
		{
			if (ministeckColors == null)
			{
				MinisteckColor[] ministeckColors = ColorSpace.Ministeck.colors;
				this.ministeckColors = new Color[ministeckColors.Length];
				for (int i = 0; i < ministeckColors.Length; i++)
				{
					this.ministeckColors[i] = ministeckColors[i].color;
				}
			}
			return MyColor.GetNearestColor(this.ministeckColors, color);
		}
	}
	
	//#################################################################################
	//#################################################################################

	public class LegoBase : Filter 
	{
		protected Pixelate pixelate = new Pixelate();
		protected Posterize posterize = new Posterize();

		/// <summary>
		/// The grid state is shared between LegoBase.Init, MatchColors, GetX and the derived Apply.
		/// cx and cy are cell counts, s is the cell size in pixels, and done marks cells already
		/// covered by a brick.
		/// </summary>
		protected int cx = 0;
		protected int cy = 0;
		protected int s;
		protected Color[,] colors = null;
		protected bool[,] done = null;

		public override void Init()
		{
		}

		public override IFilter Clone() => Clone(new LegoBase());

		/// <summary>
		/// The grid rounds up so that a partial edge cell still counts. For example, a width of 105
		/// with s = 20 gives cx = 6.
		/// </summary>
		protected Bitmap Init(Bitmap srcImg)
		{
			s = info.Int1;

			pixelate.info.Int1 = this.s;
			Bitmap copyImg = pixelate.Apply(srcImg);
			int width = copyImg.Width;
			int height = copyImg.Height;

			this.cx = width / this.s;
			this.cy = height / this.s;
			if (width % this.s > 0) this.cx++;
			if (height % this.s > 0) this.cy++;

			this.colors = new Color[cx, cy];
			this.done = new bool[cx, cy];
			for (int i = 0; i < cx; i++)
			{
				for (int j = 0; j < cy; j++)
				{
					done[i, j] = false;
				}
			}

			return copyImg;
		}

		/// <summary>
		/// Marks a cell as covered, and ignores coordinates outside the grid.
		/// </summary>
		protected void Done(int i, int j)
		{
			if (i >= 0 && i < this.cx && j >= 0 && j < this.cy)
				this.done[i, j] = true;
		}

		/// <summary>
		/// Returns at least 1 and at most max. For example, with max = 4, if cells i + 1 and i + 2
		/// match but i + 3 does not, the result is 3.
		/// </summary>
		protected int GetX(int i, int j, int max)
		{
			int x = 1;
			for (int i2 = i + 1; i2 < i + max; i2++)
			{
				if (!MatchColors(i, j, i2, j)) break;
				x++;
			}
			return x;
		}

		/// <summary>
		/// Returns false for any coordinate outside the grid or any target cell already in a brick.
		/// Otherwise it compares the two cell colours.
		/// </summary>
		protected bool MatchColors(int x1, int y1, int x2, int y2)
		{
			if (x1 >= 0 && y1 >= 0 && x2 >= 0 && y2 >= 0 && x1 < this.cx && y1 < this.cy && x2 < this.cx && y2 < this.cy)
			{
				if (this.done[x2, y2]) return false;

				return MyColor.IsEqual(this.colors[x1, y1], this.colors[x2, y2]);
			}
			return false;
		}
	}
}
