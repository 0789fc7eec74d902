/*
 * Displaces the image with two perpendicular sine waves and resamples it through
 * Deform.OffsetFilterAntiAlias. Int1 and Int2 are the horizontal amplitude and wavelength, Int3
 * and Int4 the vertical ones, and Bool1 makes the vertical pair copy the horizontal pair.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RenleZa
{
	public class Waves:Filter
	{
		public override void Init(){
			effectType = EffectType.Waves;
			info = new FilterInfo(effectType, false, false,
			                      new IntParameter(LanguageItem.DESC_WaveAmplitude, 20, 1, 500, LanguageItem.AmplitudeH, ""),
			                      new IntParameter(LanguageItem.DESC_WaveLength, 50, 2, 1000, LanguageItem.WaveLengthH, ""),
			                      new IntParameter(LanguageItem.DESC_WaveAmplitude, 20, 1, 500, LanguageItem.AmplitudeV, ""),
			                      new IntParameter(LanguageItem.DESC_WaveLength, 50, 2, 1000, LanguageItem.WaveLengthV, ""),
			                      new BoolParameter(LanguageItem.DESC_WaveSymmetric, false, LanguageItem.Symmetric));
		}
		public override void RandomValues(){
			info.RandomValues(rand);
			// Amplitudes fall in 1 to 100 and wavelengths in 2 to 200.
			info.Int1 = 1+rand.Next(100);
			info.Int2 = 2+rand.Next(199);
			info.Int3 = 1+rand.Next(100);
			info.Int4 = 2+rand.Next(199);
		}
		public override IFilter Clone(){
			return info.Clone(new Waves());
		}
		public override int GetParamCount() {
			return 20;
		}
		public override void SetParam(int index) {
			// Index 0 to 19 steps the amplitude from 5 to 100 and the wavelength from 10 to 200.
			info.Int1 = info.Int3 = 5+5*index;
			info.Int2 = info.Int4 = 10+10*index;
		}
		public Waves()
		{
			Init();
		}
		public Waves(int amplitudeH, int amplitudeV, int frequencyH, int frequencyV) {
			Init();
			// The frequency arguments are stored in the wavelength slots, Int2 and Int4.
			info.Int1 = amplitudeH;
			info.Int3 = amplitudeV;
			info.Int2 = frequencyH;
			info.Int4 = frequencyV;
		}
		public override Bitmap Apply(Bitmap srcImg)
		{
			if(info.Bool1) {
				// This overwrites the stored vertical values, so they stay equal to the horizontal
				// ones after the call.
				info.Int3 = info.Int1;
				info.Int4 = info.Int2;
			}
			int width = srcImg.Width;
			int height = srcImg.Height;
			int x;
			double num1;
			double num2;
			double fx;
			double fy;
			FloatPoint[,] fp = new FloatPoint[width, height];
			Point[,] p = new Point[width, height];
			Point center = new Point();
			center.X = width / 2;
			center.Y = height / 2;
			for(x = 0; x < width; x++) {
				for(int i = 0; i < height; i++) {
					// The row index drives the x shift and the column index the y shift. Example:
					// Int1 20 and Int2 50 give fy = i + 20 at x 0 and i - 20 at x 25.
					num1 = (double)info.Int3 * Math.Sin(2 * Math.PI * (float)i / info.Int4);
					num2 = (double)info.Int1 * Math.Cos(2 * Math.PI * (float)x / info.Int2);
					fx = x + num1;
					fy = i + num2;
					if ((fx >= 0) && (fx < width))
					{
						fp[x,i].X = fx;
						p[x,i].X = (int)fx;
					}
					else
					{
						// A source coordinate outside the image falls back to 0, not to the
						// nearest edge.
						fp[x,i].X = 0;
						p[x,i].X = 0;
					}
					
					if ((fy >= 0) && (fy < height))
					{
						fp[x,i].Y = fy;
						p[x,i].Y = (int)fy;
					}
					else
					{
						fp[x,i].Y = 0;
						p[x,i].Y = 0;
					}
				}
			}
			
			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, fp, false));
		}
	}
}
