/*
 * Draws a random shape pattern on a white canvas with the held MCShape, then folds it with the
 * held KaleidoscopePattern. Both helpers keep their own random settings between calls, and
 * RandomValues and SetParam reshuffle them. Apply copies only the type, Bool1 and the shape index
 * into them.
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
	public class RandomKaleidoscope : Filter
	{
		MCShape mcShape = new MCShape();
		KaleidoscopePattern kaleidoscopePattern = new KaleidoscopePattern();
		
		#region Init
		
		public RandomKaleidoscope() {
			Init();
		}
		
		public override void Init() {
			effectType = EffectType.RandomKaleidoscope;
			info = new FilterInfo( effectType, false, true, true,
				new IntParameter( LanguageItem.Kaleidoscope, 2, 1, 10, LanguageItem.Type, "" ), // Int1 KaleidoscopePattern
				null, null, null, null, null,
				new BoolParameter( LanguageItem.Mirror, true, LanguageItem.BuiltInPattern ), // Bool1
				null, null, null, null, null, null, null, null, null, null, null,
				new ListParameter( LanguageItem.Shape, 7, 0, 8, LanguageItem.Circle, "" ), // List2
				null
			);
		}
		
		public override void RandomValues() {
			info.RandomValues( rand );
			// Int1 is 2 or 3 here. mcShape.Background is forced on after mcShape randomises
			// itself.
			info.Int1 = 2 + rand.Next(2);
			mcShape.RandomValues( true );
			mcShape.Background = true;
			kaleidoscopePattern.RandomValues();
		}
		
		public override IFilter Clone() {
			return info.Clone( new RandomKaleidoscope() );
		}
		
		#endregion
		
		#region GetParam
		
		public override int GetParamCount() {
			return 36;
		}

		/// <summary>
		/// Everything is randomised first, then the 36 presets are fixed. Indices 0..17 use type 2
		/// with Bool1 and 18..35 use type 3 without it. List2 = index % 9 walks the nine shapes
		/// twice in each half.
		/// </summary>
		public override void SetParam( int index ) {
			RandomValues();
			if( index < 18 ) {
				info.Int1 = 2;
				info.Bool1 = true;
				info.List2 = index % 9;
			} else {
				info.Int1 = 3;
				info.Bool1 = false;
				info.List2 = index % 9;
			}
		}
		
		public override string GetParamName( int language, int index ) {
			return info.TextIntBool( language, 1, 1 );
		}
		
		#endregion
		
		public override Bitmap Apply( Bitmap srcImg ) {
			Bitmap dstImg;
			
			bool resized = false;
			
			// Outside preview, images whose doubled size stays under 48 million pixels are drawn
			// at twice the width and height, then scaled back down bicubically. 3000x2000
			// qualifies at 24 million; 4000x3000 does not, since it comes to exactly 48 million.
			if( (!isPreview) && 4 * srcImg.Width * srcImg.Height < 48E6 ) {
				dstImg = MyImage.NewImage( srcImg, 2 * srcImg.Width, 2 * srcImg.Height, Color.White );
				resized = true;
			} else {
				dstImg = MyImage.NewImage( srcImg, Color.White );
			}
			
			mcShape.Type = mcShape.SHAPE_TYPE[info.List2];
			mcShape.Apply( ref dstImg );
			
			kaleidoscopePattern.info.Int2 = info.Int1;
			kaleidoscopePattern.info.Bool2 = info.Bool1;
			kaleidoscopePattern.Apply( ref dstImg );
			
			if( resized ) {
				Bitmap temp = new Resize( dstImg.Width / 2, dstImg.Height / 2, InterpolationMode.Bicubic ).Apply( dstImg );
				Utility.DisposeImage( ref dstImg );
				dstImg = temp;
			}
			
			return ApplyBrush( srcImg, dstImg );
		}
	}
}
