/*
 * Builds a poster-style frame around a grayscale copy of the photo, on a canvas half again as
 * large. A gradient is drawn and a vertically mirrored copy is made. Black vertical bars are then
 * painted on the original, and the original is drawn over the mirror with black keyed out, so bars
 * of the mirrored gradient alternate with the straight one. Nested bands, a triple outline and
 * four corner shapes follow, then an outer white frame and ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Whisky2: Filter
	{
		public override void Init()
		{
			effectType = EffectType.Whisky2;
			info.Initialize( effectType, false, false, true );
		}
	
		public override IFilter Clone()
		{
			return base.Clone( new Whisky2() );
		}

		public Whisky2(): base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = MyImage.NewImage( srcImg, srcImg.Width*3/2, srcImg.Height*3/2 );
			
			Graphics g = Graphics.FromImage( img );
			g.Clear( Color.White );

			MCGradient gra = new MCGradient();
			gra.OpenCSV( 1 );
			gra.Draw( g, new RectangleF( 0, 0, img.Width, img.Height ) );

			Bitmap src2 = (Bitmap) img.Clone();
			// The copy is mirrored before the bars are painted on img, so the copy has no bars.
			src2.RotateFlip( RotateFlipType.Rotate180FlipX );

			int offsetX = src2.Width/9;

			// Bars start at ninths 1, 3, 5 and 7 of the width, each a ninth wide: a 600 px canvas
			// gets bars at x = 66, 198, 330 and 462, each 66 wide.
			for ( int i = 0; i < 4; i ++ )
				g.FillRectangle( Brushes.Black, (2*i+1)*offsetX, 0, offsetX, src2.Height );
			g.Dispose();
			g = null;

			g = Graphics.FromImage( src2 );
			ImageAttributes imgattrs = new ImageAttributes();
			// Pure black in img becomes transparent, so src2 shows through the bars; any pure
			// black in the gradient is keyed out as well.
			imgattrs.SetColorKey( Color.Black, Color.Black );
			g.DrawImage( img, new Rectangle( 0, 0, src2.Width, src2.Height ), 0, 0, src2.Width, src2.Height, GraphicsUnit.Pixel, imgattrs );
			Utility.DisposeImage( ref img );
			imgattrs.Dispose();
			imgattrs = null;

			Grayscale gray = new Grayscale();
			Bitmap img1 = gray.Apply( srcImg );
			gray.Dispose();
			gray = null;

			offsetX = System.Math.Max( 1, System.Math.Min( srcImg.Width, srcImg.Height ) / 150 );
			// For a 400x300 source the canvas is 600x450, so x0 = 100 and y0 = 75, which centres
			// the photo with 100 px on each side.
			int x0 = src2.Width*3/18;
			int y0 = src2.Height*3/18;
			int w0 = img1.Width;
			int h0 = img1.Height;
			SolidBrush blueBrush = new SolidBrush( System.Drawing.Color.FromArgb( 26, 168, 66 ) );
			// The fills go from largest to smallest, so each covers the middle of the one before
			// and leaves black, green and black bands, each offsetX wide.
			g.FillRectangle( Brushes.Black, x0-3*offsetX, y0-3*offsetX, w0+6*offsetX, h0+6*offsetX );
			g.FillRectangle( blueBrush, x0-2*offsetX, y0-2*offsetX, w0+4*offsetX, h0+4*offsetX );
			g.FillRectangle( Brushes.Black, x0-offsetX, y0-offsetX, w0+2*offsetX, h0+2*offsetX );
			blueBrush.Dispose();
			Rectangle r0 = new Rectangle( x0, y0, w0, h0 );
			MyImage.Clear( src2, r0 );
			g.DrawImage( img1, r0, 0, 0, w0-1, h0, GraphicsUnit.Pixel );
			
			x0 = src2.Width/36;
			y0 = x0;
			w0 = src2.Width - 2*x0;
			h0 = src2.Height - 2*y0;

			Pen p0 = new Pen( Color.Red, offsetX);
			Pen p1 = new Pen( Color.FromArgb( 26, 168, 66 ), offsetX);
			g.DrawRectangle( p0, x0, y0, w0, h0 );
			g.DrawRectangle( p1, x0+offsetX, y0+offsetX, w0-2*offsetX, h0-2*offsetX );
			g.DrawRectangle( p0, x0+2*offsetX, y0+2*offsetX, w0-4*offsetX, h0-4*offsetX );
			p0.Dispose();
			p1.Dispose();

			Shape s = new Shape();
			s.OpenCSV( (int) EffectType.Shape );
			s.BorderWidth = offsetX;		
			
			offsetX = src2.Width/54;
			int size = src2.Width/9;
			s.Draw( g, new RectangleF( x0+offsetX, y0+offsetX, size, size ) );
			s.Draw( g, new RectangleF( x0+w0-offsetX-size, y0+offsetX, size, size ) );
			s.Draw( g, new RectangleF( x0+offsetX, y0+h0-offsetX-size, size, size ) );
			s.Draw( g, new RectangleF( x0+w0-offsetX-size, y0+h0-offsetX-size, size, size ) );			
			s.Dispose();

			g.Dispose();
			g = null;

			Utility.DisposeImage( ref img1 );			

			// The white outer frame is a twentieth of the smaller source side.
			offsetX = System.Math.Min( srcImg.Width, srcImg.Height ) / 20;
			OutsideFrame of = new OutsideFrame( offsetX, offsetX, Color.White );
			img1 = of.Apply( src2 );
			of.Dispose();
			of = null;

			Utility.DisposeImage( ref src2 );

			return ApplyBrush( srcImg, img1 );
		}
	}
}
