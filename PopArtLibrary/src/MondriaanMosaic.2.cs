/*
 * Builds a Mondrian-style mosaic on the cell grid set up by LegoBase's Init. Each grid cell takes
 * the nearest of six palette colors to the pixel at its top-left corner. Cells are then scanned
 * row by row and merged greedily into rectangles of matching color, each filled and outlined in
 * black. The done grid keeps later scans from covering cells already used, and the result is
 * combined with the source through ApplyBrush.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	public class MondriaanMosaic : LegoBase
	{
		public override void Init()
		{
			effectType = EffectType.MondriaanMosaic;

			info.Initialize(effectType, 
			                false, 	/* hasOnlineExtraParameters 		*/
			                false, 	/* hasOnlineLongExtraParameters 	*/
			                true,	/* hasFit 							*/
			                new IntParameter(LanguageItem.MaximalTileSize, 20, 5, 200, LanguageItem.MaximalTileSize_Description, "px"), 
			                null, 
			                null, 
			                null,
			                null,
			                null,
			                null,
			                null,
			                new ColorParameter(Color.Black, LanguageItem.Black), 
					        new ColorParameter(Color.White, LanguageItem.White), 
			                new ColorParameter(Color.FromArgb(255, 0, 0), LanguageItem.RedMondriaan), 
					        new ColorParameter(Color.FromArgb(255, 255, 0), LanguageItem.YellowMondriaan),
                            new ColorParameter(Color.FromArgb(0, 0, 255), LanguageItem.BlueMondriaan), 
					        new ColorParameter(Color.FromArgb(0, 160, 0), LanguageItem.GreenMondriaan),
			                null);			
		}
		
		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 10, 41);
		}

		public override IFilter Clone()
		{
			return Clone(new MondriaanMosaic());
		}
		
		public MondriaanMosaic(){ Init(); }

		public override int GetParamCount()			{ return 20;}
		public override int GetParamMainIndex()		{ return 5;}

		public override void SetParam(int index) 	
		{
			// Presets 0..19 give tile sizes 10..48 in steps of 2, and preset 5 gives the default
			// of 20.
			info.Int1 = 10 + 2 * index;
		}

		public override string GetParamName(int language, int index) 
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap outImg = Init(srcImg);

			for (int i = 0; i < cx; i++)
			{
				for (int j = 0; j < cy; j++)
				{
					// Samples the single pixel at each cell's corner rather than an average.
					colors[i, j] = GetMondriaanColor(outImg.GetPixel(i * s, j * s));
				}
			}
						
            Graphics g = Graphics.FromImage(outImg);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			
			// Line width grows with tile size: s = 20 gives 3.33 px, and small tiles get at least
			// 1 px.
			Pen pen = new Pen(Color.Black, Math.Max(1f, s/6f));

			SolidBrush sb = new SolidBrush(Color.Black);
			
			for (int y = 0; y < cy; y++)
			{
				for (int x = 0; x < cx; x++)
				{
					if (! done[x, y])
					{
						int maxX = cx/4 + Utility.Rand(rand, cx/2);
						int width = GetX(x, y, maxX);
						
						int[] heights = new int[width];
						
						// The height limit either equals the width or is a random share of the
						// grid height.
						int maxY = (Utility.Rand(rand, 2) == 0)? width : (cy/4 + Utility.Rand(rand, cy/2));
	
						for (int i = 0; i < width; i++)
						{
							// Each column counts the anchor row itself, then extends down while
							// colors match the anchor cell (x, y), stopping at maxY rows.
							heights[i] = 1;
								
							for (int j = y + 1; j < y + maxY; j++)
							{
								if (! MatchColors(x, y, x + i, j)) break;
								
								heights[i]++;
							}
						}
						
						// The shortest column sets the height so the whole rectangle matches;
						// column heights 3, 2, 4 give 2.
						int height = heights[0];
						for(int i = 1; i < heights.Length; i++)
						{
							if (heights[i] < height) height = heights[i];
						}
						
						// mark used fields
						for(int i = 0; i < width; i++)
						{
							for(int j = 0; j < height; j++)
							{
								done[x + i, y + j] = true;
							}
						}
						Rectangle rect = new Rectangle(x * s, y * s, width * s, height * s);
						sb.Color = colors[x ,y];

						Utility.FillClearRectangle(g, sb, rect);
						
						g.DrawRectangle(pen, rect);
					}
				}
			}
			pen.Dispose();
			pen = null;
			
			sb.Dispose();
			sb = null;
			
			g.Dispose();
			g = null;
			
            return ApplyBrush(srcImg, outImg);
		}
		
		private Color GetMondriaanColor(Color color)
		{
            // Read on each call, so the current color parameters are used.
            Color[] c = new Color[6];

            c[0] = info.Color1;
            c[1] = info.Color2;
            c[2] = info.Color3;
            c[3] = info.Color4;
            c[4] = info.Color5;
            c[5] = info.Color6;

            return ColorSpace.MyColor.GetNearestColor(c, color);			
		}
	}
}
