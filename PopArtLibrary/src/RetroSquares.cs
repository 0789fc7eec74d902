/*
 * Draws a grid of coloured squares, each holding a smaller square, over either a copy of the
 * source or a Color1 fill. Apply sizes the cells from Int1 columns, centres the grid, jitters each
 * outer square randomly in its cell, cycles its colour through Color2, Color3 and Color4, and puts
 * a Color1 inner square at a random corner. RandomColors picks one dark and one light colour for
 * Color1 and Color2 in random order plus two random ones; RandomValues and the thumbnail SetParam
 * both call it.
 */
namespace PopArtLibrary
{
	using RenleZa;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	
	
	public class RetroSquares : Filter
	{
		
		public override void Init()
		{
			this.effectType = EffectType.PopArt_RetroSquares;
			
			this.info.Initialize(this.effectType, true, true, true, new IntParameter(LanguageItem.value_amount, 10, 1, 100, LanguageItem.pixels, ""), null, null, null, new BoolParameter(LanguageItem.solid, false, LanguageItem.solid_), new BoolParameter(LanguageItem.background, true, LanguageItem.background_), null, null, new ColorParameter(LanguageItem.color, Color.FromArgb(208, 46, 69), LanguageItem.color_), new ColorParameter(Color.FromArgb(248, 153, 105), LanguageItem.daub1), new ColorParameter(Color.FromArgb(0, 168, 163), LanguageItem.daub2), new ColorParameter(Color.FromArgb(122, 84, 40), LanguageItem.daub3), null, null, null);
		}
		
		public override void RandomValues()
		{
			this.info.RandomValues(this.rand);
			
			this.info.Int1 = Utility.Rand(this.rand, 2, 11);
			this.info.Bool1 = Utility.Rand(this.rand, 100) > 90;
			this.info.Bool2 = Utility.Rand(this.rand, 100) > 25;
			
			this.RandomColors();
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new RetroSquares());
		}
		
		#region THUMBNAILS
		
		
		public override int GetParamCount()
		{
			return 24;
		}
		
		public override int GetParamMainIndex()
		{
			return 4;
		}
		
		public override void SetParam(int index)
		{
			this.info.Int1 = 1 + index;
			this.info.Bool1 = false;
			this.info.Bool2 = true;
			
			// Each thumbnail draws fresh colours, so repeated calls give different palettes.
			this.RandomColors();
		}
		#endregion
		
		public RetroSquares()
		{
			this.Init();
		}
		
		public override void RandomColors()
		{
			if (Utility.Rand(this.rand, 100) > 50) {
				this.info.Color1 = ColorSpace.PMS.GetDarkColor(this.rand);
				this.info.Color2 = ColorSpace.PMS.GetLightColor(this.rand);
			}
			else {
				this.info.Color1 = ColorSpace.PMS.GetLightColor(this.rand);
				this.info.Color2 = ColorSpace.PMS.GetDarkColor(this.rand);
			}
			
			this.info.Color3 = ColorSpace.PMS.RandomColor(this.rand, false);
			this.info.Color4 = ColorSpace.PMS.RandomColor(this.rand, false);
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			int count = this.info.Int1;
			
			// The second pass reserves 30% of one cell as margin. For 500x300 with 10 columns the
			// first size is 50, then (500 - 15) / 10 = 48.5, and countY is 300 / 48.5 truncated to
			// 6.
			float signCell = Math.Max(1, ((float) width / count));
			signCell = Math.Max(1, ((width - signCell * 15 / 50) / count));
			if (signCell > height) signCell = height;
			
			int countY = (int) Math.Max(1, height / signCell);
			
			Bitmap imgTemp;
			if (this.info.Bool1)
			{
				imgTemp = (Bitmap) srcImg.Clone();
			}
			else
			{
				imgTemp = MyImage.NewImage(srcImg, this.info.Color1);
			}
			Graphics g = Graphics.FromImage(imgTemp);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			// The outer square is 70% of the cell and the inner one 60% of that; sign3 and sign4
			// put the inner square one tenth of the outer side in from the two sides of its
			// corner. With a 48.5 cell: sign 33.95, sign2 20.37, sign3 3.395, sign4 10.185.
			float sign = signCell * 35 / 50;
			float sign2 = sign * 24 / 40;
			
			float sign3 = sign / 10;
			float sign4 = (sign * 9 / 10) - sign2;
			
			// pen is the gap on each side of the outer square; offset is its random jitter range
			// and offset2 a fixed inset.
			float pen = (signCell - sign) / 2;
			float offset = pen * 3 / 4;
			float offset2 = pen / 8;
			
			// Half the leftover width and height centres the grid: here (500 - 485) / 2 = 7.5
			// pixels across.
			float offsetX = pen / 2 + (width - count * signCell) / 2;
			float offsetY = pen / 2 + (height - countY * signCell) / 2;
			
			Color[] randomColors = new Color[3];
			randomColors[0] = this.info.Color2;
			randomColors[1] = this.info.Color3;
			randomColors[2] = this.info.Color4;
			
			int iColors = 0;
			
			Pen pen1 = new Pen(Color.White, pen * 3 / 4);
			Pen pen2 = new Pen(this.info.Color1, pen * 3 / 8);
			
			// Bool2 rounds the outline corners; otherwise they are mitred.
			pen2.LineJoin = pen1.LineJoin = (this.info.Bool2 ? System.Drawing.Drawing2D.LineJoin.Round : System.Drawing.Drawing2D.LineJoin.Miter);
			
			SolidBrush brush = new SolidBrush(randomColors[0]);
			
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < countY; j++)
				{
					// The colour index advances once per cell, going down each column, so
					// neighbouring cells in a column rotate through the three colours; pen1
					// matches the fill so the outline only thickens the square.
					pen1.Color = brush.Color = randomColors[iColors % 3];
					RectangleF rectF = 
						new RectangleF(offsetX + i * signCell + offset2 + offset * Utility.Rand(this.rand, 100) / 100, 
						offsetY + j * signCell + offset2 + offset * Utility.Rand(this.rand, 100) / 100, sign, sign);
					g.FillRectangle(brush, rectF);
					g.DrawRectangle(pen1, rectF.X, rectF.Y, rectF.Width, rectF.Height);
					
					brush.Color = this.info.Color1;
					rectF.Width = rectF.Height = sign2;
					int RandomOffset = Utility.Rand(this.rand, 4);
					if (RandomOffset == 0)
					{
						rectF.X += sign3;
						rectF.Y += sign3;
					}
					else if (RandomOffset == 1)
					{
						rectF.X += sign3;
						rectF.Y += sign4;
					}
					else if (RandomOffset == 2)
					{
						rectF.X += sign4;
						rectF.Y += sign3;
					}
					else if (RandomOffset == 3)
					{
						rectF.X += sign4;
						rectF.Y += sign4;
					}
					
					g.FillRectangle(brush, rectF);
					g.DrawRectangle(pen2, rectF.X, rectF.Y, rectF.Width, rectF.Height);
					
					iColors++;
				}
			}
			
			g.Dispose();
			g = null;
			
			return ApplyBrush(srcImg, imgTemp);
		}
	}
}
