/*
 * Smooths an image while keeping edges: it averages nearby pixels with Gaussian-like integer
 * weights, but a neighbour counts for a colour channel only if that channel differs from the
 * centre pixel's value by no more than the threshold. Apply rebuilds the kernel when the radius
 * has changed. It then runs the horizontal pass ApplyX, rotates the result by 90 degrees, runs
 * ApplyX again so that pass works on columns, and rotates back. The radius and threshold live in
 * info.Int1 and info.Int2.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	public class EdgePreservingBlur : Filter
	{
		/// <summary>
		/// Integer kernel weights with the peak at index size/2, falling off symmetrically on both
		/// sides.
		/// </summary>
		protected int[] factors;
		protected int size;
		/// <summary>
		/// The radius that factors was built from; Apply compares it with info.Int1 to decide
		/// whether to rebuild.
		/// </summary>
		int radius;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false,
				new IntParameter(LanguageItem.DESC_BlurRadius, 20, 5, 200, 
				LanguageItem.Radius, "px"),
				new IntParameter(LanguageItem.DESC_BlurThreshold, 20, 0, 100, 
				LanguageItem.Threshold, ""));
		}

		public override IFilter Clone()
		{
			return info.Clone(new EdgePreservingBlur());
		}

		/// <summary>
		/// The 20 presets from SetParam give radii 5, 10, … 100, all with threshold 20.
		/// </summary>
		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 5 + 5 * index;
			info.Int2 = 20;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public EdgePreservingBlur()
		{
			effectType = EffectType.EdgePreservingBlur;
			// UpdateKernel is not called here; radius stays 0, so the first Apply builds the
			// kernel from the default radius 20.
			Init();
		}

		public EdgePreservingBlur(int r, int t)
		{
			effectType = EffectType.EdgePreservingBlur;
			Init();
			info.Int1 = r;
			info.Int2 = t;
			UpdateKernel();
		}

		private void UpdateKernel()
		{
			radius = info.Int1;

			// The kernel length is about half the radius, forced to be odd. For radius 20, v is
			// 11; for radius 10, v is 6, which becomes 5. Below 3, for example radius 2 giving 1,
			// it returns and keeps the previous size and factors.
			int v = (50 * radius + 100) / 100;
			if ((v % 2 == 0) && (v > 0))
				v--;
			if (v < 3)
				return;
			size = v;
			if (factors != null)
				factors = null;
			factors = new int[size];
			v /= 2;
			int num = 2 * (radius * radius);
			double dd = (double)v;
			// The scale exp(v²·100/num) is chosen so the weight at the outer edge comes out near
			// 1. For radius 20: v=5, num=800 and num3≈22.8, so the centre weight is 22, i=1 gives
			// 20, and i=5 gives 1.
			double num3 = Math.Exp(dd * dd * 100.0 / num);
			int num2 = (int)num3;

			factors[v] = num2;
			for (int i = 1; i <= v; i++)
			{
				dd = (double)i;
				// The Math.Max call keeps every outer weight at 1 or more.
				num2 = Math.Max(1, (int)(num3 * Math.Exp((-1.0 * (dd * dd) * 100.0) / num)));
				factors[v + i] = num2;
				factors[v - i] = num2;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			try
			{
				if (info.Int1 != radius)
					UpdateKernel();
				Bitmap t1 = ApplyX(srcImg);

				// Rotating the image turns its columns into rows, so this second ApplyX call blurs
				// vertically.
				t1.RotateFlip(RotateFlipType.Rotate90FlipNone);
				Bitmap t2 = (Bitmap)ApplyX(t1);
				t2.RotateFlip(RotateFlipType.Rotate270FlipNone);

				Util.DisposeImage(ref t1);

				return ApplyBrush(srcImg, t2);
			}
			catch
			{
				// On any exception, the caller gets an unchanged copy of the source.
				return (Bitmap)srcImg.Clone();
			}
		}

		unsafe private Bitmap ApplyX(Bitmap srcImg)
		{
			int threshold = info.Int2;
			int width = srcImg.Width;
			int height = srcImg.Height;
			// The destination starts as a copy of the source, so alpha and any pixel the loops
			// skip keep their source values; only B, G and R are written.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// The padding bytes at the end of each row are skipped after the three x loops.
			int offset = srcData.Stride-width*4;

			byte* p;
			byte* q;
			byte* r;

			p = (byte*)srcData.Scan0.ToPointer();
			q = (byte*)dstData.Scan0.ToPointer();

			int diff;
			int G, filteredG;
			int B, filteredB;
			int R, filteredR;
			int weight;
			int W, WB, WR;
			int x, y, j;
			int q1, q2, q4;
			int half = size >> 1;
			// On narrow images the window is clamped so the left and right border loops don't
			// overlap.
			if (half > width / 2)
				half = width / 2;
			for (y = 0; y < height; y++)
			{
				for (x = 0; x < half; x++)
				{
					B = *(p + 0);
					G = *(p + 1);
					R = *(p + 2);
					// The term q1 + j equals half + (j − x), the distance from the centre mapped
					// into factors.
					q1 = half - x;
					WB = WR = W = filteredG = filteredR = filteredB = 0;
					q4 = x + half;
					if (q4 > width)
						q4 = width;
					// The left border covers only pixels from column 0 up to x+half, so the window
					// is cut at the image edge.
					for (j = 0; j < q4; j++)
					{
						weight = factors[q1 + j];
						// This reads the whole 4-byte pixel at offset j − x from the current
						// pixel. Bytes are in B, G, R, A order.
						r = (byte*)(&((int*)p)[j - x]);
						diff = B - *(r + 0);
						if (diff >= -threshold && diff <= threshold)
						{
							WB += weight;
							filteredB += weight * *(r + 0);
						}
						diff = G - *(r + 1);
						if (diff >= -threshold && diff <= threshold)
						{
							W += weight;
							filteredG += weight * *(r + 1);
						}

						diff = R - *(r + 2);
						if (diff >= -threshold && diff <= threshold)
						{
							WR += weight;
							filteredR += weight * *(r + 2);
						}
					}
					// Each channel is divided by its own sum of accepted weights. The centre pixel
					// always passes its own threshold test.
					if (WB != 0)
						filteredB /= WB;
					if (W != 0)
						filteredG /= W;
					if (WR != 0)
						filteredR /= WR;

                    *(q + 0) = Utility.ClampToByte(filteredB);
                    *(q + 1) = Utility.ClampToByte(filteredG);
                    *(q + 2) = Utility.ClampToByte(filteredR);
					q += 4;
					p += 4;
				}
				// In the middle of the row the full window from x−half to x+half fits inside the
				// image.
				for (x = half; x < width - half; x++)
				{
					B = *(p + 0);
					G = *(p + 1);
					R = *(p + 2);
					q1 = half - x;
					WB = WR = W = filteredG = filteredR = filteredB = 0;
					for (j = x - half; j <= x + half; j++)
					{
						weight = factors[q1 + j];
						r = (byte*)(&((int*)p)[j - x]);
						diff = B - *(r + 0);
						if (diff >= -threshold && diff <= threshold)
						{
							WB += weight;
							filteredB += weight * *(r + 0);
						}
						diff = G - *(r + 1);
						if (diff >= -threshold && diff <= threshold)
						{
							W += weight;
							filteredG += weight * *(r + 1);
						}
						diff = R - *(r + 2);
						if (diff >= -threshold && diff <= threshold)
						{
							WR += weight;
							filteredR += weight * *(r + 2);
						}
					}
					if (WB != 0)
						filteredB /= WB;
					if (W != 0)
						filteredG /= W;
					if (WR != 0)
						filteredR /= WR;

                    *(q + 0) = Utility.ClampToByte(filteredB);
                    *(q + 1) = Utility.ClampToByte(filteredG);
                    *(q + 2) = Utility.ClampToByte(filteredR);
					q += 4;
					p += 4;
				}
				for (x = width-half; x < width; x++)
				{
					B = *(p + 0);
					G = *(p + 1);
					R = *(p + 2);
					q1 = half - x;
					WB = WR = W = filteredG = filteredR = filteredB = 0;
					q2 = x - half;
					if (q2 < 0)
						q2 = 0;
					// The right border stops at the last column instead of x+half.
					for (j = q2; j < width; j++)
					{
						weight = factors[q1 + j];
						r = (byte*)(&((int*)p)[j - x]);
						diff = B - *(r + 0);
						if (diff >= -threshold && diff <= threshold)
						{
							WB += weight;
							filteredB += weight * *(r + 0);
						}
						diff = G - *(r + 1);
						if (diff >= -threshold && diff <= threshold)
						{
							W += weight;
							filteredG += weight * *(r + 1);
						}
						diff = R - *(r + 2);
						if (diff >= -threshold && diff <= threshold)
						{
							WR += weight;
							filteredR += weight * *(r + 2);
						}
					}
					if (WB != 0)
						filteredB /= WB;
					if (W != 0)
						filteredG /= W;
					if (WR != 0)
						filteredR /= WR;

                    *(q + 0) = Utility.ClampToByte(filteredB);
                    *(q + 1) = Utility.ClampToByte(filteredG);
                    *(q + 2) = Utility.ClampToByte(filteredR);

					q += 4;
					p += 4;
				}

				p += offset;
				q += offset;
			}
			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			return ApplyBrush(srcImg, dstImg);
		}
	}

}
