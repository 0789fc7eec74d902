/*
 * Fills an image with a packed grid of ring-filled circles, or squares when Bool2 is set. The
 * shapes use a five-colour palette and sit over a Color1 background or over a copy of the source.
 * The public Apply picks the layering, and the grid overload packs square blocks of cells greedily
 * into an occupancy table made fresh for each call. DrawShape then paints each block's rings. All
 * random choices come from the shared rand, so RandomValues, SetParam and RandomColors change the
 * palette that later drawing reads back from info.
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
	public class ColoredCircles : Filter
	{
		#region Init
		
		public ColoredCircles() {
			Init();
		}
		
		public override void Init() {
			effectType = EffectType.ColoredCircles;
			// Int1 is divided by six in the grid pass to get the cell side in pixels. Color1
			// serves as both the background and the ring colour, and Color2 to Color6 form the
			// palette.
			info = new FilterInfo( effectType, true, true, true,
				new IntParameter( LanguageItem.Size, 100, 10, 1000, LanguageItem.Pixel, "px" ), // Int1 = size
				null, null, null,
				new BoolParameter( LanguageItem.RoundCorner, false, LanguageItem.Style ), // Bool1
				new BoolParameter( LanguageItem.Wrap, false, LanguageItem.Border ), // Bool2
				new BoolParameter( LanguageItem.Preset, false, LanguageItem.Pattern ), // Bool3
				null,
				new ColorParameter( LanguageItem.Background, Color.White, LanguageItem.Color1), // Color1
				new ColorParameter( Color.FromArgb( 0, 114, 153 ), LanguageItem.Color2), // Color2
				new ColorParameter( Color.FromArgb( 186, 216, 10 ), LanguageItem.Color3),// Color3
				new ColorParameter( Color.FromArgb( 255, 128, 0 ), LanguageItem.Color4), // Color4
				new ColorParameter( Color.FromArgb( 153, 0, 0 ), LanguageItem.Color5), // Color5
				new ColorParameter( Color.FromArgb( 255, 255, 128 ), LanguageItem.Color6) // Color6
			);
		}
		
		public override void RandomValues() {
			info.RandomValues( rand );
			// Int1 lands in 50..200. Since Next(100) gives 0..99, Bool1 is set 9 times in 100,
			// Bool2 24 times and Bool3 49 times.
			info.Int1 = 50 + rand.Next( 151 );
			info.Bool1 = rand.Next(100)>90;
			info.Bool2 = rand.Next(100)>75;
			info.Bool3 = rand.Next(100)>50;
			RandomColors();
		}
		
		public override IFilter Clone() {
			return info.Clone( new ColoredCircles() );
		}
		
		#endregion
		
		#region GetParam
		
		public override int GetParamCount() {
			return 30;
		}
		
		public override int GetParamMainIndex() {
			return 5;
		}
		
		/// <summary>
		/// Thirty presets in three groups of ten. Within each group Int1 runs 50, 55 … 95, and the
		/// groups are plain, Bool3 layered and Bool2 squares. For index 23: Int1 = 65 with Bool2
		/// on.
		/// </summary>
		public override void SetParam( int index ) {
			if( index < 10 ) {
				info.Int1 = 50 + 5 * index;
				info.Bool2 = false;
				info.Bool3 = false;
			} else if( index < 20 ) {
				info.Int1 = 50 + 5 * (index - 10);
				info.Bool2 = false;
				info.Bool3 = true;
			} else {
				info.Int1 = 50 + 5 * (index - 20);
				info.Bool2 = true;
				info.Bool3 = false;
			}
			
			info.Bool1 = false;
			
			RandomColors();
		}
		
		public override string GetParamName( int language, int index ) {
			return info.TextIntBool( language, 1, 2, 3 );
		}
		
		#endregion
		
		private void RandomColors() {
			// Color1 and Color2 are always one dark and one light, so the first palette colour
			// stands out from the background. A coin flip decides which is which.
			if( rand.Next(100) > 50 ) {
				info.Color1 = ColorSpace.PMS.GetDarkColor( rand );
				info.Color2 = ColorSpace.PMS.GetLightColor( rand );
			} else {
				info.Color1 = ColorSpace.PMS.GetLightColor( rand );
				info.Color2 = ColorSpace.PMS.GetDarkColor( rand );
			}
			
			info.Color3 = ColorSpace.PMS.RandomColor( rand );
			info.Color4 = ColorSpace.PMS.GetDarkColor( rand );
			info.Color5 = ColorSpace.PMS.GetLightColor( rand );
			info.Color6 = ColorSpace.PMS.RandomColor( rand );
		}
		
		#region Apply
		
		public override Bitmap Apply( Bitmap srcImg ) {
			Bitmap dstImg;
			
			// Three grids at half, two-thirds and full size (at least 20) are drawn on the turned
			// image, so their cells line up from the opposite corner. Two sparse grids are then
			// drawn upright on top. For Int1 = 100 the sizes are 50, 66 and 100.
			if( info.Bool3 ) {
				// Flip some extra shapes
				dstImg = MyImage.NewImage( srcImg, info.Color1 );
				dstImg.RotateFlip( RotateFlipType.Rotate180FlipNone );
				Apply( dstImg, Math.Max( 20, info.Int1 / 2 ) );
				Apply( dstImg, Math.Max( 20, info.Int1 * 2 / 3 ) );
				Apply( dstImg, info.Int1 );
				dstImg.RotateFlip( RotateFlipType.Rotate180FlipNone );
				Apply( dstImg, Math.Max( 20, info.Int1 * 2 / 3 ), true );
				Apply( dstImg, info.Int1, true );
			} else if( info.Bool1 ) {
				dstImg = (Bitmap) srcImg.Clone();
				Apply( dstImg, info.Int1 );
			} else {
				dstImg = MyImage.NewImage( srcImg, info.Color1 );
				Apply( dstImg, info.Int1 );
			}
			
			return ApplyBrush( srcImg, dstImg );
		}
		
		public void Apply( Bitmap dstImg, int Int1 ) {
			Apply( dstImg, Int1, false );
		}
		
		public void Apply( Bitmap dstImg, int Int1, bool skip ) {
			int w = dstImg.Width, h = dstImg.Height;
			
			// count is the cell side in pixels and diameter is the gap left between neighbouring
			// shapes. For Int1 = 100 on 800x600: count = 16, gap 5.33, countX = 50, and countY =
			// 50*600/800 = 37.
			int count = Math.Max( 1, Int1 / 6 );
			
			float diameter = count / 3.0f;
			
			int countX = Math.Max( 1, w / count );
			int countY = Math.Max( 1, countX * h / w );
			
			Graphics g = Graphics.FromImage( dstImg );
			
			float half = diameter / 2.0f;
			
			Color[] colors = new Color[5];
			colors[0] = info.Color2;
			colors[1] = info.Color3;
			colors[2] = info.Color4;
			colors[3] = info.Color5;
			colors[4] = info.Color6;
			
			// The occupancy table is local to this call, so each layer packs independently of the
			// ones drawn before it.
			bool[,] filled = new bool[countX, countY];
			
			for( int i=0; i<countX; i++ ) { // Columns
				for( int j=0; j<countY; j++ ) { // Rows
					if( filled[i,j] == false ) {
						// In skip mode a free cell starts a block only when Next(100) is 25 or
						// less, 26 chances in 100.
						if( (!skip) || rand.Next( 100 )<=25 ) {
							// Block side starts at 3 to 6 cells, is clamped to the grid edge, then
							// shrinks one cell at a time until the whole square is free. If it
							// reaches one cell, destroyed is still true and nothing is drawn, so
							// lone cells stay empty.
							int maxGroup = 3 + rand.Next( 4 );
							if( i + maxGroup > countX)
								maxGroup = countX - i;
							if( j + maxGroup > countY )
								maxGroup = countY - j;
							
							bool destroyed = true;
							while( maxGroup > 1 && destroyed != false ) {
								destroyed = false;
								for( int a=i; a<i+maxGroup; a++ ) {
									for( int b=j; b<j+maxGroup; b++ ) {
										if( filled[a,b] ) {
											destroyed = true;
											break;
										}
									}
								}
								
								if( destroyed )
									maxGroup--;
							}
							
							if( destroyed == false ) {
								// The shape starts half a gap into the block and is one gap
								// narrower than it. A 3-cell block with count 16 gives a 42.67 px
								// shape at an offset of 2.67.
								DrawShape( g, colors, (i * count) + half, (j * count) + half, maxGroup * count - diameter );
								for( int a=i; a<i+maxGroup; a++ ) {
									for( int b=j; b<j+maxGroup; b++ ) {
										if( a>=0 && a<countX && b>=0 && b<countY )
											filled[a,b] = true;
									}
								}
							}
						} // skip
					} // filled[i,j]
				} // j
			} // i
			
			g.Dispose();
			g = null;
		}
		
		public void DrawShape( Graphics g, Color[] colors, float x, float y, float dia ) {
			try {
				if( colors == null ) {
					colors = new Color[5];
					colors[0] = info.Color2;
					colors[1] = info.Color3;
					colors[2] = info.Color4;
					colors[3] = info.Color5;
					colors[4] = info.Color6;
				}
				
				SolidBrush brush = new SolidBrush( info.Color2 ), stroke = new SolidBrush( info.Color1 );
				// When Bool2 is set, every shape becomes a square drawn without antialiasing;
				// otherwise shapes are anti-aliased ellipses.
				g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;
				
				// index keeps the outer colour's position so later rings can step onward through
				// the palette from it, wrapping at the end.
				int index = rand.Next( colors.Length );
				
				brush.Color = colors[index];
				
				float half = dia / 2.0f;
				
				RectangleF rect = new RectangleF( x, y, dia, dia );
				if( info.Bool2 )
					g.FillRectangle( brush, rect );
				else
					g.FillEllipse( brush, rect );
				
				float cx = rect.X + half;
				float cy = rect.Y + half;
				
				int num = 6;
				
				Color color = colors[rand.Next( colors.Length )];
				
				// Ring i has diameter dia*(1-(i+1)/7), so a 70 px shape gets rings of 60, 50, 40,
				// 30, 20 and 10 px. A ring is Color1 when Next(100) is above 80 (19 in 100).
				// Otherwise, with even odds, it takes the next palette colour or the one colour
				// picked before the loop.
				for( int i=0; i<num; i++ ) {
					float factor = (i + 1.0f) / (num + 1);
					rect = Utility.RectangleFromCenter( cx, cy, dia - dia * factor );
					
					if( rand.Next( 100 ) > 80 ) {
						if( info.Bool2 )
							g.FillRectangle( stroke, rect );
						else
							g.FillEllipse( stroke, rect );
					} else {
						if( rand.Next( 100 ) > 50 ) {
							index++;
							if( index == colors.Length )
								index = 0;
							brush.Color = colors[index];
						} else {
							brush.Color = color;
						}
						
						if( info.Bool2 )
							g.FillRectangle( brush, rect );
						else
							g.FillEllipse( brush, rect );
					}
				} // i
				
				brush.Dispose();
				brush = null;
				
				stroke.Dispose();
				stroke = null;
			} catch {}
		}
		#endregion
	}
}
