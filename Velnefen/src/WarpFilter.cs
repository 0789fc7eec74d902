/*
 * Two distortion filters, each writing pixel by pixel into a locked 32bpp ARGB copy of the image.
 * Twist turns each point inside the central circle by an angle that falls off with the cube of its
 * distance from the center, and averages five subsamples per pixel. RadialBlur box-blurs with a
 * window that grows from nothing at the center to the full radius at the corners. It blurs the
 * rows, rotates the image, blurs again and rotates back. Both filters pass the source and the
 * result to ApplyBrush.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

namespace RenleZa
{
    public class Twist : Filter
    {
        public override void Init()
		{
            effectType = EffectType.Twist;
            info = new FilterInfo(effectType, false, false,
                new IntParameter(LanguageItem.DESC_Angle, 45, min: -100, max: 100, paramDescription: LanguageItem.Angle, unit: ""));
        }

        public override IFilter Clone() => info.Clone(new Twist());
		public Twist() => Init();
        public Twist(int angle)
		{
            Init();
            info.Int1 = angle;
        }

		public override int GetParamCount() => 20;
        /// <summary>
        /// The 20 presets run in steps of 5 from -50 at index 0 to 45 at index 19.
        /// </summary>
        public override void SetParam(int index) => info.Int1 = -50 + 5 * index;
        public override string GetParamName(int language, int index)
		{
			// Getting a name also leaves Int1 set to that preset, because the label is read from
			// info after SetParam stores the value.
			SetParam(index);
            return info.Text(language, 1);
		}



		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			float centerX = width / 2.0f, centerY = height / 2.0f;
            float r = Math.Min(centerX, centerY);

            // Squares the strength but keeps its sign, so 45 gives 2025 and -50 gives -2500.
            // Divided by 100, this is the turn in radians at the center.
            float mgFlt = info.Int1 * info.Int1 * Math.Sign(info.Int1);


			int aaDims = 2;
			int nSamples = aaDims * aaDims + 1;
			PointF[] sampleDeltas = new PointF[nSamples];
			// Builds five subpixel offsets by keeping only the fractional part of X: (0,0),
			// (0.4,0.2), (0.8,0.4), (0.2,0.6) and (0.6,0.8).
			for (int i = 0; i < nSamples; i++)
			{
                PointF temp = new PointF((float)(i * aaDims) / nSamples, (float)i / nSamples);
				temp.X -= (int)temp.X;
                sampleDeltas[i] = temp;
            } // Sampling points



			Bitmap result = (Bitmap)srcImg.Clone();
			BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int srcYW = srcData.Stride - width * 4;

			byte* srcPixel = (byte*)srcData.Scan0.ToPointer();
			byte* srcRow = srcPixel;
			byte* dstPixel = (byte*)dstData.Scan0.ToPointer();

			for (int y = 0; y < height; y++)
			{
				float fy = y - centerY;

				for (int x = 0; x < width; x++, srcRow += 4, dstPixel += 4)
				{
					float fx = x - centerX;

					// Pixels outside the circle of radius r plus one pixel are copied unchanged.
					if (fx * fx + fy * fy > (r + 1) * (r + 1))
					{
						dstPixel[2] = srcRow[2];
						dstPixel[1] = srcRow[1];
						dstPixel[0] = srcRow[0];
						dstPixel[3] = srcRow[3];

						continue;
					}

					int sumR = 0, sumG = 0, sumB = 0, sumA = 0, sampleSum = 0;

					foreach (PointF pf in sampleDeltas)
					{
						float nfx = fx + pf.X, nfy = fy + pf.Y;
						double magnitude = MyMath.Pythagoras(nfx, nfy);
						double theta = Math.Atan2(nfy, nfx);

						double mgMinus = 1 - (magnitude / r);
						// The factor is 1 at the center and falls with the cube of the remaining
						// distance to 0 at radius r. Halfway out it is 0.125, so strength 45 turns
						// a sample by 0.125 * 2025 / 100, about 2.5 radians.
						double mgFactor = mgMinus < 0 ? 0 : mgMinus * mgMinus * mgMinus;
						theta += mgFactor * mgFlt / 100;

						int newX = (int)(centerX + (float)(magnitude * Math.Cos(theta))), newY = (int)(centerY + (float)(magnitude * Math.Sin(theta)));

                        // Samples landing at or past the right or bottom edge are left out of the
                        // average.
                        if (newX < width && newY < height)
                        {
                            byte* newPtr = srcPixel + srcData.Stride * newY + 4 * newX;

                            sumR += newPtr[2];
                            sumG += newPtr[1];
                            sumB += newPtr[0];
                            sumA += newPtr[3];

                            ++sampleSum;
                        }
                    }
                    // When no sample was kept, the source pixel is copied.
                    if (sampleSum == 0)
                    {
                        dstPixel[2] = srcRow[2];
                        dstPixel[1] = srcRow[1];
                        dstPixel[0] = srcRow[0];
                        dstPixel[3] = srcRow[3];

                        continue;
					}
                    
					dstPixel[2] = (byte)(sumR / sampleSum);
					dstPixel[1] = (byte)(sumG / sampleSum);
					dstPixel[0] = (byte)(sumB / sampleSum);
					dstPixel[3] = (byte)(sumA / sampleSum);
                }
                // Skips the row padding, and the source's padding is also used to step the
                // destination.
                srcRow += srcYW;
                dstPixel += srcYW;
            }

            result.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);

			return ApplyBrush(srcImg, result);
		}
	}



    public class RadialBlur : Filter
    {
		public override void Init()
		{
            effectType = EffectType.RadialBlur;
            info = new FilterInfo(effectType, false, false,
                new IntParameter(LanguageItem.DESC_BlurRadius, 10, min: 0, max: 100, paramDescription: LanguageItem.Radius, unit: "px"));
		}


		public override IFilter Clone() => info.Clone(new RadialBlur());
		public RadialBlur() => Init();
		public RadialBlur(int radius)
		{
			Init();
			info.Int1 = radius;
		}

        public override int GetParamCount() => 20;
        /// <summary>
        /// The presets give radii 2, 4 and so on, up to 40 at index 19.
        /// </summary>
        public override void SetParam(int index) => info.Int1 = 2 + 2 * index;
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 1);
        }



        /// <summary>
        /// Returns the distance from the center as a fraction of the half-diagonal: 0 at the center
        /// and about 1 at the corners. In a 200x100 image, pixel (0,0) lies at (-100,-50), which
        /// gives 111.8 / 111.8 = 1.
        /// </summary>
        protected float blurRadiusAt(int x, int y, int width, int height)
        {
            float fx = (float)x - width / 2, fy = (float)y - height / 2;
            float R = MyMath.Pythagoras(width / 2, height / 2);

            return MyMath.Pythagoras(fx, fy) / R;
        }



		public override Bitmap Apply(Bitmap srcImg)
		{
			try
			{
				// After rotating 90 degrees, columns become rows, so the second ApplyX blurs
				// vertically. The 270 degree turn restores the original orientation.
				srcImg = ApplyX(srcImg);
				srcImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				Bitmap firstPass = srcImg;
				srcImg = ApplyX(srcImg);
				// The intermediate bitmap is disposed only when the second pass returned a
				// different object.
				if (!ReferenceEquals(firstPass, srcImg))
					firstPass.Dispose();
				srcImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			catch (Exception e)
			{
                // On an error the message is shown, and the bitmap reached so far is returned.
                MyMessageBox.ErrorBoxDev(e);
			}


            return srcImg;
		}

		protected unsafe Bitmap ApplyX(Bitmap srcImg)
		{
			int blurRadius = info.Int1;

			// Radius 0 still returns a separate copy, so Apply always works on a bitmap of its
			// own.
			if (blurRadius == 0)
				return (Bitmap)srcImg.Clone();

			int width = srcImg.Width, height = srcImg.Height;
			Bitmap result = (Bitmap)srcImg.Clone();
			BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int srcYW = srcData.Stride - width * 4;




			int widthM1 = width - 1;
			int[] a = new int[width];
			int[] r = new int[width];
			int[] g = new int[width];
			int[] b = new int[width];

			int oramub, thorpeMinus, thorpePlus;
			int sumOpacity, sumRed, sumGreen, sumBlue;

			byte* srcPixel = (byte*)srcData.Scan0.ToPointer();
			byte* dstPixel = (byte*)dstData.Scan0.ToPointer();

			for (int y = 0; y < height; y++)
			{
				// Builds running totals per channel, so that a[i] is the alpha summed over pixels
				// 0..i. srcPixel still points at the start of the row here, because only the
				// second loop advances it.
				for (int x = 0; x < width; x++)
				{
					int i = x;
					byte* col = (byte*)(&((int*)srcPixel)[x]);
					a[i] = col[3]; r[i] = col[2]; g[i] = col[1]; b[i] = col[0];

					if (x != 0) { a[i] += a[i - 1]; r[i] += r[i - 1]; g[i] += g[i - 1]; b[i] += b[i - 1]; }
				}

				for (int x = 0; x < width; x++)
				{
					// The half-width scales with distance from the center. The center pixel gets a
					// window of 1, meaning no blur, and the corners get the full radius.
					oramub = (int)(blurRadiusAt(x, y, width, height) * blurRadius);
					thorpeMinus = 2 * oramub + 1;

					sumOpacity = sumRed = sumGreen = sumBlue = 0;

					thorpePlus = x + oramub;

					// Window positions past the right edge count as copies of the last pixel. That
					// pixel's value is the difference between the last two running totals.
					if (thorpePlus > widthM1)
					{
						int ppp = thorpePlus - widthM1, widthTemp = widthM1;
						sumOpacity += (a[widthTemp] - a[widthTemp - 1]) * ppp;
						sumRed += (r[widthTemp] - r[widthTemp - 1]) * ppp;
						sumGreen += (g[widthTemp] - g[widthTemp - 1]) * ppp;
						sumBlue += (b[widthTemp] - b[widthTemp - 1]) * ppp;

						thorpePlus = widthM1;
					}

					// The left bound becomes exclusive. When it is negative, -bound copies of
					// pixel 0 cover pixel 0 and the missing positions. For x=0 and half-width 2,
					// the bound -3 adds 3·p0, then a[2]-a[0] adds p1+p2, five pixels in all.
					oramub = x - oramub - 1;
					if (oramub < 0)
					{
						sumOpacity -= a[0] * oramub;
						sumRed -= r[0] * oramub;
						sumGreen -= g[0] * oramub;
						sumBlue -= b[0] * oramub;

						oramub = 0;
					}
					sumOpacity += a[thorpePlus] - a[oramub];
					sumRed += r[thorpePlus] - r[oramub];
					sumGreen += g[thorpePlus] - g[oramub];
					sumBlue += b[thorpePlus] - b[oramub];

					// Integer division truncates the mean of the window.
					dstPixel[3] = (byte)(sumOpacity / thorpeMinus);
					dstPixel[2] = (byte)(sumRed / thorpeMinus);
					dstPixel[1] = (byte)(sumGreen / thorpeMinus);
					dstPixel[0] = (byte)(sumBlue / thorpeMinus);

					srcPixel += 4;
					dstPixel += 4;
				}

				srcPixel += srcYW;
				dstPixel += srcYW;
			}

			result.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);

			return ApplyBrush(srcImg, result);
		}
	}
}
