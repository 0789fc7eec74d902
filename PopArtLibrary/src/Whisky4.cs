/*
 * Frames the color photo on a canvas half again as large, over a background of straight and
 * mirrored gradient bars that are merged by color-keying black. The photo sits inside a yellow and
 * a blue band, a thin green outline runs near the canvas edge, and an outer white frame and
 * ApplyBrush finish it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Whisky4: Filter
	{
		public override void Init()
		{
			effectType = EffectType.Whisky4;
			info.Initialize( effectType, false, false, true );
		}
	
		public override IFilter Clone()
		{
			return base.Clone( new Whisky4() );
		}

		public Whisky4(): base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = MyImage.NewImage( srcImg, srcImg.Width*3/2, srcImg.Height*3/2 );
			
			Graphics g = Graphics.FromImage( img );
			g.Clear( Color.White );

			MCGradient gra = new MCGradient();
			gra.OpenCSV( 4 );
			gra.Draw( g, new RectangleF( 0, 0, img.Width, img.Height ) );

			Bitmap src2 = (Bitmap) img.Clone();
			// The mirror is made before the bars go onto img, so it stays free of bars.
			src2.RotateFlip( RotateFlipType.Rotate180FlipX );

			int offsetX = src2.Width/9;

			for ( int i = 0; i < 4; i ++ )
				g.FillRectangle( Brushes.Black, (2*i+1)*offsetX, 0, offsetX, src2.Height );
			g.Dispose();
			g = null;

			g = Graphics.FromImage( src2 );
			ImageAttributes imgattrs = new ImageAttributes();
			imgattrs.SetColorKey( Color.Black, Color.Black );
			// With black keyed out, src2's mirrored gradient shows only through the bars.
			g.DrawImage( img, new Rectangle( 0, 0, src2.Width, src2.Height ), 0, 0, src2.Width, src2.Height, GraphicsUnit.Pixel, imgattrs );
			Utility.DisposeImage( ref img );
			imgattrs.Dispose();
			imgattrs = null;

			// The bands here are a 50th of the smaller side, at least 1 px: a 400x300 source gives
			// 6.
			offsetX = System.Math.Max( 1, System.Math.Min( srcImg.Width, srcImg.Height ) / 50 );
			int x0 = src2.Width*3/18;
			int y0 = src2.Height*3/18;
			int w0 = srcImg.Width;
			int h0 = srcImg.Height;
			SolidBrush blueBrush = new SolidBrush( System.Drawing.Color.FromArgb( 60, 88, 160 ) );
			// The blue fill is drawn second and one step smaller, so it leaves a yellow band
			// outside a blue band, each offsetX wide.
			g.FillRectangle( Brushes.Yellow, x0-2*offsetX, y0-2*offsetX, w0+4*offsetX, h0+4*offsetX );
			g.FillRectangle( blueBrush, x0-offsetX, y0-offsetX, w0+2*offsetX, h0+2*offsetX );
			blueBrush.Dispose();
			Rectangle r0 = new Rectangle( x0, y0, w0, h0 );
			MyImage.Clear( src2, r0 );
			g.DrawImage( srcImg, r0, 0, 0, w0, h0, GraphicsUnit.Pixel );
			
			x0 = src2.Width/36;
			y0 = x0;
			w0 = src2.Width - 2*x0;
			h0 = src2.Height - 2*y0;
			// The pen width uses integer division: offsetX 6 gives 3, and offsetX 1 gives 0.
			Pen p0 = new Pen( System.Drawing.Color.FromArgb( 62, 160, 82 ), offsetX/2 );
			g.DrawRectangle( p0, x0, y0, w0, h0 );
			p0.Dispose();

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
