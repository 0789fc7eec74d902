/*
 * Remaps each pixel through a blend of the identity and a circle inversion about the image centre.
 * Int1, from -200 to 200, is the percentage weight on the inversion. Apply reads the locked source
 * and writes colour into a locked clone, averaging ten bilinear samples per pixel taken at
 * sub-pixel offsets. Alpha in the result keeps the clone's values.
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
	public class PolarInversion : Filter
	{
		#region Init
		
		public PolarInversion() {
			Init();
		}
		
		/// <summary>
		/// Int1 is a percentage; 100 gives a pure inversion and 0 leaves positions unchanged.
		/// </summary>
		public PolarInversion(int amount) {
			Init();
			info.Int1 = amount;
		}
		
		public override void Init() {
			effectType = EffectType.PolarInversion;
			info = new FilterInfo( effectType, false, false, true,
				new IntParameter( LanguageItem.Amount, 100, -200, 200, LanguageItem.Strength, "" ) // Int1
			);
		}
		
		public override IFilter Clone() {
			return info.Clone( new PolarInversion() );
		}
		
		#endregion
		
		#region GetParam
		
		public override int GetParamCount() {
			return 40;
		}
		
		/// <summary>
		/// Forty presets step Int1 from -200 to 190 in steps of 10.
		/// </summary>
		public override void SetParam( int index ) {
			info.Int1 = -200 + 10 * index;
		}
		
		public override string GetParamName( int language, int index ) {
			// Reading a name leaves info set to that preset.
			SetParam( index );
			return info.Text( language, 1 );
		}
		
		#endregion
		
		#region Apply
		
		public override unsafe Bitmap Apply( Bitmap srcImg ) {
			int w = srcImg.Width, h = srcImg.Height;
			float cx = w / 2.0f, cy = h / 2.0f;
			
			float radius = Math.Min( cx, cy );
			float radius2 = radius * radius;
			
			float amount = info.Int1 / 100.0f;
			
			// Ten sample offsets inside a unit square, with x = frac(3i/10) and y = i/10. This
			// gives (0,0), (0.3,0.1), (0.6,0.2), (0.9,0.3), (0.2,0.4) and so on.
			int n = 3;
			int m = n * n + 1;
			PointF[] vecs = new PointF[m];
			
			for( int i=0; i<m; i++ ) {
				double x = (double) (i * n) / (double) m;
				double y = (double) i / (double) m;
				
				x -= (int) x;
				
				vecs[i] = new PointF( (float) x, (float) y );
			}
			
			Bitmap dstImg = (Bitmap) srcImg.Clone();
			
			BitmapData dstData = dstImg.LockBits( new Rectangle( 0, 0, w, h ), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb );
			BitmapData srcData = srcImg.LockBits( new Rectangle( 0, 0, w, h ), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );
			
			int pad = (srcData.Stride - w * 4);
			
			byte *pSrc = (byte *) srcData.Scan0.ToPointer(), pSrc0 = pSrc, pDst = (byte *) dstData.Scan0.ToPointer();
			for( int y=0; y<h; y++ ) {
				float dy = y - cy;
				
				for( int x=0; x<w; x++ ) {
					float sumR = 0.0f, sumG = 0.0f, sumB = 0.0f;
					float dx = x - cx;
					
					foreach( PointF v in vecs ) {
						float nx = dx + v.X;
						float ny = dy - v.Y;
						
						// The scale factor is 1 when amount is 0, and radius²/d² when amount is 1,
						// which sends a point at distance d to distance radius²/d. On a 200x100
						// image radius is 50, so with Int1 = 100 a sample 25 px from the centre
						// reads from 100 px out.
						float a = (1.0f - amount) * 1.0f + radius2 / (nx * nx + ny * ny) * amount;
						
						// Coordinates wrap around the image. C# % keeps the sign of the dividend,
						// so negative results are shifted up by the width or height.
						int sx = ((int) (nx * a + cx)) % w;
						int sy = ((int) (ny * a + cy)) % h;
						
						if( sx < 0 ) {
							sx = w + sx;
						}
						
						if( sy < 0 ) {
							sy = h + sy;
						}
						
						float x0 = (nx * a + cx) - (float) Math.Floor( nx * a + cx );
						float y0 = (ny * a + cy) - (float) Math.Floor( ny * a + cy );
						float x1 = 1.0f - x0;
						float y1 = 1.0f - y0;
						
						float totalR = 0.0f;
						float totalG = 0.0f;
						float totalB = 0.0f;
						float totalA = 0.0f;
						
						byte *ptr = pSrc0 + srcData.Stride * sy + 4 * sx;
						
						totalR += x1 * y1 * ptr[2];
						totalG += x1 * y1 * ptr[1];
						totalB += x1 * y1 * ptr[0];
						totalA += x1 * y1;
						
						// Bilinear weights are added only for neighbours inside the image.
						// Dividing by totalA below rescales the weights used so they sum to one at
						// the right and bottom edges.
						if( sx < w - 1 ) {
							ptr = pSrc0 + srcData.Stride * sy + 4 * sx + 4;
							totalR += x0 * y1 * ptr[2];
							totalG += x0 * y1 * ptr[1];
							totalB += x0 * y1 * ptr[0];
							totalA += x0 * y1;
						}
						
						if( sy < h - 1 ) {
							ptr = pSrc0 + srcData.Stride * (sy + 1) + 4 * sx;
							totalR += x1 * y0 * ptr[2];
							totalG += x1 * y0 * ptr[1];
							totalB += x1 * y0 * ptr[0];
							totalA += x1 * y0;
						}
						
						if( sx < w - 1 && sy < h - 1 ) {
							ptr = pSrc0 + srcData.Stride * (sy + 1) + 4 * sx + 4;
							totalR += x0 * y0 * ptr[2];
							totalG += x0 * y0 * ptr[1];
							totalB += x0 * y0 * ptr[0];
							totalA += x0 * y0;
						}
						
						sumR += totalR / totalA;
						sumG += totalG / totalA;
						sumB += totalB / totalA;
					}
					
					// In Format32bppArgb memory the byte order is blue, green, red, alpha; only
					// the first three are written.
					pDst[2] = (byte) (sumR / m);
					pDst[1] = (byte) (sumG / m);
					pDst[0] = (byte) (sumB / m);
					
					pSrc += 4;
					pDst += 4;
				}
				
				pSrc += pad;
				pDst += pad;
			}
			
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );
			
			// The centre pixel is replaced with its left neighbour. For even sizes, that pixel's
			// first sample lies exactly on the centre, where radius²/d² has no finite value.
			Utility.SetPixel( dstImg, dstImg.Width / 2, dstImg.Height / 2, Utility.GetPixel( dstImg, dstImg.Width / 2 - 1, dstImg.Height / 2 ) );
			
			return ApplyBrush( srcImg, dstImg );
		}
		#endregion
	}
}
