/*
 * Scatters outlined squares or circles over an image on a grid of dia-pixel cells, where dia is a
 * quarter of Int1. Apply visits each unmarked cell and, about a quarter of the time, places a
 * block of 2 to 4 cells shifted up and left by a random amount. It draws the block's outline
 * through DrawShape, adds a concentric inner outline for blocks over 2 cells, then marks the
 * covered cells. The pen and the palette index live in fields, so colours keep cycling from one
 * call to the next. ApplyBrush merges the drawing with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// RetroPopSquares: Effect 507
	/// </summary>
	public class RetroPopSquares : Filter
	{
		/// <summary>
		/// Shared by Apply and DrawShape; every outline resets its colour and width before drawing.
		/// </summary>
		private Pen pen = new Pen(Color.White, 5f);
		/// <summary>
		/// Palette position advanced before every outline; Apply does not reset it.
		/// </summary>
		private int index = 0;

		public RetroPopSquares()
		{
			Init();
		}

		public override void Init()
		{
			this.effectType = EffectType._507;
			this.info = new FilterInfo(effectType, true, true, true,
				new IntParameter(LanguageItem.IDS_285, 100, 10, 1000, LanguageItem.IDS_133, "px"), // width,
				null, // position 
				null, // scale 
				null, // opacity, 
				new BoolParameter(LanguageItem.IDS_342, false, LanguageItem.IDS_207), // dark tone 
				new BoolParameter(LanguageItem.IDS_281, true, LanguageItem.IDS_223), // antialias 
				new BoolParameter(LanguageItem.IDS_286, false, LanguageItem.IDS_130), // circle shape 
				null, // luminance blend
				
				new ColorParameter(LanguageItem.IDS_353, Color.Black, LanguageItem.IDS_OutsideAreaInfo),	// Outside area
				new ColorParameter(Color.FromArgb(0, 98, 178), LanguageItem.IDS_Color1Info), // Color list
				new ColorParameter(Color.FromArgb(255, 153, 25), LanguageItem.IDS_Color2Info),
				new ColorParameter(Color.FromArgb(232, 17, 45), LanguageItem.IDS_Color3Info),
				new ColorParameter(Color.FromArgb(128, 0, 128), LanguageItem.IDS_Color4Info),
				new ColorParameter(Color.FromArgb(0, 135, 81), LanguageItem.IDS_Color5Info));
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1 =  50 + rand.Next(151);
			info.Bool1 = (rand.Next(100) > 90);
			info.Bool2 = (rand.Next(100) > 25);
			RandomColors();
		}

		public override IFilter Clone()
		{
			return info.Clone(new RetroPopSquares());
		}
		
		public override int GetParamCount()
		{
			return 40;
		}

		public override int GetParamMainIndex()
		{
			return 5;
		}
		
		public override void SetParam(int index)
		{
			// Indices 0..19 give square outlines and 20..39 circles, with Int1 = 40 + 4*(index mod
			// 20), so 40..116; the main index 5 gives squares with Int1 60.
			if (index < 20)
			{
				info.Int1 = 40 + index * 4;
				info.Bool3 = false;
			}
			else
			{
				info.Int1 =  40 + (index - 20) * 4;
				info.Bool3 = true;
			}

			info.Bool1 = false;
			info.Bool2 = true;
			RandomColors();
		}
		
		private void RandomColors()
		{
			if (rand.Next(100) > 50)
			{
				info.Color1 = ColorSpace.PMS.GetDarkColor(rand); // Outside color
				info.Color2 = ColorSpace.PMS.GetLightColor(rand);
			}
			else
			{
				info.Color1 = ColorSpace.PMS.GetLightColor(rand); // Outside color
				info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
			}
						
			info.Color3 = ColorSpace.PMS.RandomColor(rand);
			info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
			info.Color5 = ColorSpace.PMS.GetLightColor(rand);
			info.Color6 = ColorSpace.PMS.RandomColor(rand);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			
			// Int1 100 gives dia 25, n 12.5 and nDia 6.25; w 1000 and h 750 then give 40 columns
			// and 30 rows.
			int dia = Math.Max(1, info.Int1 / 4);
			float n = dia / 2f;
			int c = Math.Max(1, w / dia);
			int r = Math.Max(1, c * h / w);
			
			Bitmap dstImg;
			
			if (info.Bool1)
			{
				dstImg = (Bitmap)srcImg.Clone();
			}
			else
			{
				dstImg = RenleZa.MyImage.NewImage(srcImg,
					info.Color1);
			}
			
			Graphics g = Graphics.FromImage(dstImg);
			
			float nDia = n / 2f;
			
			Color[] colors = new Color[]
			{
				info.Color2, info.Color3, info.Color4, 
				info.Color5, info.Color6
			};
			
			bool[,] mem = new bool[c, r];
						
			for (int x = 0; x < c; x++)
			{
				for (int y = 0; y < r; y++)
				{
					// Next(100) <= 25 accepts 26 of 100 values.
					if (!mem[x, y] && rand.Next(100) <= 25)
					{						
						int ns = 2 + rand.Next(3);
						
						// Shifting the origin back by up to ns-1 cells can start the block off the
						// grid; the marking loop below clips to the grid.
						int sx = x - rand.Next(ns);
						int sy = y - rand.Next(ns);

						float rx = sx * dia + nDia;
						float ry = sy * dia + nDia;
						// Outline side is ns cells less the gap n, so 3 cells of 25 px give 62.5
						// px.
						float rDia = ns * dia - n;

						DrawShape(g, 
							colors, rx, ry, rDia);
						
						if (ns > 2)
						{
							int sigSize = ns - 2;
							// The inner outline is ns-2 cells wide and is centred by offsetting
							// half the size difference, so 25 px inside 62.5 px gives an offset of
							// 18.75.
							float signia = sigSize * dia;							

							// Pre-increment then modulo, so from 0 the first colour used is
							// colors[1], and the count wraps within the palette.
							index = ++index % colors.Length;
							pen.Color = colors[index];
							pen.Width = Math.Max(1f, signia / 20);
							if (rand.Next(100) > 75)
							{
								pen.Width *= 2 + rand.Next(3);
							}

							if (info.Bool3)
							{
								g.DrawEllipse(pen, 
									rx + (rDia - signia) / 2,
									ry + (rDia - signia) / 2,
									signia, signia);
							}
							else
							{
								g.DrawRectangle(pen, 
									rx + (rDia - signia) / 2,
									ry + (rDia - signia) / 2,
									signia, signia);
							}
						}	

						for (int nx = sx; nx < sx + ns; nx++)
						{
							for (int ny = sy; ny < sy + ns; ny++)
							{
								if (nx >= 0 && nx < c && ny >= 0 && ny < r)
								{
									mem[nx, ny] = true;
								}
							}
						}
					}
				}

			}

			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, dstImg);
		}
		
		public void DrawShape(Graphics g, Color[] colors,
			float x, float y, float dia)
		{
			// Any exception while drawing is discarded, so a failing outline is simply left out.
			try
			{
				// A null palette falls back to Color2..Color6 from info.
				if (colors == null)
				{
					colors = new Color[]
					{
						info.Color2, info.Color3, info.Color4, 
						info.Color5, info.Color6
					};
				}
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// Bool2 only switches the line join to round; smoothing is turned on regardless.
				if (info.Bool2)
				{
					pen.LineJoin = LineJoin.Round;
				}

				index = ++index % colors.Length;
				pen.Color = colors[index];
				// Stroke is a twentieth of the side, at least 1 px, and about one time in four two
				// or three times thicker.
				pen.Width = Math.Max(1f, dia / 20);
				if (rand.Next(100) > 75)
				{
					pen.Width *= 2 + rand.Next(2);
				}

				if (info.Bool3)
				{
					g.DrawEllipse(pen, x, y, dia, dia);
				}
				else
				{
					g.DrawRectangle(pen, x, y, dia, dia);
				}
			}
			catch {}
		}
	}
}
