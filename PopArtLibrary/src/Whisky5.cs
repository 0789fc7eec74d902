/*
 * Draws a shape over a white canvas half again as large, then centres the photo on it inside a
 * purple band. Two outer frames of the same width are then added, purple first and white outside
 * it, before ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Whisky5: Filter
	{
		public override void Init()
		{
			effectType = EffectType.Whisky5;
			info.Initialize( effectType, false, false, true );
		}
	
		public override IFilter Clone()
		{
			return base.Clone( new Whisky5() );
		}

		public Whisky5(): base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = MyImage.NewImage( srcImg, srcImg.Width*3/2, srcImg.Height*3/2 );
			
			Graphics g = Graphics.FromImage( img );
			g.Clear( Color.White );

			int offsetX = System.Math.Max( 1, System.Math.Min( srcImg.Width, srcImg.Height ) / 150 );

			Shape s = new Shape();
			s.OpenCSV( (int) EffectType.Shape3 );
			s.BorderWidth = offsetX;		
			s.Draw( g, new RectangleF( 0, 0, img.Width, img.Height ) );
			s.Dispose();

			// Antialiasing is off so the band and photo edges stay on whole pixels.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			
			int x0 = img.Width*3/18;
			int y0 = img.Height*3/18;
			int w0 = srcImg.Width;
			int h0 = srcImg.Height;
			SolidBrush blueBrush = new SolidBrush( System.Drawing.Color.FromArgb( 60, 20, 92 ) );
			g.FillRectangle( blueBrush, x0-offsetX, y0-offsetX, w0+2*offsetX, h0+2*offsetX );
			blueBrush.Dispose();
			
			Rectangle r0 = new Rectangle( x0, y0, w0, h0 );
			MyImage.Clear( img, r0 );
			g.DrawImage( srcImg, r0, 0, 0, w0, h0, GraphicsUnit.Pixel );
			g.Dispose();
			g = null;

			// The frame width is a 40th of the smaller side: 400x300 gives 7.
			offsetX = System.Math.Min( srcImg.Width, srcImg.Height ) / 40;
			OutsideFrame of = new OutsideFrame( offsetX, offsetX, Color.FromArgb( 60, 20, 92 ) );
			Bitmap src2 = of.Apply( img );

			Utility.DisposeImage( ref img );

			// The same frame object is reused, so changing its color switches the second pass from
			// purple to white and wraps the purple frame in a white one.
			of.info.Color1 = Color.White;
			img = of.Apply( src2 );
			of.Dispose();
			of = null;

			Utility.DisposeImage( ref src2 );

			return ApplyBrush( srcImg, img );
		}
	}
}
