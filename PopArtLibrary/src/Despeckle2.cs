/*
 * Replaces isolated pixels with the most common colour among their up to eight neighbours. A pixel
 * is left unchanged when enough of its same-row or same-column neighbours already share its exact
 * colour. Init registers a single integer parameter, and SetParam and GetParamName map a preset
 * index onto that value for the preset list.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class Despeckle2 : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Despeckle2;
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.RADIUS_, 1, 1, 5, LanguageItem.PIXELS, "px"));
		}

		public override IFilter Clone()
		{
			return base.Clone(new Despeckle2());
		}

		public Despeckle2()
		{
			Init();
		}



		//***********
		//*** SAV ***
		//***********
		public override int GetParamCount() { return 5; }
		public override void SetParam(int index)
		{
			// Index 0 to 4 (GetParamCount is 5) gives Int1 from 1 to 5, e.g. index 2 sets 3.
			info.Int1 = 1 + index;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
			// Reads always come from the locked source while writes go to this clone, so a pixel
			// changed earlier never affects a later neighbour's decision.
			Bitmap result = (Bitmap)srcImg.Clone();
			BitmapData dstData = Utility.LockBits(result, width, height);
			int offset = srcData.Stride;
			// Pixels are walked as 4 bytes each; extra skips the stride padding at each row end,
			// and the same value is applied to dst, which relies on both bitmaps sharing a stride.
			int extra = offset - width * 4;
			int r1, g1, b1, r2, g2, b2, rg2b2, currentMax;
			int[] rgbArray = new int[8];
			int[] maxArray = new int[8];
			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++, src += 4, dst += 4)
				{
					r1 = src[2];
					g1 = src[1];
					b1 = src[0];
					bool proceed = true;
					int diffPixelCount = 0;
					for (int i = 0; i < 8; i++)
					{
						rgbArray[i] = 0;
						maxArray[i] = 0;
					}
					for (int x2 = -1; x2 <= 1; x2++)
					{
						if ((x + x2 < 0) || (x + x2 >= width))
							continue;
						for (int y2 = -1; y2 <= 1; y2++)
						{
							if ((x2 == 0 && y2 == 0) || (y + y2 < 0) || (y + y2 >= height))
								continue;
							// Neighbour address is the current pointer shifted by whole rows and
							// 4-byte columns; the bounds checks above keep it inside the image.
							byte* src2 = &src[y2 * offset + x2 * 4];
							r2 = src2[2];
							g2 = src2[1];
							b2 = src2[0];

							if ((r1 == r2) && (g1 == g2) && (b1 == b2))
							{
								diffPixelCount++;
								// Matches are counted over all neighbours, but the search stops
								// only when the match reaching two is a same-row or same-column
								// neighbour; e.g. in the left column a matching top-left then a
								// matching left neighbour keeps the pixel.
								if ((x2 == 0 || y2 == 0) && diffPixelCount >= 2)
								{
									proceed = false;
									break;
								}
							}
							// Packs a colour into one int with three decimal digits per channel,
							// e.g. (12, 200, 7) becomes 12200007; a slot holding 0 counts as free.
							rg2b2 = r2 * 1000000 + g2 * 1000 + b2;
							for (int i = 0; i < 8; i++)
							{
								if (rgbArray[i] == 0)
								{
									rgbArray[i] = rg2b2;
									maxArray[i] = 1;
									break;
								}
								else if (rgbArray[i] == rg2b2)
								{
									maxArray[i]++;
									break;
								}
							}
						}
						if (!proceed)
							break;
					}
					if (proceed)
					{
						rg2b2 = 0;
						currentMax = 0;
						// Strict greater-than lets the earliest-seen colour win a tie.
						for (int i = 0; i < 8; i++)
						{
							if (maxArray[i] == 0)
								break;
							if (maxArray[i] > currentMax)
							{
								rg2b2 = rgbArray[i];
								currentMax = maxArray[i];
							}
						}
						if (rg2b2 > 0)
						{
							// Unpacks the three-digit groups: 12200007 gives 12, 200 and 7.
							r1 = rg2b2 / 1000000;
							g1 = (rg2b2 / 1000) % 1000;
							b1 = rg2b2 % 1000;
							dst[2] = Utility.ClampToByte(r1);
							dst[1] = Utility.ClampToByte(g1);
							dst[0] = Utility.ClampToByte(b1);
						}
					}
				}
				src += extra;
				dst += extra;
			}
			Utility.UnlockBits(result, dstData);
			Utility.UnlockBits(srcImg, srcData);
			return result;
		}
	}
}
