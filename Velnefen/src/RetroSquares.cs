/*
 * Draws a grid of jittered squares whose colours cycle through Color2, Color3 and Color4, each
 * outlined in its own colour. Every square has a smaller Color1 square set into one random corner.
 * The grid goes over a Color1 canvas or, when Bool1 is set, over a copy of the source.
 * RandomValues, SetParam and RandomColors only change the values that Apply later reads from info.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using RenleZa;

namespace Velnefen
{
	public class RetroSquares : Filter
	{
		#region Init
		
		public RetroSquares() {
			Init();
		}
		
		public override void Init() {
			effectType = EffectType.RetroSquares;
			info = new FilterInfo( effectType, true, true, true,
				new IntParameter( LanguageItem.Count, 10, 1, 100, LanguageItem.Type, "" ), // Int1 = count
				null, null, null,
				new BoolParameter( LanguageItem.RoundCorner, false, LanguageItem.Style ), // Bool1
				new BoolParameter( LanguageItem.InnerShadow, true, LanguageItem.Decorate ), // Bool2
				null,
				null,
				new ColorParameter( LanguageItem.Background, Color.FromArgb( 208, 46, 69 ), LanguageItem.Color1), // Color
				new ColorParameter( Color.FromArgb( 248, 153, 105 ), LanguageItem.Color2), // Color2
				new ColorParameter( Color.FromArgb( 0, 168, 163 ), LanguageItem.Color3), // Color3
				new ColorParameter( Color.FromArgb( 122, 84, 40 ), LanguageItem.Color4), // Color4
				null,
				null
			);
		}
		
		public override void RandomValues() {
			info.RandomValues( rand );
			// Int1 gives 2..12 columns. Bool1 comes up 9 times in 100 and Bool2 74 times.
			info.Int1 = 2 + rand.Next(11);
			info.Bool1 = rand.Next(100)>90;
			info.Bool2 = rand.Next(100)>25;
			RandomColors();
		}
		
		public override IFilter Clone() {
			return info.Clone( new RetroSquares() );
		}
		
		#endregion
		
		#region GetParam
		
		public override int GetParamCount() {
			return 24;
		}
		
		public override int GetParamMainIndex() {
			return 4;
		}
		
		/// <summary>
		/// Twenty-four presets with 1 to 24 columns, drawn on a fresh background with round joins.
		/// </summary>
		public override void SetParam( int index ) {
			info.Int1 = 1 + index;
			info.Bool1 = false;
			info.Bool2 = true;
			RandomColors();
		}
		
		#endregion
		
		private void RandomColors() {
			if( rand.Next(100)>50 )
				info.Color1 = ColorSpace.PMS.GetDarkColor( rand );
			else
				info.Color1 = ColorSpace.PMS.GetLightColor( rand );
			info.Color2 = ColorSpace.PMS.RandomColor( rand );
			info.Color3 = ColorSpace.PMS.RandomColor( rand );
			info.Color4 = ColorSpace.PMS.RandomColor( rand );
		}
		
		#region Apply
		
		public override Bitmap Apply( Bitmap srcImg ) {
			int w = srcImg.Width, h = srcImg.Height;
			
			int count = info.Int1;
			
			// The cell side is first w/count, then recomputed with 30% of one cell taken off the
			// width. For w = 1000 and count = 10 that gives 100, then 97, and the grid is centred
			// in the spare 30 px. The side is capped at h so at least one row fits.
			float side = Math.Max( 1, (float) w / (float) count );
			
			side = Math.Max( 1, (w - side * 15.0f / 50.0f) / (float) count );
			
			if( side > h )
				side = h;
			
			int iterations = (int) Math.Max( 1, (float) h / side );
			
			Bitmap dstImg;
			if( info.Bool1 )
				dstImg = (Bitmap) srcImg.Clone();
			else
				dstImg = MyImage.NewImage( srcImg, info.Color1 );
			
			Graphics g = Graphics.FromImage( dstImg );
			
			g.SmoothingMode = SmoothingMode.AntiAlias;
			
			// For a cell side of 97, the outer square is d = 67.9 and the inner square d2 = 40.74.
			// The inner square sits d/10 = 6.79 in from its corner's two sides, since off2 + d2 =
			// 0.9d leaves the same inset on the far side.
			float d = side * 35.0f/50.0f;
			float d2 = d * 24.0f/40.0f;
			
			float off1 = d / 10.0f;
			float off2 = 9.0f * d / 10.0f - d2;
			
			// margin is the spare space around the outer square, 14.55 in the example above. A
			// random shift of up to three quarters of it jitters each square inside its cell.
			float margin = (side - d) / 2.0f;
			float padding = margin * 3.0f / 4.0f;
			float innerPadding = margin / 8.0f;
			
			float x0 = margin / 2.0f + (w - count * side) / 2.0f;
			float y0 = margin / 2.0f + (h - iterations * side) / 2.0f;
			
			Color[] colors = new Color[3];
			
			colors[0] = info.Color2;
			colors[1] = info.Color3;
			colors[2] = info.Color4;
			
			int count1 = 0;
			
			Pen pen = new Pen( Color.White, margin * 3.0f / 4.0f );
			Pen pen2 = new Pen( info.Color1, margin * 3.0f / 8.0f );
			
			Pen borderPen = pen, innerPen = pen2;
			
			// Bool2 gives round joins on both outlines; otherwise corners are mitred.
			LineJoin lineJoin = info.Bool2 ? LineJoin.Round : LineJoin.Miter;
			
			borderPen.LineJoin = lineJoin;
			innerPen.LineJoin = lineJoin;
			
			SolidBrush squareBrush = new SolidBrush( colors[0] );
			for( int i=0; i<count; i++ ) {
				for( int j=0; j<iterations; j++ ) {
					// pen draws the outer outline, so each square is outlined in its own fill
					// colour. Colours advance one per cell in column order.
					pen.Color = squareBrush.Color = colors[count1 % 3];
					
					RectangleF rect = new RectangleF(
					    x0 + i * side + innerPadding + padding * rand.Next(100) / 100.0f,
					    y0 + j * side + innerPadding + padding * rand.Next(100) / 100.0f,
					    d, d
					);
					
					g.FillRectangle( squareBrush, rect );
					
					g.DrawRectangle( pen, rect.X, rect.Y, rect.Width, rect.Height );
					
					// The brush switches to Color1 for the inner square and is reset at the top of
					// the next cell.
					squareBrush.Color = info.Color1;
					
					rect.Width = rect.Height = d2;
					
					// r picks the inner square's corner: 0 top-left, 1 bottom-left, 2 top-right, 3
					// bottom-right.
					int r = rand.Next(4);
					
					if( r == 0 ) {
						rect.X += off1;
						rect.Y += off1;
					} else if( r == 1 ) {
						rect.X += off1;
						rect.Y += off2;
					} else if( r == 2 ) {
						rect.X += off2;
						rect.Y += off1;
					} else if( r == 3 ) {
						rect.X += off2;
						rect.Y += off2;
					}
					
					g.FillRectangle( squareBrush, rect );
					g.DrawRectangle( pen2, rect.X, rect.Y, rect.Width, rect.Height );
					
					count1++;
				}
			}
			
			g.Dispose();
			g = null;
			
			return ApplyBrush( srcImg, dstImg );
		}
		
		#endregion
	}
}
