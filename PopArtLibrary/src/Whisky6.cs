/*
 * Frames the photo on a canvas half again as large, over vertical bars of two gradients merged by
 * color-keying black. The canvas gets a light blue outline and two passes of a shape scaled past
 * the edges. Only an ellipse of the photo is pasted into the centre; its corners keep the
 * background behind them, and a yellow ellipse outlines it. An outer white frame and ApplyBrush
 * finish it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Whisky6: Filter
	{
		public override void Init()
		{
			effectType = EffectType.Whisky6;
			info.Initialize( effectType, false, false, true );
		}
	
		public override IFilter Clone()
		{
			return base.Clone( new Whisky6() );
		}

		public Whisky6(): base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = MyImage.NewImage( srcImg, srcImg.Width*3/2, srcImg.Height*3/2 );
			
			Graphics g = Graphics.FromImage( img );
			g.Clear( Color.White );

			MCGradient gra = new MCGradient();
			gra.OpenCSV( 5 );
			gra.Draw( g, new RectangleF( 0, 0, img.Width, img.Height ) );

			int offsetX = img.Width/9;

			for ( int i = 0; i < 4; i ++ )
				g.FillRectangle( Brushes.Black, (2*i+1)*offsetX, 0, offsetX, img.Height );
			g.Dispose();
			g = null;

			Bitmap src2 = (Bitmap) img.Clone();
			
			g = Graphics.FromImage( src2 );

			gra.OpenCSV( 6 );
			gra.Draw( g, new RectangleF( 0, 0, src2.Width, src2.Height ) );

			ImageAttributes imgattrs = new ImageAttributes();
			imgattrs.SetColorKey( Color.Black, Color.Black );
			g.DrawImage( img, new Rectangle( 0, 0, src2.Width, src2.Height ), 0, 0, src2.Width, src2.Height, GraphicsUnit.Pixel, imgattrs );
			Utility.DisposeImage( ref img );
			imgattrs.Dispose();
			imgattrs = null;

			// A 400x300 source gives max(1, 300/100) = 3 px lines.
			offsetX = System.Math.Max( 1, System.Math.Min( srcImg.Width, srcImg.Height ) / 100 );
			int x0 = src2.Width/36;
			int y0 = x0;
			int w0 = src2.Width - 2*x0;
			int h0 = src2.Height - 2*y0;

			Pen p = new Pen( Color.FromArgb( 116, 220, 255 ), offsetX );
			g.DrawRectangle( p, x0, y0, w0, h0 );
			p.Dispose();
	
			Shape s = new Shape();
			s.OpenCSV( (int) EffectType.Shape4 );
			s.BorderWidth = offsetX;		
			s.Color2 = s.BorderColor = s.Color1 = System.Drawing.Color.Yellow;
			// The rectangle reaches 5% past every canvas edge. This first, all-yellow pass is also
			// offsetX+2 px larger on each side, so it can show as a rim around the second pass.
			s.Draw( g, new RectangleF( -src2.Width/20-offsetX-2, -src2.Height/20-offsetX-2, src2.Width*1.1f+2*offsetX+4, src2.Height*1.1f+2*offsetX+4 ) );
			// The shape settings are opened again before the second, smaller pass.
			s.OpenCSV( (int) EffectType.Shape4 );
			s.BorderWidth = offsetX;		
			s.Draw( g, new RectangleF( -src2.Width/20, -src2.Height/20, src2.Width*1.1f, src2.Height*1.1f ) );
			s.Dispose();

			x0 = src2.Width*3/18;
			y0 = src2.Height*3/18;
			w0 = (int) srcImg.Width;
			h0 = (int) srcImg.Height;
			
			// back starts as a copy of the photo. The canvas area that will sit behind the photo
			// is copied into it, and then an ellipse is filled with the photo.
			Bitmap back = (Bitmap) srcImg.Clone();
			Graphics g1 = Graphics.FromImage( back );
			g1.DrawImage( src2, new Rectangle( 0, 0, w0, h0 ), x0, y0, w0, h0, GraphicsUnit.Pixel );
			g1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// The texture starts at the origin, so the pixels inside the ellipse line up with the
			// photo's own positions.
			TextureBrush brush = new TextureBrush( srcImg );
			g1.FillEllipse( brush, 0, 0, w0, h0 );
			brush.Dispose();
			g1.Dispose();
			g1 = null;

			// Only the ellipse differs from the canvas beneath, so pasting back changes nothing
			// outside the ellipse.
			g.DrawImage( back, new Rectangle( x0, y0, w0, h0 ), 0, 0, w0, h0, GraphicsUnit.Pixel );
			Pen p1 = new Pen( Color.Yellow, offsetX );
			g.DrawEllipse( p1, x0, y0, w0, h0 );
			p1.Dispose();
			Utility.DisposeImage( ref back );

			g.Dispose();
			g = null;
			
			offsetX = System.Math.Min( srcImg.Width, srcImg.Height ) / 20;
			OutsideFrame of = new OutsideFrame( offsetX, offsetX, Color.White );
			back = of.Apply( src2 );

			of.Dispose();
			of = null;
			Utility.DisposeImage( ref src2 );
	
			return ApplyBrush( srcImg, back );
		}
	}
}
