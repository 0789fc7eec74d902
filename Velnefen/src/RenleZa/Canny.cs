/*
 * Works on a copy of the pixels held as ARGB ints, with double arrays for grey levels, gradient
 * magnitude and direction. Every step reads the previous step's array in full before the next one
 * starts. The edge array then marks candidates as weak (1) or strong (2). A stack-driven fill
 * promotes the weak candidates that touch strong ones.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Canny edge detector: the grey image is smoothed (5 x 5 Gaussian), its Sobel gradient
	/// thinned to one pixel across the edge, and kept where it is at least Int2, or at least
	/// Int1 and joined to such a pixel. Edges are white, the rest black.
	/// </summary>
	public class Canny : Filter
	{
		public override void Init()
		{
			effectType = EffectType.CannyOptimal;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Min, 20, 1, 255, LanguageItem.Threshold, ""),
					new IntParameter(LanguageItem.Max, 100, 1, 255, LanguageItem.Threshold, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Canny());
		}

		public Canny()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// If Int2 is below Int1, high equals low, so every pixel that passes the low test is
			// strong.
			int low = info.Int1, high = Math.Max(info.Int1, info.Int2);
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int w = dstImg.Width;
			int h = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[w * h];
			// Rows of 32 bits per pixel carry no padding, so a single copy of w * h ints covers
			// the whole bitmap.
			Marshal.Copy(data.Scan0, src, 0, src.Length);

			// This is a separable Gaussian: the 1 4 6 4 1 weights sum to 16 and run horizontally,
			// then vertically. Indices past an edge are clamped, so border pixels repeat. For
			// example, a lone 255 pixel becomes about 95.6 after the first pass.
			int[] kernel = { 1, 4, 6, 4, 1 };
			double[] grey = new double[w * h], tmp = new double[w * h];
			for (int i = 0; i < src.Length; i++)
				grey[i] = 0.299 * ((src[i] >> 16) & 255) + 0.587 * ((src[i] >> 8) & 255) + 0.114 * (src[i] & 255);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					double s = 0;
					for (int k = -2; k <= 2; k++)
						s += kernel[k + 2] * grey[y * w + Math.Min(w - 1, Math.Max(0, x + k))];
					tmp[y * w + x] = s / 16;
				}
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					double s = 0;
					for (int k = -2; k <= 2; k++)
						s += kernel[k + 2] * tmp[Math.Min(h - 1, Math.Max(0, y + k)) * w + x];
					grey[y * w + x] = s / 16;
				}

			double[] magnitude = new double[w * h];
			int[] direction = new int[w * h];
			// The Sobel step needs a full 3 x 3 neighbourhood, so border pixels keep magnitude 0
			// and never become edges.
			for (int y = 1; y < h - 1; y++)
				for (int x = 1; x < w - 1; x++)
				{
					int i = y * w + x;
					double gx = grey[i - w + 1] + 2 * grey[i + 1] + grey[i + w + 1] - grey[i - w - 1] - 2 * grey[i - 1] - grey[i + w - 1];
					double gy = grey[i + w - 1] + 2 * grey[i + w] + grey[i + w + 1] - grey[i - w - 1] - 2 * grey[i - w] - grey[i - w + 1];
					magnitude[i] = Math.Sqrt(gx * gx + gy * gy);
					// 0: horizontal gradient, 1: 45 degrees, 2: vertical, 3: 135 degrees.
					double angle = (Math.Atan2(gy, gx) * 180 / Math.PI + 180) % 180;
					direction[i] = angle < 22.5 || angle >= 157.5 ? 0 : angle < 67.5 ? 1 : angle < 112.5 ? 2 : 3;
				}

			// Non-maximum suppression, then hysteresis from the strong pixels.
			int[] offsets = { 1, w + 1, w, w - 1 };
			byte[] edge = new byte[w * h];
			System.Collections.Generic.Stack<int> stack = new System.Collections.Generic.Stack<int>();
			for (int y = 1; y < h - 1; y++)
				for (int x = 1; x < w - 1; x++)
				{
					int i = y * w + x, o = offsets[direction[i]];
					double m = magnitude[i];
					// A pixel survives unless it is strictly smaller than a neighbour, so equal
					// neighbours both stay.
					if (m < low || m < magnitude[i + o] || m < magnitude[i - o])
						continue;
					edge[i] = 1;
					if (m >= high)
					{
						edge[i] = 2;
						stack.Push(i);
					}
				}
			// Each strong pixel popped from the stack turns its weak 8-neighbours strong and
			// pushes them. A pixel is marked 2 before it is pushed, so it is pushed at most once.
			while (stack.Count > 0)
			{
				int i = stack.Pop();
				for (int dy = -w; dy <= w; dy += w)
					for (int dx = -1; dx <= 1; dx++)
					{
						int j = i + dy + dx;
						if (j >= 0 && j < edge.Length && edge[j] == 1)
						{
							edge[j] = 2;
							stack.Push(j);
						}
					}
			}
			// Only strong pixels become opaque white. Weak pixels never reached by the fill end up
			// opaque black.
			for (int i = 0; i < src.Length; i++)
				src[i] = edge[i] == 2 ? unchecked((int)0xFFFFFFFF) : unchecked((int)0xFF000000);
			Marshal.Copy(src, 0, data.Scan0, src.Length);
			dstImg.UnlockBits(data);
			return dstImg;
		}
	}
}
