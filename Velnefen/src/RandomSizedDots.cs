/*
 * Covers an image with a grid of round or square dots of random sizes and palette colours. Apply
 * splits the width into Int1 columns and walks the grid. At each free cell it places a square
 * block of up to Int2 cells, shrinking it until it overlaps no cell already marked in a boolean
 * occupancy map. The background is either the source or a Color1 image, and ApplyBrush merges the
 * drawing with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// RandomSizedDots: Effect 492
	/// </summary>
	public class RandomSizedDots : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType._492;
			this.info = new FilterInfo(effectType, true, true, true,
				new IntParameter(LanguageItem.IDS_802, 50, 1, 200, LanguageItem.IDS_NoiseInfo), // noise
				new IntParameter(LanguageItem.IDS_101, 5, 1, 20, LanguageItem.IDS_DotSizeInfo), // size
				null, // position 
				null, // scale 
				new BoolParameter(LanguageItem.IDS_342, false, LanguageItem.IDS_207), // dark tone 
				new BoolParameter(LanguageItem.IDS_149, false, LanguageItem.IDS_FlatInfo), // flat 
				null, // ellipse shape 
				null, // luminance blend
				
				new ColorParameter(LanguageItem.IDS_353, Color.FromArgb(107, 48, 33), LanguageItem.IDS_OutsideAreaInfo),	// Outside area
				new ColorParameter(Color.FromArgb(0, 178, 160), LanguageItem.IDS_Color1Info), // Color list
				new ColorParameter(Color.FromArgb(252,7,79), LanguageItem.IDS_Color2Info),
				new ColorParameter(Color.FromArgb(249, 224, 140), LanguageItem.IDS_Color3Info),
				new ColorParameter(Color.FromArgb(0, 128, 128), LanguageItem.IDS_Color4Info),
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.IDS_Color5Info));
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Int1 falls in 11..100, so Math.Min(10, Int1) is always 10 and Int2 falls in 1..10;
			// Bool1 is true for 9 of 100 draws and Bool2 for 24.
			info.Int1 =  11 + rand.Next(90);
			info.Int2 = 1 + rand.Next(Math.Min(10, info.Int1));
			info.Bool1 = (rand.Next(100) > 90);
			info.Bool2 = (rand.Next(100) > 75);
			RandomColors();
		}

		public override IFilter Clone()
		{
			return info.Clone(new RandomSizedDots());
		}
		
		public override int GetParamCount()
		{
			return 40;
		}

		public override int GetParamMainIndex()
		{
			return 7;
		}
		
		public override void SetParam(int index)
		{
			// Indices 0..19 give round dots and 20..39 square ones, each with Int1 = 4 + 2*(index
			// mod 20), so 4..42 columns; the main index 7 gives 18 columns of round dots.
			if (index < 20)
			{
				info.Int1 = 4 + index * 2;
				info.Bool2 = false;
			}
			else
			{
				info.Int1 =  4 + (index - 20) * 2;
				info.Bool2 = true;
			}
			
			info.Int2 = 4;
			info.Bool1 = false;
			RandomColors();
		}

		public override string GetParamName(int language, int index)
		{
			return info.TextIntBool(language, 1, 3);
		}
		
		public RandomSizedDots()
		{
			Init();
		}
		
		private void RandomColors()
		{
			// Values 51..99 pass, so a dark background with a light first dot colour is chosen 49
			// times in 100, otherwise the reverse.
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
						
			// Cell size in pixels: w 800, h 600 and Int1 50 give c 16 and rows 50*600/800 = 37,
			// since integer division drops the half row.
			float c = Math.Max(1, (float)w / info.Int1);
			// n is the total gap per cell, split as nDia on each side; square mode doubles it to
			// half a cell.
			float n = c / 4f;
			int columns = info.Int1;
			int rows = Math.Max(1, columns * h / w);
			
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
			
			if (info.Bool2)
			{
				g.SmoothingMode = SmoothingMode.None;
				n = c / 2;
			}
			else
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
			}
			
			float nDia = n / 2f;
			SolidBrush br = new SolidBrush(info.Color2);	// the inside color			

			Color[] colors = new Color[]
			{
				info.Color2, info.Color3, info.Color4, 
				info.Color5, info.Color6
			};
			
			bool[,] mem = new bool[columns, rows];
			
						
			for (int x = 0; x < columns; x++)
			{
				for (int y = 0; y < rows; y++)
				{
					if (!mem[x, y])
					{
						int maxSize = info.Int2;
						float size;
						// About one draw in four with Int2 above 1 favours large blocks: for Int2
						// 4 this gives 2 + 0..2 cells, otherwise 1..Int2.
						if (maxSize > 1 && rand.Next(100) > 75)
						{
							size = maxSize / 2f + rand.Next(1 + maxSize / 2);
						}
						else
						{
							size = (1 + rand.Next(maxSize));
						}

						// Clamping keeps the block inside the grid, so the occupancy checks below
						// stay in range.
						if (x + size > columns)
						{
							size = columns - x;
						}
						if (y + size > rows)
						{
							size = rows - y;
						}

						bool fit = true;
						// Shrinks the block one cell at a time while any cell it would cover is
						// already marked, stopping at a free fit or at size 1.
						while (size > 1 && fit != false)
						{
							fit = false;
							for (int sx = x; sx < x + size; sx++)
							{
								for (int sy = y; sy < y + size; sy++)
								{
									if (mem[sx, sy])
									{
										fit = true;
										break;
									}
								}
							}
							if (fit)
							{
								size = Math.Max(1, size - 1);
							}
						}
						br.Color = colors[rand.Next(colors.Length)];
						
						if (info.Bool2)
						{
							// The block is inset by nDia on each side, so it is size*c - n wide:
							// with c 16 and n 4, a 3-cell square is 44 px and starts 2 px into its
							// first cell.
							g.FillRectangle(br, 
								x * c + nDia,
								y * c + nDia,
								size * c - n,
								size * c - n);
						}
						else
						{
							g.FillEllipse(br, 
								x * c + nDia,
								y * c + nDia,
								size * c - n,
								size * c - n);
						}
				
						// Marks every cell under the block so that later cells in the scan skip
						// it.
						for (int nx = x; nx < x + size; nx++)
						{
							for (int ny = y; ny < y + size; ny++)
							{
								if (nx >= 0 && nx < columns && ny >= 0 && ny < rows)
								{
									mem[nx, ny] = true;
								}
							}
						}
					}
				}

			}

			for (int x = 0; x < columns; x++)
			{
				for (int y = 0; y < rows; y++)
				{
					// Any cell left unmarked gets a single-cell dot in a random palette colour.
					if (!mem[x, y])
					{
						br.Color = colors[rand.Next(colors.Length)];
						if (info.Bool2)
						{	
							g.FillRectangle(br, 
								x * c + nDia,
								y * c + nDia,
								c - n,
								c - n);
						}
						else
						{
							g.FillEllipse(br, 
								x * c + nDia,
								y * c + nDia,
								c - n,
								c - n);
						}
					}
				}
			}


			br.Dispose();
			br = null;
			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, dstImg);
		}
	}
}
