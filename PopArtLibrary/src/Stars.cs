/*
 * Paints a starfield onto either a copy of the source or a cloud background built from the
 * background colour, and returns it through the brush blend. Small stars are single pixels. Larger
 * ones are drawn as four-pointed glows on a patch copied from the image. That patch is blurred
 * into a halo, which is drawn under the sharp patch.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class Stars : Filter
	{
		/// <summary>
		/// Cloud generator reused for the background, with its Int1 and Int2 fixed in Init.
		/// </summary>
		Clouds clouds = new Clouds(EffectType.CloudsEffect);

		public Stars()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.StarsEffect;

			info.Initialize(effectType,
							false, true, true,

							new IntParameter(LP.SizeText, 10, 1, 25, LP.px),
							new IntParameter(LP.DensityText, 100, 0, 1000),
							new BoolParameter(LP.BackgroundText, false, LP.BackgroundColorRadio),
							null,
							new ColorParameter(LP.BackgroundText, Color.FromArgb(0, 4, 16), LP.BackgroundMainColor),
							new ColorParameter(Color.White, LP.Color)
						   );

			clouds.info.Int1 = 500;
			clouds.info.Int2 = 80;
		}

		public override IFilter Clone()
		{
			return Clone(new Stars());
		}
		//---------------------------------------------------------------

		public override int GetParamCount()
		{
			return 36;
		}

		public override void SetParam(int index)
		{
			// 36 presets, with sizes from 1 to 18 and densities from 50 to 400.
			info.Int1 = 1 + index / 2;
			info.Int2 = 50 + 10 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt12(language);
		}
		//---------------------------------------------------------------

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			int size = info.Int1;

			Bitmap dstImg;
			if (info.Bool1)
			{
				dstImg = MyImage.Clone(srcImg);
			}
			else
			{
				clouds.Color1 = info.Color1;
				clouds.Color2 = info.Color1;
				// Color3 is the background colour lightened slightly per channel, capped at 255.
				clouds.Color3 = Color.FromArgb(Math.Min(255, info.Color1.R + 8),
											   Math.Min(255, info.Color1.G + 12),
											   Math.Min(255, info.Color1.B + 16));

				dstImg = clouds.Apply(srcImg);
			}

			Graphics gDst = Graphics.FromImage(dstImg);
			SolidBrush solidBrush = new SolidBrush(info.Color1);
			GaussianBlur gaussianBlur = new GaussianBlur(10);

			// Density counts stars per 100 000 pixels, and the long cast keeps the product from
			// overflowing. For example, density 100 on a 1000 × 800 image gives 800 stars.
			int total = (int)((long)info.Int2 * width * height / 100000);
			for (int i = 0; i < total; i++)
			{
				int x = Utility.Rand(rand, width);
				int y = Utility.Rand(rand, height);
				// Sizes start below size. One branch narrows the range to half, and a rarer branch
				// gives a star of size or more, which later gets a sharper falloff.
				int rSize = Utility.Rand(rand, 2, size);
				if (Utility.Rand(rand, 2) == 0)  rSize = Utility.Rand(rand, 2, size / 2);
				else if (Utility.Rand(rand, 25) == 0)  rSize = size + Utility.Rand(rand, size);

				// Stars under 4 pixels are drawn as a single near-opaque dot.
				if (rSize < 4)
				{
					solidBrush.Color = Color.FromArgb((byte)Math.Min(255, 192 + Utility.Rand(rand, 128)),
													  (byte)Math.Max(0, info.Color2.R - Utility.Rand(rand, 8)),
													  (byte)Math.Max(0, info.Color2.G - Utility.Rand(rand, 8)),
													  info.Color2.B);
					gDst.FillRectangle(solidBrush, x, y, 1, 1);
				}
				else
				{
					double rUTM = (double)rSize / 2;
					// The patch spans up to five star widths, clipped to the image, and the star
					// is drawn at offset 2 × rSize inside it.
					Bitmap p = MyImage.Clone(dstImg, new Rectangle(x, y,
																   Math.Min(5 * rSize, width - x), Math.Min(5 * rSize, height - y)));

					Graphics gp = Graphics.FromImage(p);
					for (int yy = 0; yy < rSize; yy++)
					{
						for (int xx = 0; xx < rSize; xx++)
						{
							double dx = rUTM - yy;
							double dy = rUTM - xx;
							double distance = Math.Sqrt(dx * dx + dy * dy);
							if (distance <= rUTM)
							{
								// Alpha falls off with distance from the centre and with the
								// product dx × dy. That product is zero on the axes, so rays along
								// them stay bright, and squaring tightens the core.
								double f = 1 - Math.Abs(dx * dy / rUTM / rUTM);
								f = (f * (rUTM - distance) / rUTM);
								f *= f;

								if (rSize > size)
								{
									solidBrush.Color = Color.FromArgb((byte)(Math.Min(255, 224 + Utility.Rand(rand, 64)) * f * f),
																	  (byte)(info.Color2.R - Utility.Rand(rand, 4)),
																	  (byte)(info.Color2.G - Utility.Rand(rand, 4)),
																	  info.Color2.B);
								}
								else
								{
									solidBrush.Color = Color.FromArgb((byte)(Math.Min(255, 224 + Utility.Rand(rand, 64)) * f),
																	  (byte)(info.Color2.R - Utility.Rand(rand, 8)),
																	  (byte)(info.Color2.G - Utility.Rand(rand, 8)),
																	  info.Color2.B);
								}
								gp.FillRectangle(solidBrush, 2 * rSize + yy, 2 * rSize + xx, 1, 1);
							}
						}
					}
					gp.Dispose(); gp = null;

					// The halo blur grows with the star and is randomised so glows differ.
					gaussianBlur.info.Int1 = 10 + rSize + Utility.Rand(rand, 2 * rSize);
					Bitmap q = gaussianBlur.Apply(p);
					gDst.DrawImage(q, x, y);
					gDst.DrawImage(p, x, y);
					Utility.DisposeImage(ref p);
					Utility.DisposeImage(ref q);
				}
			}
			gDst.Dispose(); gDst = null;

			return ApplyBrush(srcImg, dstImg);
		}
	}
}
