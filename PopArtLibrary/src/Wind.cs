/*
 * Smears image colours into streaks that start at edges and fade out along one of four directions.
 * An edge map is made by smoothing, Sobel and grayscale filtering. Each pixel that is dark enough
 * in that map starts a streak whose length grows with its darkness and the strength setting. The
 * streak blends the untouched source pixel into a clone of the source, and that clone goes to
 * ApplyBrush.
 */
using System; //Math
using System.Drawing; // Color
using System.Drawing.Imaging; //BitmapData, ImageLockMode, PixelFormat
using RenleZa; //IPopArtEffect, Algorithms, MyImage, Utility

namespace PopArtLibrary
{
	public partial class Wind : Filter
	{
		public override IFilter Clone()
		{
			return Clone(new Wind());
		}

		#region IPopArtEffect Members

		public override int GetParamCount()
		{
			return 36;
		}

		public override void SetParam(int index)
		{
			// The 36 presets give strength 10..90 in steps of 10 for each of four directions;
			// index 20 gives strength 30 with List1 = 2.
			info.Int1 = 10 + 10 * (index % 9);
			info.List1 = index / 9;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.listPar[0].GetName(language) + " = " + Utility.GetDirection(language, info.List1)
			       + ", " + info.TextInt1(language, 1);
		}

		#endregion

		EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
		Sobel sobel = new Sobel();
		Grayscale grayscale = new Grayscale();

		public Wind()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			unsafe
			{
				//1 smoothing:
				Bitmap dst = edgePreservingBlur.Apply(srcImg);

				//2 vertical edges:
				sobel.Apply(ref dst);

				//3 grayscale:
				grayscale.Apply(ref dst);

				//4 distortion:
				int width = srcImg.Width;
				int height = srcImg.Height;

				Bitmap dest = (Bitmap)srcImg.Clone();
				BitmapData destData = Utility.LockBits(dest, width, height);
				BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
				BitmapData dstData = Utility.LockBits(dst, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				int scanlineSrc = srcData.Stride - width * 4;

				byte* ptrSrc = (byte*)srcData.Scan0.ToPointer();
				byte* ptrDst = (byte*)dstData.Scan0.ToPointer();
				byte* ptrDest = (byte*)destData.Scan0.ToPointer();
				byte* ptrDestX = (byte*)destData.Scan0.ToPointer();

				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x, ptrSrc += 4, ptrDest += 4, ptrDst += 4)
					{
						if (ptrDst[2] < 224) // černa vertikalna linija
						{
							// Length scales with how far the edge value is below 224: strength 40
							// and a value of 124 give 40 * 100 / 100 = 40. A random extra is then
							// added, occasionally up to the full length and otherwise up to a
							// quarter, depending on Utility.Rand(rand, 10).
							int len = info.Int1 * (224 - ptrDst[2]) / 100;
							len += (Utility.Rand(rand, 10) == 0) ? Utility.Rand(rand, len) : Utility.Rand(rand, len / 4);

							for (int i = 1; i < len; ++i)
							{
								int xx = x;
								int yy = y;

								// List1 picks the step direction: 0 and 1 move to earlier and
								// later rows, and 2 and 3 move left and right; steps outside the
								// image are skipped.
								if (info.List1 == 2)
								{
									xx = x - i;
								}
								else if (info.List1 == 3)
								{
									xx = x + i;
								}
								else if (info.List1 == 0)
								{
									yy = y - i;
								}
								else if (info.List1 == 1)
								{
									yy = y + i;
								}

								if (xx >= 0 && xx < width && yy >= 0 && yy < height)
								{
									byte* ptrDestX2 = ptrDestX + destData.Stride * yy + 4 * xx;
									// The source weight falls linearly from (len - 1) / len at the
									// first step to 1 / len at the last. Colours come from the
									// read-only srcImg, so streaks never feed on earlier streaks,
									// although later ones blend over them in dest.
									float fracDest = (len - i) / (float)len;
									float fracSrc = 1 - fracDest;
									ptrDestX2[3] = (byte)(fracSrc * ptrDestX2[3] + fracDest * ptrSrc[3]);
									ptrDestX2[2] = (byte)(fracSrc * ptrDestX2[2] + fracDest * ptrSrc[2]);
									ptrDestX2[1] = (byte)(fracSrc * ptrDestX2[1] + fracDest * ptrSrc[1]);
									ptrDestX2[0] = (byte)(fracSrc * ptrDestX2[0] + fracDest * ptrSrc[0]);
								}
							}
						}
					}
					ptrSrc += scanlineSrc;
					ptrDest += scanlineSrc;
					ptrDst += scanlineSrc;
				}
				Utility.UnlockBits(dest, destData);
				Utility.UnlockBits(srcImg, srcData);
				Utility.UnlockBits(dst, dstData);
				Utility.DisposeImage(ref dst);

				return ApplyBrush(srcImg, dest);
			}
		}
	}
}
