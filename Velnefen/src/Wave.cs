/*
 * Distorts an image with a wave. Each pixel (i, j) is mapped to a source position shifted
 * horizontally by a sine of its row and vertically by a cosine of its column. Apply builds this
 * map of fractional coordinates, hands it to Deform.OffsetFilterAntiAlias, and passes the result
 * to ApplyBrush. The property setters hold amplitudes and frequencies within their ranges, and
 * Save and Open turn them into a string and back, which Clone also uses.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

#endregion

namespace RenleZa
{
	public sealed class Wave : Filter
	{
		private int amplitudeH;
		private int amplitudeV;
		private int frequencyH;
		private int frequencyV;
		private bool symmetric;
		
		public override void Init()
		{
			effectType = EffectType.Wave;
			AmplitudeH = 20;
			AmplitudeV = 20;
			FrequencyH = 50;
			FrequencyV = 50;
			symmetric = false;
		}
		
		/// <summary>
		/// Copies by saving to a string and opening it in a fresh instance.
		/// </summary>
		public override IFilter Clone()
		{
			Wave newEffect = new Wave();
			string str = Save();
			newEffect.Open(str);
			return newEffect;
		}
		
		/// <summary>
		/// Expects five fields in the order SaveInt4Bool1 writes them. int.Parse and bool.Parse
		/// throw on malformed text, and the setters ignore out-of-range numbers.
		/// </summary>
		public override void Open(string file)
		{
			string[] str = filterIO.Split(file);
			AmplitudeH = int.Parse(str[0]);
			AmplitudeV = int.Parse(str[1]);
			FrequencyH = int.Parse(str[2]);
			FrequencyV = int.Parse(str[3]);
			symmetric = bool.Parse(str[4]);
		}
		
		public override string Save()
		{
			FilterIO IO = new FilterIO();
			return IO.SaveInt4Bool1(AmplitudeH, AmplitudeV, FrequencyH, FrequencyV, symmetric);
		}
		
		public Wave()
		{
			Init();
		}

		/// <summary>
		/// Calls Init first, so an out-of-range argument leaves that default (20 or 50) in place
		/// and Symmetric stays false.
		/// </summary>
		public Wave(int amplitudeH, int amplitudeV, int frequencyH, int frequencyV)
		{
			Init();
			AmplitudeH = amplitudeH;
			AmplitudeV = amplitudeV;
			FrequencyH = frequencyH;
			FrequencyV = frequencyV;
		}

		public bool Symmetric
		{
			get
			{
				return symmetric;
			}

			set
			{
				symmetric = value;
			}
		}

		public int AmplitudeH
		{
			get
			{
				return amplitudeH;
			}

			set
			{
				// Values outside 1 to 500 are ignored and the previous amplitude is kept.
				if ((value >= 1) && (value <= 500))
					amplitudeH = value;
			}
		}

		public int AmplitudeV
		{
			get
			{
				return amplitudeV;
			}

			set
			{
				if ((value >= 1) && (value <= 500))
					amplitudeV = value;
			}
		}

		public int FrequencyH
		{
			get
			{
				return frequencyH;
			}

			set
			{
				// The frequency is used as the wave's period in pixels (the divisor in Apply), and
				// the lower bound of 2 keeps it nonzero.
				if ((value >= 2) && (value <= 1000))
					frequencyH = value;
			}

		}

		public int FrequencyV
		{
			get
			{
				return frequencyV;
			}

			set
			{
				if ((value >= 2) && (value <= 1000))
					frequencyV = value;
			}

		}
		
		public override int GetParamCount()
		{
			return 20;
		}
		
		public override void SetParam(int index)
		{
			// Index 0 to 19 gives amplitudes 5 to 100 and periods 10 to 200; index 3, for example,
			// gives 20 and 40.
			AmplitudeH = AmplitudeV = 5 + 5 * index;
			FrequencyH = FrequencyV = 10 + 10 * index;
		}
	
		public override Bitmap Apply(Bitmap srcImg)
		{				
			int width = srcImg.Width;
			int height = srcImg.Height;
									
			FloatPoint[,] pts = new FloatPoint[width, height];
			Point[,] points = new Point[width, height];
			Point center = new Point();
			center.X = width / 2;
			center.Y = height / 2;	
							
			double x;
			double y;
			double xOffset;
			double yOffset;
			
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					// With symmetric set, the row wave reuses the horizontal amplitude and period,
					// so both directions match. For example, with AmplitudeH 20 and period 50,
					// column i = 0 gives xOffset = 20 * cos(0) = 20, so y = j + 20.
					yOffset = (symmetric ? AmplitudeH : AmplitudeV) * Math.Sin(2 * Math.PI * (float)j / (symmetric ? frequencyH : frequencyV));
					xOffset = AmplitudeH * Math.Cos(2 * Math.PI * (float)(i) / frequencyH);
					
					x = i + yOffset;
					y = j + xOffset;
					
					// A coordinate outside the image is clamped to 0 on that axis, so pixels
					// displaced past an edge sample from row 0 or column 0.
					if ((x >= 0) && (x < width))
					{
						pts[i,j].X = x;
						points[i,j].X = (int)x;
					}
					else
					{
						pts[i,j].X = 0;
						points[i,j].X = 0;
					}
						
					if ((y >= 0) && (y < height))
					{
						pts[i,j].Y = y;
						points[i,j].Y = (int)y;						
					}
					else
					{
						pts[i,j].Y = 0;
						points[i,j].Y = 0;
					}
				}
			}			
			
			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, pts, false));
		}	
	}
}
