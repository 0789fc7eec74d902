/*
 * Converts a picture into a block mosaic in a small fixed palette. Apply samples one pixel per
 * grid cell and snaps it to the nearest palette color. It then walks the cells row by row and
 * grows each uncovered cell into a rectangle of cells that MatchColors accepts, filling it and
 * outlining it in black. The grid values cx, cy and s and the colors and done arrays belong to the
 * base class, and are read only after Init(srcImg).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
	public class MondriaanMosaic : LegoBase
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_MondriaanMosaic;
			base.info.Initialize(this.effectType, false, false, true,
						new IntParameter(LanguageItem.x0368, 20, 5, 200, LanguageItem.x023e, "px"), null, null, null, null, null, null, null,
						new ColorParameter(Color.Black, LanguageItem.x00ce),
						new ColorParameter(Color.White, LanguageItem.x00cf),
						new ColorParameter(Color.FromArgb(255, 0, 0), LanguageItem.x00d0),
						new ColorParameter(Color.FromArgb(255, 255, 0), LanguageItem.x00d1),
						new ColorParameter(Color.FromArgb(0, 0, 255), LanguageItem.x00d2),
						new ColorParameter(Color.FromArgb(0, 160, 0), LanguageItem.x00d3),
						null
			);
		}
		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 10, 41);
		}
		public override IFilter Clone()
		{
			return Clone(new MondriaanMosaic());
		}
		public MondriaanMosaic()
			: base()
		{
			Init();
		}
		public override int GetParamCount()
		{
			return 20;
		}
		public override int GetParamMainIndex()
		{
			return 5;
		}
		public override void SetParam(int index)
		{
			// Each preset index maps to an even Int1: index 0 gives 10, index 19 gives 48, and
			// main index 5 gives 20, the default.
			base.info.Int1 = 10 + 2 * index;
		}
		public override string GetParamName(int language, int index)
		{
			// Changes Int1 on this filter's own info as a side effect, and the setting stays
			// changed afterwards.
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap srcNoBrushImg = Init(srcImg);
			for (int cx1 = 0; cx1 < cx; cx1++)
			{
				for (int cy1 = 0; cy1 < cy; cy1++)
				{
					// Only the top-left pixel of each cell is sampled; with s = 20, cell (2, 3)
					// reads pixel (40, 60).
					colors[cx1, cy1] = GetMondriaanColor(srcNoBrushImg.GetPixel(cx1 * s, cy1 * s));
				}
			}
			Graphics g = Graphics.FromImage(srcNoBrushImg);
			g.SmoothingMode = SmoothingMode.None;
			// Outline width scales with cell size: s = 30 gives 5 px, and any s below 6 stays at
			// the 1 px floor.
			Pen pen = new Pen((Color.Black), Math.Max(1f, s / 6f));
			SolidBrush brush = new SolidBrush(Color.Black);
			for (int cy1 = 0; cy1 < cy; cy1++)
			{
				for (int cx1 = 0; cx1 < cx; cx1++)
				{
					if (done[cx1, cy1])
						continue;
					// Random width limit starting at a quarter of the grid width, handed to GetX;
					// its result is used as the block's width in cells.
					int countYsmall = cx / 4 + Utility.Rand(rand, cx / 2);
					int countX = GetX(cx1, cy1, countYsmall);
					int[] countY = new int[countX];
					countYsmall = (Utility.Rand(rand, 2) == 0) ? (countX) : (cy / 4 + Utility.Rand(rand, cy / 2));
					for (int i = 0; i < countX; i++)
					{
						countY[i] = 1;
						// Each column counts down from the start row while MatchColors pairs the
						// start cell with (cx1 + i, j), stopping at the first mismatch or the
						// limit; a limit of 1 or less leaves height 1.
						for (int j = cy1 + 1; j < cy1 + countYsmall; j++)
						{
							if (!MatchColors(cx1, cy1, cx1 + i, j))
								break;
							countY[i]++;
						}
					}
					// The block takes its shortest column so that every covered cell matched;
					// column heights 3, 2, 4 give height 2.
					int minmy = countY[0];
					for (int i = 1; i < countY.Length; i++)
					{
						if (countY[i] < minmy)
							minmy = countY[i];
					}
					for (int i = 0; i < countX; i++)
					{
						for (int j = 0; j < minmy; j++)
						{
							done[cx1 + i, cy1 + j] = true;
						}
					}
					Rectangle block = new Rectangle(cx1 * s, cy1 * s, countX * s, minmy * s);
					brush.Color = colors[cx1, cy1];
					Utility.FillClearRectangle(g, brush, block);
					g.DrawRectangle(pen, block);
				}
			}
			pen.Dispose();
			pen = null;
			brush.Dispose();
			brush = null;
			g.Dispose();
			g = null;
			return ApplyBrush(srcImg, srcNoBrushImg);
		}
		Color GetMondriaanColor(Color color)
		{
			Color[] colorlist = new Color[6];
			colorlist[0] = base.info.Color1;
			colorlist[1] = base.info.Color2;
			colorlist[2] = base.info.Color3;
			colorlist[3] = base.info.Color4;
			colorlist[4] = base.info.Color5;
			colorlist[5] = base.info.Color6;
			return MyColor.GetNearestColor(colorlist, color);
		}
	}
}
