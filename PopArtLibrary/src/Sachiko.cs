/*
 * Builds a pop-art picture from a thresholded image. It starts a destination bitmap from the
 * source and info.Color5, then paints three filled quadrilaterals whose corners are scaled from a
 * fixed reference canvas, then lays the threshold image over them at alpha 80. The effect type
 * picks both the preset palette that InitParams writes and which of two polygon layouts
 * ApplyEffect draws. When layers are exported outside preview, the background copy and the
 * threshold layer are kept apart, and no composited bitmap is returned.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// サチコ絵画
	/// </summary>
	public class Sachiko : VectorThreshold
	{
		/// <summary>
		/// Passes a new instance with the same effect type to the base Clone overload and returns
		/// its result.
		/// </summary>
		public override IFilter Clone()
		{
			return base.Clone( new Sachiko( base.effectType ) );
		}

		/// <summary>
		/// Twenty steps, so indices for SetParam and GetParamName run from 0 to 19.
		/// </summary>
		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam( int index )
		{
			// Maps the step index to info.Int1 in steps of 5: index 0 gives 50, index 10 gives 100
			// and index 19 gives 145.
			info.Int1 = 50 + index*5;
		}

		public override String GetParamName( int language, int index )
		{
			// The label is formatted from info.Int1, so asking for a name also leaves that step
			// set as the current parameter.
			SetParam( index );
			return info.TextInt1( language, 1 );
		}

		public Sachiko( EffectType effectType ) : base( effectType )
		{
		    base.effectType    = effectType;
		    hasColorPalette    = true;
		    InitParams();
		}

		public override void Init()
		{
			base.Init();
		    // The presets are written after base.Init, so they take precedence over any colors it
		    // assigns.
		    InitParams();
		}

		private void InitParams()
		{
			// Fills palette slots 1 to 4 with fixed presets for the white/blue or the black/red
			// variants; any other effect type leaves the slots unchanged.
			if(effectType == EffectType.SATI_WHITE || effectType == EffectType.SachikoBlue)
			{
				info.colorPar[1] = new ColorParameter( Color.FromArgb( 255, 128, 176 ), LanguageItem.SATI_COLOR1 );
				info.colorPar[2] = new ColorParameter( Color.FromArgb( 255, 160, 144 ), LanguageItem.SATI_COLOR2 );
				info.colorPar[3] = new ColorParameter( Color.FromArgb( 255, 128,   0 ), LanguageItem.SATI_COLOR3 );
				info.colorPar[4] = new ColorParameter( Color.FromArgb(  10, 140, 160 ), LanguageItem.SATI_COLOR4 );
			}
			else if(effectType == EffectType.SATI_BLACK || effectType == EffectType.SachikoRed)
			{
				info.colorPar[1] = new ColorParameter( Color.FromArgb( 150, 128, 192 ), LanguageItem.SATI_COLOR1 );
				info.colorPar[2] = new ColorParameter( Color.FromArgb( 255,   0,  96 ), LanguageItem.SATI_COLOR2 );
				info.colorPar[3] = new ColorParameter( Color.FromArgb( 255, 228,  64 ), LanguageItem.SATI_COLOR3 );
				info.colorPar[4] = new ColorParameter( Color.FromArgb( 192,  64,  64 ), LanguageItem.SATI_COLOR4 );
			}
		}

	    /// <summary>
		/// 色･トーン分解後のエフェクト処理
	    /// </summary>
	    public override Bitmap ApplyEffect( Bitmap srcImg, Bitmap thresholdImg, int language )
	    {
	        layerInfo.Clear();

	        Bitmap dstImg = MyImage.NewImage( srcImg, info.Color5 );

	        if(exportLayers && !isPreview)
	        {
	            // Keeps a copy of the plain background before any polygon is painted onto dstImg.
	            bgImg = (Bitmap)(dstImg.Clone());

	        }

	        // Padded by two pixels; together with the -1 coordinates below, each polygon runs past
	        // the image border, so its antialiased edge does not show inside the picture.
	        int width  = thresholdImg.Width  + 2;
	        int height = thresholdImg.Height + 2;

	        using(Graphics g = Graphics.FromImage( dstImg ))
	        {
	            g.SmoothingMode = SmoothingMode.AntiAlias;

	            using(SolidBrush brush = new SolidBrush( info.Color3 ))
	            {
	                if(effectType == EffectType.SATI_WHITE || effectType == EffectType.SachikoBlue)
	                {
	                    // Corners are given on a 680×906 reference canvas and scaled as
	                    // width*n/680 with integer division; for width 1362, 358 becomes 717.
	                    // Later polygons overdraw earlier ones, so the order Color4, Color2,
	                    // Color3 decides what stays visible.
	                    int defaultWidth  = 680;
	                    int defaultHeight = 906;

	                    PointF [] pts = new PointF [4];
	                    pts[0] = new Point( -1, -1 );
	                    pts[1] = new Point( width*358/defaultWidth, -1 );
	                    pts[2] = new Point( width*406/defaultWidth, height );
	                    pts[3] = new Point( -1, height );
	                    brush.Color = info.Color4;
	                    AddPolygon( g, brush, pts, language, 1 );

	                    pts = new PointF [4];
	                    pts[0] = new Point( -1, -1 );
	                    pts[1] = new Point( width*408/defaultWidth, -1 );
	                    pts[2] = new Point( width*446/defaultWidth, height*494/defaultHeight );
	                    pts[3] = new Point( -1, height*526/defaultHeight );
	                    brush.Color = info.Color2;
	                    AddPolygon( g, brush, pts, language, 2 );

	                    pts = new PointF [4];
	                    pts[0] = new Point( width*406/defaultWidth,  -1 );
	                    pts[1] = new Point( width,  -1 );
	                    pts[2] = new Point( width,  height*456/defaultHeight );
	                    pts[3] = new Point( width*392/defaultWidth, height*444/defaultHeight );
	                    brush.Color = info.Color3;
	                    AddPolygon( g, brush, pts, language, 3 );
	                }
	                else
	                {
	                    // Same scheme on a 692×922 reference; here the Color3 block at the upper
	                    // right is drawn before the Color2 block at the upper left.
	                    int defaultWidth  = 692;
	                    int defaultHeight = 922;

	                    PointF [] pts = new PointF [4];
	                    pts[0] = new Point( -1, -1 );
	                    pts[1] = new Point( width*242/defaultWidth, -1 );
	                    pts[2] = new Point( width*336/defaultWidth, height );
	                    pts[3] = new Point( -1, height );
	                    brush.Color = info.Color4;
	                    AddPolygon( g, brush, pts, language, 1 );

	                    pts = new PointF [4];
	                    pts[0] = new Point( width*321/defaultWidth, -1 );
	                    pts[1] = new Point( width,  -1 );
	                    pts[2] = new Point( width,  height*565/defaultHeight );
	                    pts[3] = new Point( width*321/defaultWidth, height*535/defaultHeight );
	                    brush.Color = info.Color3;
	                    AddPolygon( g, brush, pts, language, 2 );

	                    pts = new PointF [4];
	                    pts[0] = new Point( -1, -1 );
	                    pts[1] = new Point( width*322/defaultWidth, -1 );
	                    pts[2] = new Point( width*322/defaultWidth, height*560/defaultHeight );
	                    pts[3] = new Point( -1,  height*560/defaultHeight );
	                    brush.Color = info.Color2;
	                    AddPolygon( g, brush, pts, language, 3 );
	                }
	            }
	            int alpha = 80;

	            if(exportLayers && !isPreview)
	            {
	                // In export mode the threshold image is stored as its own layer with the same
	                // alpha, and null is returned, so callers must take the result from the layer
	                // list rather than from the return value.
	                layerInfo.Add( new LayerInfo( (Bitmap)(thresholdImg.Clone()),
	                    LP.Text( language, LanguageItem.MONO_LAYER_LINE ),
	                    0, 0, 0, alpha ) );
	                return null;
	            }
	            else
	            {
	                // The whole threshold image is stretched over the full destination, with attr
	                // supplying the alpha; attr is disposed in finally even if drawing throws.
	                ImageAttributes attr = MyGraphics.GetImageAttributes( alpha );
	                try
	                {
	                    g.DrawImage( thresholdImg, new Rectangle( 0, 0, dstImg.Width, dstImg.Height ),
	                        0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel, attr );
	                }
	                finally
	                {
	                    if(attr != null) attr.Dispose();
	                }
	            }
	        }
	        return dstImg;
	    }
	}
}
