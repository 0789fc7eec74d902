/*
 * Paints one airbrush dab into the bitmap in place. It works on a square of size.Width+1 pixels at
 * size.X, size.Y. Each pixel is blended toward the brush colour by a weight taken from the
 * inherited ellipse and hardness settings. Weights are computed into the factors table on the call
 * that finds it null, and every later dab reuses that table. The single-argument Apply returns an
 * unchanged copy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen
{
	public class Airbrush : BasicBrush
	{
		public override void Init()
		{
			effectType = EffectType.Airbrush;
		}

		public override IFilter Clone()
		{
			return new Airbrush(Ellipse, Hardness, FillSize, BrushColor);
		}

		public override void Open(string file)
		{
		}

		public override string Save()
		{
			return "";
		}

		/// <summary>
		/// The base receives 0 and white, and FillSize and BrushColor are set afterwards, so the
		/// colour passed in replaces the white one.
		/// </summary>
		public Airbrush(bool e, int h, Rectangle fillSize, Color brushColor) : base(e, h, 0, Color.White)
		{
			Init();
			FillSize = fillSize;
			BrushColor = brushColor;
		}

		public Color BrushColor
		{
			set
			{
				foreColor = value;
			}
			get
			{
				return foreColor;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			return (Bitmap)srcImg.Clone();
		}

		public unsafe override void Apply(Bitmap srcImg, Bitmap orgImg)
		{
			if (!start) return;
			try
			{
				int sz = size.Width;
				int sx = size.X;
				int sy = size.Y;
				sz = sz + 1;
				double a = sz / 2.0;
				double b = a * a;
				// This is the peak opacity from hardness. Hardness 50 gives 50·√50/1000 ≈ 0.354,
				// so the centre cell reaches about 35% of the brush colour. Hardness 100 skips
				// weighting and paints at full strength.
				double c = hardness * Math.Sqrt(hardness) / 1000.0;
				bool useFactor = false;
				// The table keeps the size and hardness of the call that built it. On that call,
				// cells outside the image are still weighed, so later dabs near other edges find
				// them filled.
				if (factors == null)
				{
					factors = new double[sz, sz];
					useFactor = true;
				}
				Rectangle rect = new Rectangle(0, 0, srcImg.Width, srcImg.Height);
				BitmapData dataO = srcImg.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				try
				{
				byte* ptrO = (byte*)dataO.Scan0.ToPointer();
				for (int j = 0; j < sz; j++) // row
				{
					bool rowOut = sy + j < 0 || sy + j >= srcImg.Height;
					if (rowOut && !useFactor) continue;
					double acc2 = (j - a) * (j - a);
					for (int i = 0; i < sz; i++) // colomn
					{
						bool outside = rowOut || sx + i < 0 || sx + i >= srcImg.Width;
						if (outside && !useFactor) continue;
						byte* curO = ptrO + (sy + j) * dataO.Stride + (sx + i) * 4;
						if (ellipse)
						{
							double acc1 = (i - a) * (i - a) + acc2;
							double d = Math.Sqrt(acc1);
							if (d > a) continue;
							double factor = 1;
							if (hardness < 100)
							{
								if (useFactor)
								{
									double acc = c - c * acc1 / b;
									factor = Math.Min(1, acc);
									// The outermost ring, within one pixel of radius a, is scaled
									// by its remaining distance, which softens the rim.
									if (d > a - 1) factor = factor * (a - d);
									factors[i, j] = factor;
								}
								else factor = factors[i, j];
							}
							if (outside) continue;
							// Each channel is a linear blend, and the bytes lie in memory as B, G,
							// R, A. Weight 0.354, brush R 200 and pixel R 100 give about 135.
							// Alpha moves toward 255, gains 1 and is capped at 255.
							double factor1 = 1 - factor;
							*(curO + 2) = (byte)Math.Min(255, factor * foreColor.R + factor1 * *(curO + 2));
							*(curO + 1) = (byte)Math.Min(255, factor * foreColor.G + factor1 * *(curO + 1));
							*curO = (byte)Math.Min(255, factor * foreColor.B + factor1 * *curO);
							*(curO + 3) = (byte)Math.Min(255, factor * 255 + factor1 * *(curO + 3) + 1);
						}
						else
						{
							double factor = 1;
							if (hardness < 100)
							{
								if (useFactor)
								{
									// On a square brush, the weight falls linearly with the larger
									// axis distance from the centre and reaches 0 at the tile
									// edge.
									double acc = c - c * Math.Max(Math.Abs(i - a), Math.Abs(j - a)) / a;
									factor = Math.Min(1, acc);
									factors[i, j] = factor;
								}
								else factor = factors[i, j];
							}
							if (outside) continue;
							double factor1 = 1 - factor;
							*(curO + 2) = (byte)Math.Min(255, factor * foreColor.R + factor1 * *(curO + 2));
							*(curO + 1) = (byte)Math.Min(255, factor * foreColor.G + factor1 * *(curO + 1));
							*curO = (byte)Math.Min(255, factor * foreColor.B + factor1 * *curO);
							*(curO + 3) = (byte)Math.Min(255, factor * 255 + factor1 * *(curO + 3) + 1);
						}
					}
				}
				}
				finally
				{
					// The bitmap is unlocked even when the pixel loop throws.
					srcImg.UnlockBits(dataO);
				}
				return;
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(e);
				return;
			}
		}
	}
}
