/*
 * Frames the unchanged photo on a canvas half again as large, over vertical bars that alternate
 * between two gradients. The first gradient gets black bars, and a copy is repainted with the
 * second gradient. The first image is then drawn back over the copy with black keyed out, so the
 * second gradient shows only in the bars. A white, blue and white outline and a full-canvas shape
 * come next, then the banded photo frame, an outer white frame and ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Whisky3: Filter
	{
		public override void Init()
		{
			effectType = EffectType.Whisky3;
			info.Initialize( effectType, false, false, true );
		}
	
		public override IFilter Clone()
		{
			return base.Clone( new Whisky3() );
		}

		public Whisky3(): base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = MyImage.NewImage( srcImg, srcImg.Width*3/2, srcImg.Height*3/2 );
			
			Graphics g = Graphics.FromImage( img );
			g.Clear( Color.White );

			MCGradient gra = new MCGradient();
			gra.OpenCSV( 2 );
			gra.Draw( g, new RectangleF( 0, 0, img.Width, img.Height ) );
			
			int offsetX = img.Width/9;

			for ( int i = 0; i < 4; i ++ )
				g.FillRectangle( Brushes.Black, (2*i+1)*offsetX, 0, offsetX, img.Height );
			g.Dispose();
			g = null;

			Bitmap src2 = (Bitmap) img.Clone();
			
			g = Graphics.FromImage( src2 );

			gra.OpenCSV( 3 );
			gra.Draw( g, new RectangleF( 0, 0, src2.Width, src2.Height ) );

			ImageAttributes imgattrs = new ImageAttributes();
			imgattrs.SetColorKey( Color.Black, Color.Black );
			// Pure black pixels of img are transparent here, so gradient 3 stays visible only
			// where the bars were.
			g.DrawImage( img, new Rectangle( 0, 0, src2.Width, src2.Height ), 0, 0, src2.Width, src2.Height, GraphicsUnit.Pixel, imgattrs );
			Utility.DisposeImage( ref img );
			imgattrs.Dispose();
			imgattrs = null;

			// A 400x300 source gives max(1, 300/150) = 2 px bands and lines.
			offsetX = System.Math.Max( 1, System.Math.Min( srcImg.Width, srcImg.Height ) / 150 );
			int x0 = src2.Width/36;
			int y0 = x0;
			int w0 = src2.Width - 2*x0;
			int h0 = src2.Height - 2*y0;

			Pen p0 = new Pen( Color.White, offsetX );
			Pen p1 = new Pen( Color.FromArgb( 26, 32, 154 ), offsetX );
			// Each pen is offsetX wide and each rectangle steps in by offsetX, so the three lines
			// sit side by side.
			g.DrawRectangle( p0, x0, y0, w0, h0 );
			g.DrawRectangle( p1, x0+offsetX, y0+offsetX, w0-2*offsetX, h0-2*offsetX );
			g.DrawRectangle( p0, x0+2*offsetX, y0+2*offsetX, w0-4*offsetX, h0-4*offsetX );
			p0.Dispose();
			p1.Dispose();

			Shape s = new Shape();
			s.OpenCSV( (int) EffectType.Shape2 );
			s.BorderWidth = offsetX;		
			// The shape is drawn before the photo, so the photo and its bands cover the shape's
			// middle.
			s.Draw( g, new RectangleF( 0, 0, src2.Width, src2.Height ) );
			s.Dispose();
			
			// Antialiasing is turned off here so the edges of the filled bands stay crisp.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			x0 = src2.Width*3/18;
			y0 = src2.Height*3/18;
			w0 = srcImg.Width;
			h0 = srcImg.Height;
			SolidBrush blueBrush = new SolidBrush( System.Drawing.Color.FromArgb( 26, 32, 154 ) );
			g.FillRectangle( Brushes.Black, x0-3*offsetX, y0-3*offsetX, w0+6*offsetX, h0+6*offsetX );
			g.FillRectangle( blueBrush, x0-2*offsetX, y0-2*offsetX, w0+4*offsetX, h0+4*offsetX );
			g.FillRectangle( Brushes.Black, x0-offsetX, y0-offsetX, w0+2*offsetX, h0+2*offsetX );

			blueBrush.Dispose();
			
			Rectangle r0 = new Rectangle( x0, y0, w0, h0 );
			// The photo is copied in at full size, with no scaling, into the centred rectangle.
			MyImage.Clear( src2, r0 );
			g.DrawImage( srcImg, r0, 0, 0, w0, h0, GraphicsUnit.Pixel );
			g.Dispose();
			g = null;

			offsetX = System.Math.Min( srcImg.Width, srcImg.Height ) / 20;
			OutsideFrame of = new OutsideFrame( offsetX, offsetX, Color.White );
			img = of.Apply( src2 );
			of.Dispose();
			of = null;

			Utility.DisposeImage( ref src2 );
			
			return ApplyBrush( srcImg, img );
		}
	}
}
