/*
 * Builds a tiled wallpaper by scaling the source down to one tile, then passing Int1 and Int2 to
 * the held SeamlessTile so it returns that tile made seamless. count by count2 copies of the
 * returned tile are then drawn side by side. The output size comes from the tile actually
 * returned, not from the source.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using RenleZa;

namespace Velnefen
{
	public class SeamlessBackground : Filter
	{
		private SeamlessTile seamlessTile = new SeamlessTile();
		
		#region Init
		
		public SeamlessBackground() {
			Init();
		}
		
		public override void Init() {
			effectType = EffectType.SeamlessBackground;
			info = new FilterInfo( effectType, false, false, true,
				new IntParameter( LanguageItem.Edge, 20, 0, 50, LanguageItem.Percent, "%" ),
				new IntParameter( LanguageItem.Brightness, 20, 0, 50, LanguageItem.Blur, "%" ),
				new IntParameter( LanguageItem.Width, 4, 1, 100, LanguageItem.Hyphen, "" ),
				new IntParameter( LanguageItem.Height, 4, 1, 100, LanguageItem.Vertical, "" )
			);
		}
		
		public override IFilter Clone() {
			return info.Clone( new SeamlessBackground() );
		}
		
		#endregion
		
		#region GetParam
		
		public override int GetParamCount() {
			return 12;
		}
		
		/// <summary>
		/// Twelve presets with square grids from 1x1 to 12x12.
		/// </summary>
		public override void SetParam( int index ) {
			info.Int1 = info.Int2 = 20;
			info.Int3 = info.Int4 = 1 + index;
		}
		
		public override string GetParamName( int language, int index ) {
			// Reading a name leaves info set to that preset.
			SetParam( index );
			return info.Text( language, 3, 4 );
		}
		
		#endregion
		
		#region Apply
		
		public override Bitmap Apply( Bitmap srcImg ) {
			int w = srcImg.Width, h = srcImg.Height;
			int count = info.Int3, count2 = info.Int4;
			
			seamlessTile.info.Int1 = info.Int1;
			seamlessTile.info.Int2 = info.Int2;
			
			// The tile side shrinks with the grid: 1000x800 with a 4x4 grid gives a 250x200 tile,
			// and 4x4 of those is 1000x800, the source size.
			Bitmap resize = new Resize( 2 * w / (count + count2), 2 * h / (count + count2), InterpolationMode.Bicubic ).Apply( srcImg );
			
			Bitmap background = seamlessTile.Apply( resize );
			
			// The downscaled copy is released once the tile exists; only background is used from
			// here on.
			Utility.DisposeImage( ref resize );
			
			int bgW = background.Width, bgH = background.Height;
			
			// Both tile sides were divided by the mean of the two counts, so unequal grids do not
			// restore the source size. 1000x800 with 2x4 gives a 333x266 tile and, if SeamlessTile
			// keeps that size, a 666x1064 result.
			Bitmap dstImg = MyImage.NewImage( srcImg, count * bgW, count2 * bgH );
			
			Graphics g = Graphics.FromImage( dstImg );
			g.SmoothingMode = SmoothingMode.None;
			
			// Tiles are placed at whole-pixel offsets i*bgW and j*bgH, so copies meet edge to edge
			// without overlap.
			for( int i=0; i<count; i++ ) {
				for( int j=0; j<count2; j++ ) {
					g.DrawImage( background, i * bgW, j * bgH, bgW, bgH );
				}
			}
			
			Utility.DisposeImage( ref background );
			
			return ApplyBrush( srcImg, dstImg );
		}
		
		#endregion
	}
}
