/*
 * Gives a stained-glass look. Apply posterizes the image with Int2 and samples one pixel per grid
 * cell, raising near-black samples to dark gray. It then merges matching cells into rectangles
 * drawn with rounded, antialiased black outlines. A final frame outlines the image, and an
 * optional unsharp mask controlled by the percentage Int3 follows. The grid values cx, cy and s
 * and the colors and done arrays come from the base class after Init(srcImg).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class StainedGlass : LegoBase
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_StainedGlass;
			base.info.Initialize(this.effectType, false, false, true, new IntParameter[]
			{
				new IntParameter(LanguageItem.x0368, 20, 5, 200, LanguageItem.x023e, "px"),
				new IntParameter(LanguageItem.x032f, 220, 1, 255, LanguageItem.x069f, ""),
				new IntParameter(LanguageItem.x05e4, 25, 0, 100, LanguageItem.x05e3, "%")
			});
		}
		public override void RandomValues()
		{
			base.info.Int1 = Utility.Rand(this.rand, 10, 41);
			base.info.Int2 = 155 + Utility.Rand(this.rand, 101);
		}
		public override IFilter Clone()
		{
			return base.Clone((IFilter)(new StainedGlass()));
		}
		private UnsharpMask unsharpMask = new UnsharpMask(EffectType.colo_unsharpMask);
		public StainedGlass() : base()
		{
			this.Init();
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
			base.info.Int1 = 20;
			// Presets keep cell size 20 and vary only the sharpening, 0 to 95 in steps of 5; main
			// index 5 gives 25, the default.
			base.info.Int3 = 5 * index;
		}
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt1(language, 3);
		}
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap srcNoBrushImg = Init(srcImg);
			// The base class's posterize helper is reconfigured with Int2 on each call.
			this.posterize.info.Int1 = base.info.Int2;
			this.posterize.Apply(ref srcNoBrushImg);
			for (int cx1 = 0; cx1 < cx; cx1++)
			{
				for (int cy1 = 0; cy1 < cy; cy1++)
				{
					Color color = srcNoBrushImg.GetPixel(cx1 * s, cy1 * s);
					// Samples darker than 32 in all three channels become (32, 32, 32), so a fill
					// never goes below that level.
					if (color.R < 32 && color.G < 32 && color.B < 32)
					{
						colors[cx1, cy1] = Color.FromArgb(32, 32, 32);
					}
					else
					{
						colors[cx1, cy1] = color;
					}
				}
			}
			Graphics g = Graphics.FromImage(srcNoBrushImg);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen = new Pen((Color.Black), Math.Max(1f, s / 10f));
			pen.LineJoin = LineJoin.Round;
			SolidBrush brush = new SolidBrush(Color.Black);
			for (int cy1 = 0; cy1 < cy; cy1++)
			{
				for (int cx1 = 0; cx1 < cx; cx1++)
				{
					if (done[cx1, cy1])
						continue;
					// Unlike the random limit in the mosaic variants, the width limit handed to
					// GetX here is a fixed quarter of the grid width.
					int maxcy = cx / 4;
					int countX = GetX(cx1, cy1, maxcy);
					int[] countY = new int[countX];
					maxcy = (Utility.Rand(rand, 2) == 0) ? (countX) : (cy / 4 + Utility.Rand(rand, cy / 2));
					for (int i = 0; i < countX; i++)
					{
						countY[i] = 1;
						for (int j = cy1 + 1; j < cy1 + maxcy; j++)
						{
							if (!MatchColors(cx1, cy1, cx1 + i, j))
								break;
							countY[i]++;
						}
					}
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
					brush.Color = colors[cx1, cy1];
					Rectangle block = new Rectangle(cx1 * s, cy1 * s, countX * s, minmy * s);
					Utility.FillClearRectangle(g, brush, block);
					g.DrawRectangle(pen, block);
				}
			}
			// A pen stroke is centered on its path, so insetting by half the pen width keeps the
			// whole frame inside the image.
			g.DrawRectangle(pen, pen.Width / 2, pen.Width / 2, srcNoBrushImg.Width - pen.Width, srcNoBrushImg.Height - pen.Width);

			// Unsharp
			if (this.info.Int3 > 0)
			{
				// Strength follows Int3: 25 gives 12 and 60, while 100 gives 50 and a second value
				// capped at 200.
				this.unsharpMask.info.Int1 = info.Int3 / 2;
				this.unsharpMask.info.Int2 = Math.Min(200, 12 * info.Int3 / 5);
				this.unsharpMask.Apply(ref srcNoBrushImg);
			}

			pen.Dispose();
			pen = null;
			brush.Dispose();
			brush = null;
			g.Dispose();
			g = null;
			return ApplyBrush(srcImg, srcNoBrushImg);
		}
	}
}
