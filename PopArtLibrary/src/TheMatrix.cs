/*
 * Renders the image as columns of glyphs in a digital-rain style. Unless the original-image option
 * is set, a tinted luminance image is built first to supply glyph colours; otherwise colours are
 * sampled from the source. A nearly opaque fill covers a copy of the source, and a first grid of
 * glyphs is drawn and blurred. A second, jittered grid is then drawn sharp on top, and a final
 * Gaussian blur softens the result before ApplyBrush.
 */
using System; //Math
using System.Drawing; //Bitmap, Color, StringFormat, Graphics
using System.Drawing.Imaging; //BitmapData, ImageLockMode
using RenleZa; //IPopArtEffect...

namespace PopArtLibrary
{
	public class TheMatrix : Filter
	{
		public override void Init()
		{
			effectType = EffectType.TheMatrix;

			info.Initialize(effectType, false, false, true,
			                new IntParameter(LanguageItem.Scale, 10, 1, 100, LanguageItem.Pixels, ""),
			                null, null, null,
			                new BoolParameter(LanguageItem.Letters, true, LanguageItem.Special),
			                new BoolParameter(LanguageItem.Background, true, LanguageItem.WithOriginalImage), null, null,
			                new ColorParameter(LanguageItem.Color, Color.FromArgb(64, 255, 64), LanguageItem.Quote),
			                new ColorParameter(LanguageItem.BgColor, Color.FromArgb(0, 0, 0), LanguageItem.BlackColor),
			                null, null, null);
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Scale is redrawn after the general randomization, from one of two ranges picked at
			// random.
			info.Int1 = 1 + ((Utility.Rand(rand, 2) == 0) ? Utility.Rand(rand, 50) : Utility.Rand(rand, 20));
		}

		public override IFilter Clone()
		{
			return Clone(new TheMatrix());
		}

		#region IPopArtEffect Members

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Presets 0..11 give scale 1..12 on the tinted image, and 12..23 repeat those scales
			// with colours taken from the original; index 15 gives scale 4 with Bool2 set.
			if (index < 12)
			{
				info.Int1 = index + 1;
				info.Bool2 = false;
			}
			else
			{
				info.Int1 = index - 12 + 1;
				info.Bool2 = true;
			}
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1) + (info.Bool2 ? ", " + LP.Text(language, LanguageItem.WithOriginalImage) : "");
		}

		#endregion

		public TheMatrix()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			unsafe
			{
				int scale = info.Int1;
				int width = srcImg.Width;
				int height = srcImg.Height;
				Bitmap dest = null;

				// With the default scale 10 this gives size 16, row pitch 22 and jitter 5, so a
				// 640 x 480 image has wMat 40 and hMat 21.
				int size = Math.Max(3, (16 * scale) / 10);
				int stepHeight = size * 11 / 8;
				int maxDeviate = size / 3;
				int wMat = width / size;
				int hMat = height / stepHeight;

				Font font3_4 = Fonts.GetArialFont(3.0f * size / 4.0f);
				Font font1 = Fonts.GetArialFont(size);
				Font font4_3 = Fonts.GetArialFont(4.0f * size / 3.0f);

				// With Bool2 set, dest stays null, and every later colour lookup reads srcImg
				// instead.
				if (info.Bool2)
				{
				}
				else
				{
					// One flag per glyph column decides whether that column uses the pure tint or
					// a paler one.
					bool[] bri = new bool[width / size + 1];
					for (int i = 0; i < bri.Length; i++)
						bri[i] = Utility.Rand(rand, 2) == 0;

					dest = MyImage.NewImage(srcImg, Color.Black);
					BitmapData destData = Utility.LockBits(dest, width, height);
					BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

					int scanlineSrc = srcData.Stride - width * 4;

					byte* ptrSrc = (byte*)srcData.Scan0.ToPointer();
					byte* ptrDest = (byte*)destData.Scan0.ToPointer();

					int w;
					for (int y = 0; y < height; y++)
					{
						for (int x = 0; x < width; x++, ptrSrc += 4, ptrDest += 4)
						{
							// Rec. 709 luma, boosted by 1.5 and capped at 255.
							w = (int)(0.2125f * ptrSrc[2] + 0.7154f * ptrSrc[1] + 0.0721f * (*ptrSrc));
							w = Math.Min(255, (3 * w) / 2);

							if (bri[x / size])
							{
								ptrDest[2] = (byte)(w * info.Color1.R / 255);
								ptrDest[1] = (byte)(w * info.Color1.G / 255);
								(*ptrDest) = (byte)(w * info.Color1.B / 255);
							}
							else
							{
								// The pale variant averages each tint channel with the tint's
								// largest channel: tint (64, 255, 64) at w = 200 gives (125, 200,
								// 125) instead of (50, 200, 50).
								int M = Math.Max(Math.Max(info.Color1.R, info.Color1.G), info.Color1.B);

								ptrDest[2] = (byte)(w * (M + info.Color1.R) / 2 / 255);
								ptrDest[1] = (byte)(w * (M + info.Color1.G) / 2 / 255);
								(*ptrDest) = (byte)(w * (M + info.Color1.B) / 2 / 255);
							}
						}
						ptrSrc += scanlineSrc;
						ptrDest += scanlineSrc;
					}
					Utility.UnlockBits(dest, destData);
					Utility.UnlockBits(srcImg, srcData);
				}

				Bitmap mat = (Bitmap)srcImg.Clone();
				Graphics g = Graphics.FromImage(mat);

				// Alpha 240 lets a faint trace of the source show through the background colour.
				SolidBrush brush = new SolidBrush(Color.FromArgb(240, (int)info.Color2.R, (int)info.Color2.G, (int)info.Color2.B));
				g.FillRectangle(brush, 0, 0, srcImg.Width, srcImg.Height);
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;

				// Bool1 true limits glyphs to "0" and "1"; otherwise Utility.GetABC supplies the
				// alphabet, and phrases can appear in the second pass.
				string abc = "01";
				if (!info.Bool1)
					abc = Utility.GetABC(true, true, true, false);

				//nacrtaj veliki tekst:
				for (int x = 0; x <= wMat; x++)
				{
					int dx = x * size;
					if (dx >= width)
						break;

					Font font = (Utility.Rand(rand, 4) == 0) ? font1 : font4_3;

					for (int y = 0; y <= hMat; y++)
					{
						int dy = y * stepHeight;
						if (dy >= height)
							break;

						if (info.Bool2)
							brush.Color = Utility.GetPixel(srcImg, dx, dy);
						else
							brush.Color = Utility.GetPixel(dest, dx, dy);

						g.DrawString(abc.Substring(Utility.Rand(rand, abc.Length), 1), font, brush, new PointF(dx, dy), format);
					}
				}
				g.Dispose();
				g = null;

				// The first grid is softened with a Gaussian blur when sampling the original, and
				// otherwise with a MotionBlur; both sizes grow with maxDeviate.
				Bitmap mat2;
				if (info.Bool2)
				{
					GaussianBlur gBlur2 = new GaussianBlur(10 + maxDeviate);
					mat2 = gBlur2.Apply(mat);
				}
				else
				{
					MotionBlur motionBlur2 = new MotionBlur(5 + maxDeviate / 4, 90);
					mat2 = motionBlur2.Apply(mat);
				}

				//iscrtavanje neravnih slova:
				g = Graphics.FromImage(mat2);
				string[] knstr = { "Neo AnAgent", "Trinity", "HeIs The One", "ItIsThere When You Watch Television", "The Matrix Is AllAround Us" };
				string msg = "";
				bool odf = false; //overflow
				int ksti = 0;

				for (int x = 0; x <= wMat; x++)
				{
					int dx = x * size;
					if (dx >= width)
						break;
					// Each column gets one random offset, within ±maxDeviate if Utility.Rand(n)
					// yields 0..n-1, so its glyphs sit slightly off the grid.
					int odstx = -maxDeviate + Utility.Rand(rand, 2 * maxDeviate + 1);
					int odsty = -maxDeviate + Utility.Rand(rand, 2 * maxDeviate + 1);

					Font font = (Utility.Rand(rand, 3) == 0) ?
								(
									((Utility.Rand(rand, 2) == 0) ? font1 : font3_4)
								) :
								(font4_3);

					for (int y = 0; y <= hMat; y++)
					{
						int dy = y * stepHeight;
						if (dy >= height)
							break;

						if (info.Bool2)
							brush.Color = Utility.GetPixel(srcImg, dx, dy);
						else
							brush.Color = Utility.GetPixel(dest, dx, dy);

						// odf marks a phrase in progress: its characters replace random glyphs,
						// one per row, until ksti reaches its end.
						if (odf)
						{
							g.DrawString(msg.Substring(ksti, 1), font, brush, new PointF(dx + odstx, dy + odsty), format);
							++ksti;
							if (ksti >= msg.Length)
								odf = false;
						}
						else
						{
							g.DrawString(abc.Substring(Utility.Rand(rand, abc.Length), 1), font, brush, new PointF(dx + odstx, dy + odsty), format);
							if (!info.Bool1 && Utility.Rand(rand, 2) == 0)
							{
								odf = true;
								msg = knstr[Utility.Rand(rand, knstr.Length)];
								ksti = 0;
							}
						}
					}
					// A phrase never carries into the next column; any unfinished remainder is
					// dropped.
					odf = false;
				}
				g.Dispose();
				g = null;

				font3_4.Dispose();
				font1.Dispose();
				font4_3.Dispose();

				GaussianBlur gBlur = new GaussianBlur(5 + maxDeviate / 4);
				// The returned image comes from this blur of mat2; dest, mat and mat2 are
				// intermediates released right after.
				Bitmap dest2 = gBlur.Apply(mat2);

				Utility.DisposeImage(ref dest);
				Utility.DisposeImage(ref mat2);
				Utility.DisposeImage(ref mat);

				return ApplyBrush(srcImg, dest2);
			}
		}
	}
}
