/*
 * Posterizes a photo into four colors, adds an optional caption strip below it and an optional
 * outer frame. Apply reads pixels from a copy that may be blurred and gamma corrected, and it
 * writes colors into a clone of the source. Each pixel is ranked by how many channels fall below
 * rising thresholds. Init declares the parameters, RandomValues and SetParam adjust them, and
 * Apply reads them through info: Int1 feeds the gamma correction, Bool1 turns on the frame, Bool2
 * the blur, Bool3 the caption, and Color1 to Color4 set the tones.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;


namespace PopArtLibrary
{
	public class YesWeCan: Filter
	{
		public override void Init()
		{
			effectType = EffectType.YesWeCan;
			// Int1 defaults to 100 within 10 to 500, all three switches default to on, and the
			// four colors default to dark blue, red, grey-blue and cream.
			info.Initialize( effectType, false, false, true, new IntParameter[] { new IntParameter( LanguageItem.Threshold, 100, 10, 500, LanguageItem.ThresholdHelp ), IntParameter.Dummy() }, new BoolParameter[] { new BoolParameter( LanguageItem.Frame, true, LanguageItem.FrameHelp ),
				                                                                                                                                                                                                 new BoolParameter( LanguageItem.Processing, true, LanguageItem.ProcessingHelp ), new BoolParameter( LanguageItem.Text, true, LanguageItem.TextHelp ) }, new ColorParameter[] { new ColorParameter( LanguageItem.C1, Color.FromArgb( 0, 50, 77 ), LanguageItem.C1_Help ),
				                                                                                                                                                                                                                                   new ColorParameter( LanguageItem.C2, Color.FromArgb( 215, 26, 33 ), LanguageItem.C2_Help ), new ColorParameter( LanguageItem.C3, Color.FromArgb( 124, 164, 174 ), LanguageItem.C3_Help ),
				                                                                                                                                                                                                                                   new ColorParameter( LanguageItem.C4, Color.FromArgb( 252, 228, 168 ), LanguageItem.C4_Help ) } );
			info.intPar[0].SetGradient( Color.Black, Color.White );
			info.InitializeString( new StringParameter( LanguageItem.YourText, "Your Text", LanguageItem.TextHelp ), "Arial Black", 10, FontStyle.Bold );
		}
	
		public override void RandomValues()
		{
			// The base randomizes everything first, and the lines below then override Int1 and the
			// colors.
			info.RandomValues( rand );

			info.Int1 = 80 + Utility.Rand( rand, 41 );
			// Color1 is always dark and Color4 always light, which keeps the tone order of the
			// posterization.
			info.Color1 = ColorSpace.PMS.GetDarkColor( rand );
			info.Color2 = ColorSpace.PMS.RandomColor( rand, false );
			info.Color3 = ColorSpace.PMS.RandomColor( rand, false );
			info.Color4 = ColorSpace.PMS.GetLightColor( rand );
		}

		public override IFilter Clone()
		{
			return base.Clone( new YesWeCan() );
		}

		public YesWeCan(): base()
		{
			Init();
		}

		public override int GetParamCount()
		{
			return( 20 );
		}
		
		/// <summary>
		/// The 20 presets step Int1 by 10: index 0 gives 50 and index 19 gives 240.
		/// </summary>
		public override void SetParam( int index )
		{
			info.Int1 = 50 + 10 * index;
		}

		public override string GetParamName( int language, int index )
		{
			// Building the name changes info.Int1, so the filter stays set to that preset
			// afterwards.
			SetParam( index );
			return( info.TextInt1( language, 1 ) );
		}

		/// <summary>
		/// These helpers are kept between calls, and Apply overwrites gammaCorrection's Int1 each
		/// time.
		/// </summary>
		private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
		private GammaCorrection gammaCorrection = new GammaCorrection( 100 );

		/// <summary>
		/// True when at least two of the three channels are below val. For example, (70, 90, 200)
		/// is false at 80 but true at 120.
		/// </summary>
		private bool Darker( int val, int r, int g, int b )
		{
			if ( ( r < val && g < val ) || ( r < val && b < val ) || ( g < val && b < val ) )
				return( true );
			return( false );
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;

			Bitmap src2 = null;	

			if ( info.Bool2 )
			{
				src2 = edgePreservingBlur.Apply( srcImg );
			}
			else
			{
				src2 = (Bitmap) srcImg.Clone();
			}

			// Correction is skipped at 100.
			if ( info.Int1 != 100 )
			{
				gammaCorrection.info.Int1 = info.Int1;
				gammaCorrection.Apply( ref src2 );
			}

			Bitmap image = (Bitmap) srcImg.Clone();

			BitmapData imageData = Utility.LockBits( image, width, height );
			// src2 is locked as 32bppArgb, so each pixel is 4 bytes in blue, green, red, alpha
			// order; index 2 is red, and alpha is never written.
			BitmapData img2Data = Utility.LockBits( src2, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );

			// The padding bytes at the end of each locked row are skipped after every row.
			int srcOffset = img2Data.Stride-width*4;
			// The stripe height grows with the image: 1200 rows gives step 3, so stripes are 3
			// rows high.
			int step = 1+height/500;

			Bitmap newImage = null;

			byte *src = (byte *) img2Data.Scan0.ToPointer();
			byte *dest = (byte *) imageData.Scan0.ToPointer();

			for ( int y = 0; y < height; y ++ )
			{
				for ( int x = 0; x < width; x ++, src += 4, dest += 4 )
				{
					// The first threshold a pixel passes picks its tone: below 80 gives Color1,
					// 120 gives Color2, 160 gives Color3, 200 gives stripes, and everything else
					// gives Color4.
					if ( Darker( 80, src[2], src[1], src[0] ) )
					{
						dest[2] = info.Color1.R;
						dest[1] = info.Color1.G;
						dest[0] = info.Color1.B;
					}
					else
					{
						if ( Darker( 120, src[2], src[1], src[0] ) )
						{
							dest[2] = info.Color2.R;
							dest[1] = info.Color2.G;
							dest[0] = info.Color2.B;
						}
						else
						{
							if ( Darker( 160, src[2], src[1], src[0] ) )
							{
								dest[2] = info.Color3.R;
								dest[1] = info.Color3.G;
								dest[0] = info.Color3.B;
							}
							else
							{
								if ( Darker( 200, src[2], src[1], src[0] ) )
								{
									// Between 160 and 200 the rows alternate between Color3 and
									// Color4 every step rows.
									if ( y/step % 2 == 0 )
									{
										dest[2] = info.Color3.R;
										dest[1] = info.Color3.G;
										dest[0] = info.Color3.B;
									}
									else
									{
										dest[2] = info.Color4.R;
										dest[1] = info.Color4.G;
										dest[0] = info.Color4.B;
									}
								}
								else
								{
									dest[2] = info.Color4.R;
									dest[1] = info.Color4.G;
									dest[0] = info.Color4.B;
								}
							}
						}
					}


				}
				
				src += srcOffset;
				dest += srcOffset;
			}

			Utility.UnlockBits( image, imageData );
			Utility.UnlockBits( src2, img2Data );

			Utility.DisposeImage( ref src2 );

			// A caption strip is added only when text is switched on and the text is not empty.
			if ( info.Bool3 && info.String1.Length > 0 )
			{
				try
				{
					// The strip starts at 22.8% of the image height: 1000 rows gives 228 px.
					float textHeight = image.Height*228f/1000f;

					Font font = Fonts.GetFont( info.FamilyName, info.fontStyle, image.Width, 0, textHeight, info.String1 );
					
					if ( font != null )
					{
						Size size = Fonts.MeasureString( font, info.String1 );
						float measuredHeight = size.Height*20f/19f;
					
						// If the fitted text needs no more than half the strip, a font a third of
						// the strip's height is used instead. Otherwise the strip grows or shrinks
						// to the measured height.
						if ( measuredHeight <= textHeight/2 )
						{
							font = Fonts.GetFont( info.FamilyName, textHeight/3, info.fontStyle, GraphicsUnit.Pixel ); 
						}
						else
						{
							textHeight = measuredHeight;
						}
					}

					// The new image is taller by the strip height, and the poster is drawn at its
					// top.
					newImage = MyImage.NewImage( srcImg, image.Width, image.Height+(int)textHeight );

					Graphics g = Graphics.FromImage( newImage );

					RectangleF rect = new RectangleF( 0, image.Height, image.Width, textHeight );
					SolidBrush brush = new SolidBrush( info.Color1 );

					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
					
					g.FillRectangle( brush, rect );

					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					g.DrawImage( image, new Rectangle( 0, 0, image.Width, image.Height ), 0, 0, image.Width-1, image.Height, GraphicsUnit.Pixel );
					
					if ( font != null )
					{
						brush.Color = info.Color3;
						g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
						StringFormat format = Fonts.GetStringFormat( StringAlignment.Center, StringAlignment.Center );

						g.DrawString( info.String1, font, brush, rect, format );
						brush.Dispose();
						brush = null;
						format.Dispose();
						format = null;

						font.Dispose();
						font = null;
					}

					g.Dispose();
					g = null;
				}
				catch( Exception err )
				{
					// On failure the error is shown and no caption is drawn.
					MyMsgBox.ErrorBoxDev( err );
				}
			}
			else
			{
				newImage = (Bitmap) image.Clone();

				Graphics g = Graphics.FromImage( newImage );
				g.DrawImage( image, new Rectangle( 0, 0, image.Width, image.Height ), 0, 0, image.Width-1, image.Height, GraphicsUnit.Pixel );
				g.Dispose();
				g = null;
			}

			Utility.DisposeImage( ref image );

			// The frame width scales with the smaller side: 674 px gives 674*46/1348 = 23.
			if ( info.Bool1 )
			{
				int offsetX = System.Math.Min( newImage.Width, newImage.Height ) * 46 / 1348;
				OutsideFrame of = new OutsideFrame( offsetX, offsetX, info.Color4 );
				image = of.Apply( newImage );
				of.Dispose();
				of = null;

				Utility.DisposeImage( ref newImage );

				return( ApplyBrush( srcImg, image ) );
			}
			
			return( ApplyBrush( srcImg, newImage ) );
		}
	}
}
