/*
 * Blurs an image with a box filter whose width changes across the picture: a horizontal pass, a
 * quarter turn, the same pass over what were columns, then a turn back. Each pass keeps running
 * sums of red, green and blue per row, so a window total is the difference of two sums, with edge
 * pixels repeated past the borders.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RectangleF = System.Drawing.RectangleF;

namespace RenleZa
{
	public class VariableBlur : Filter
	{
		private int radius;

		public override void Init()
		{
			effectType = EffectType.VariableBlur;
			Radius = 10;
		}

		public override IFilter Clone()
		{
			VariableBlur filter = new VariableBlur();
			string s = Save();
			filter.Open(s);
			return filter;

		}

		public override void Open(string file)
		{			
			Radius = int.Parse(file);
		}

		public override string Save()
		{
			FilterIO filterIO = new FilterIO();
			
			return filterIO.SaveInt1(Radius);
		}

		public override int GetParamCount()
		{
			return 12;
		}

		public override void SetParam(int index)
		{
			// Index 0..11 gives radii 2, 4, ..., 24.
			Radius = 2 + 2 * index;
		}

		public VariableBlur()
		{
			Init();
		}

		public int Radius
		{
			get
			{
				return radius;
			}

			set
			{
				// Values outside 0..100 are ignored, not clamped.
				if (value >= 0 && value <= 100 && value != radius)
				{
					radius = value;
				}
			}
			
		}

		protected virtual float blurRadiusAt(int x, int y, int width, int height)	//the radius of bluring 
		{
			// Rises from 0 at the left edge to just under 1 at the right, so the local radius
			// grows from 0 to nearly Radius; y and height are unused here.
			return (float)x / (float)width;
		}

		public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
		{
	  		srcImg = ApplyX(srcImg);
			// RotateFlip turns the bitmap in place, so the second pass blurs the original columns;
			// the 270 turn restores orientation.
			srcImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
			srcImg = ApplyX(srcImg);
			srcImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
			return srcImg;
		}

		protected unsafe Bitmap ApplyX(Bitmap srcImg)
		{
			if (radius == 0)
			{
				return (Bitmap)(srcImg.Clone());
			}

			int width = srcImg.Width;
            int height = srcImg.Height;

			//create output bit map
			Bitmap targetImg = (Bitmap)srcImg.Clone();

			//lock source
			BitmapData targetData = targetImg.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int targetOffset = srcData.Stride - width * 4;
			int maxOffset = width - 1;

			// After the first loop r[x] holds the red total of pixels 0..x of the current row.
			int[] r = new int[width];
			int[] g = new int[width];
			int[] b = new int[width];

			int blurRadius, windowSize, rowR, rowG, rowB, index, start, end, loop, tmp;
			byte* src, dst, pix;

			System.IntPtr ss = srcData.Scan0;
			src = (byte*)(ss.ToPointer());
			dst = (byte*)(targetData.Scan0.ToPointer());
				for (int y = 0; y < height; y++)
				{
					//cache 1 line each change
					for (int x = 0; x < width; x++)
					{
						index = x;
						pix = (byte*)&(((int*)src)[x]);
						r[index] = *(pix + 2);
						g[index] = *(pix + 1);
						b[index] = *(pix);

						if (x == 0)
						{
						}
						else
						{
							r[index] = r[index] + r[index - 1];
							g[index] = g[index] + g[index - 1];
							b[index] = b[index] + b[index - 1];
						}
					}

					//blur this line
					for (int x = 0; x < width; x++)
					{
						// The scaled radius is truncated: Radius 10, width 100, x = 55 gives 5, a
						// window of 11.
						blurRadius = (int)(blurRadiusAt(x, y, width, height) * radius);
						windowSize = 2 * blurRadius + 1;
						rowR = 0;
						rowG = 0;
						rowB = 0;
						end = x + blurRadius;
						if (end > maxOffset)
						{
							// Positions past the right edge each add the last pixel's value,
							// r[max] - r[max-1].
							loop = end - maxOffset;
							tmp = maxOffset;
							rowR = rowR + (r[tmp] - r[tmp - 1]) * loop;
							rowG = rowG + (g[tmp] - g[tmp - 1]) * loop;
							rowB = rowB + (b[tmp] - b[tmp - 1]) * loop;
							end = maxOffset;
						}
						start = x - blurRadius - 1;
						if (start < 0)
						{
							// With x = 0 and radius 2, start is -3, adding 3 times the first
							// pixel; then r[2] - r[0] adds pixels 1 and 2, five values for a
							// window of 5.
							rowR = rowR - r[0] * start;
							rowG = rowG - g[0] * start;
							rowB = rowB - b[0] * start;
							start = 0;
						}
						rowR = rowR + r[end] - r[start];
						rowG = rowG + g[end] - g[start];
						rowB = rowB + b[end] - b[start];

						*(dst + 2)=((byte)(rowR / windowSize));
						*(dst + 1)=((byte)(rowG / windowSize));
						*(dst)=((byte)(rowB / windowSize));

						// Only this loop moves src, so it reaches the next row start after the
						// padding skip.
						src = src + 4;
						dst = dst + 4;
					}

					src = src + targetOffset;
					dst = dst + targetOffset;
				}
			
			targetImg.UnlockBits(targetData);
			srcImg.UnlockBits(srcData);

			return ApplyBrush(srcImg, targetImg);
		}

	}

}
