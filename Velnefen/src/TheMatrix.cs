/*
 * Renders a digital-rain look. Unless Bool2 is set, the picture is first recoloured column by
 * column into a tinted copy. Two passes of characters are then drawn on a near-opaque Color2
 * layer, each glyph coloured from the tinted copy or, with Bool2 set, from the source pixel at its
 * cell. The first pass is blurred, and the second draws jittered glyphs plus, when Bool1 is false,
 * whole phrases down columns. A final Gaussian blur comes before ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen
{
	public class TheMatrix : Filter
	{
		public override void Init()
		{
			effectType = EffectType.TheMatrix;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Size, 10, 1, 100, LanguageItem.Percent, ""),
				null,
				null,
				null,
				new BoolParameter(LanguageItem.Grid, true, LanguageItem.Show),
				new BoolParameter(LanguageItem.Random, true, LanguageItem.Work),
				null,
				new ColorParameter(LanguageItem.Secondary, Color.FromArgb(64, 255,64), LanguageItem.PopArt),
				new ColorParameter(LanguageItem.BackgroundColor, Color.FromArgb(0, 0,0), LanguageItem.Background),
				null,
				null,
				null);
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);

			// Int1 lands in 1–50 or 1–20 with equal odds, so small sizes come up more often.
			info.Int1 = 1 + ((rand.Next(2) == 0) ? rand.Next(50) : rand.Next(20));
		}

		public override IFilter Clone()
		{
			return info.Clone(new TheMatrix());
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Presets 0–11 give sizes 1–12 with Bool2 off, and presets 12–23 give the same sizes
			// with Bool2 on. GetParamName relies on this and leaves info changed.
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
			this.SetParam(index);
			return info.Text(language, 1) + ((info.Bool2) ? ", " + LP.Text(language, LanguageItem.Work) : "");
		}

		public TheMatrix()
		{
			Init();
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int s = info.Int1;
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap dstImg = null;
			// Int1 is a percentage of 160 pixels. Int1 of 10 gives cells 16 pixels wide and 22
			// tall, a jitter of 5, and font sizes 12, 16 and about 21.3. A 640×480 image then gets
			// 40 columns and 21 rows.
			int fSize = Math.Max(3, 160 * s / 100);
			int fSizeH = fSize * 22 / 16;
			int fMove = fSize / 3;
			int cols = width / fSize;
			int rows = height / fSizeH;
			Font fontS = Fonts.GetArialFont(3f * fSize / 4f);
			Font font = Fonts.GetArialFont(fSize);
			Font fontB = Fonts.GetArialFont(4f * fSize / 3f);
			if (!info.Bool2)
			{
				// One random flag per cell column decides whether that column is tinted or paled.
				bool[] val = new bool[width / fSize + 1];
				for (int j = 0; j < val.Length; j++)
				{
					val[j] = rand.Next(2) == 0;
				}
				dstImg = MyImage.NewImage(srcImg, Color.Black);
				BitmapData dataD = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				BitmapData dataS = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				int offset = (int)(dataS.Stride - width * 4);
				byte* ss = (byte*)dataS.Scan0.ToPointer();
				byte* d = (byte*)dataD.Scan0.ToPointer();
				int v = 0;
				for (int y = 0; y < height; y++)
				{
					int x = 0;
					while (x < width)
					{
						// Luminance uses Rec. 709 weights, is raised by half and is capped at 255.
						v = (int)(0.2125f * *(ss + 2) + 0.7154f * *(ss + 1) + 0.0721f * *(ss));
						v = Math.Min(255, 3 * v / 2);
						// Flagged columns scale Color1 by the luminance. The others first average
						// each channel of Color1 with its brightest channel. With Color1 (64, 255,
						// 64) and v at 200, red is 50 when tinted and 125 when paled.
						if (val[x / fSize])
						{
							*(d + 2) = (byte)(v * info.Color1.R / 255);
							*(d + 1) = (byte)(v * info.Color1.G / 255);
							*(d) = (byte)(v * info.Color1.B / 255);
						}
						else
						{
							// gray
							int b = Math.Max(info.Color1.R, Math.Max(info.Color1.G, info.Color1.B));
							*(d + 2) = (byte)((v * (b + info.Color1.R) / 2) / 255);
							*(d + 1) = (byte)((v * (b + info.Color1.G) / 2) / 255);
							*(d) = (byte)((v * (b + info.Color1.B) / 2) / 255);
						}
						x++;
						ss += 4;
						d += 4;
					}
					ss += offset;
					d += offset;
				}
				dstImg.UnlockBits(dataD);
				srcImg.UnlockBits(dataS);
			}
			Bitmap dstImg2 = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg2);
			// Color2 at alpha 240 nearly hides the source copy beneath the glyphs.
			int a = 240;
			SolidBrush brushT = new SolidBrush(Color.FromArgb(a, info.Color2.R, info.Color2.G, info.Color2.B));
			g.FillRectangle(brushT, 0, 0, srcImg.Width, srcImg.Height);
			StringFormat t_stringFormat = new StringFormat();
			t_stringFormat.Alignment = StringAlignment.Center;
			string letters = "01";
			if (!info.Bool1)
			{
				letters = Utility.GetABC(true, true, true, false);
			}
			// Both loops run to cols and rows inclusive and stop at the image edge, so partial
			// cells at the right and bottom still get a glyph.
			for (int x = 0; x <= cols; x++)
			{
				int xx = x * fSize;
				if (xx >= width) break;
				Font f = (rand.Next(4) == 0) ? font : fontB;
				for (int y = 0; y <= rows; y++)
				{
					int yy = y * fSizeH;
					if (yy >= height) break;
					if (info.Bool2)
					{
						brushT.Color = Utility.GetPixel(srcImg, xx, yy);
					}
					else
					{
						brushT.Color = Utility.GetPixel(dstImg, xx, yy);
					}
					g.DrawString(letters.Substring(rand.Next(letters.Length), 1), f, brushT, new PointF(xx, yy), t_stringFormat);
				}
			}
			g.Dispose();
			g = null;
			// blur
			Bitmap dstImg3;
			// Bool2 picks the blur: a Gaussian that grows with the jitter, or a motion blur built
			// from 5 + fMove/4 and 90.
			if (info.Bool2)
			{
				GaussianBlur gb = new GaussianBlur(10 + fMove);
				dstImg3 = gb.Apply(dstImg2);
			}
			else
			{
				MotionBlur mb = new MotionBlur(5 + fMove / 4, 90);
				dstImg3 = mb.Apply(dstImg2);
			}

			g = Graphics.FromImage(dstImg3);
			string[] lets = { "Neo AnAgent", "Trinity", "HeIs The One", "ItIsThere When You Watch Television", "The Matrix Is AllAround Us" };
			string fz = "";
			bool printFz = false;
			int fzI = 0;
			for (int x = 0; x <= cols; x++)
			{
				int xx = x * fSize;
				if (xx >= width) break;
				// Each column is shifted by one random offset between −fMove and fMove on both
				// axes.
				int moveX = -fMove + rand.Next(2 * fMove + 1);
				int moveY = -fMove + rand.Next(2 * fMove + 1);
				Font f = (rand.Next(3) == 0) ? ((rand.Next(2) == 0) ? font : fontS) : fontB;
				for (int y = 0; y <= rows; y++)
				{
					int yy = y * fSizeH;
					if (yy >= height) break;
					if (info.Bool2)
					{
						brushT.Color = Utility.GetPixel(srcImg, xx, yy);
					}
					else
					{
						brushT.Color = Utility.GetPixel(dstImg, xx, yy);
					}
					if (printFz == true)
					{
						g.DrawString(fz.Substring(fzI, 1), f, brushT, new PointF(xx + moveX, yy + moveY), t_stringFormat);
						fzI += 1;
						if (fzI >= fz.Length) printFz = false;
					}
					else
					{
						g.DrawString(letters.Substring(rand.Next(letters.Length), 1), f, brushT, new PointF(xx + moveX, yy + moveY), t_stringFormat);
						// With Bool1 false, a coin flip after any random glyph starts a phrase,
						// which then takes one row per character down the column.
						if (info.Bool1 == false)
						{
							if (rand.Next(2) == 0)
							{
								printFz = true;
								fz = lets[rand.Next(lets.Length)];
								fzI = 0;
							}
						}
					}
				}
				// A phrase still running at the bottom of a column is cut off, not continued in
				// the next column.
				printFz = false;
			}
			g.Dispose();
			g = null;
			font.Dispose();
			fontS.Dispose();
			fontB.Dispose();
			GaussianBlur gb1 = new GaussianBlur(5 + fMove / 4);
			Bitmap dstImg4 = gb1.Apply(dstImg3);
			Utility.DisposeImage(ref dstImg);
			Utility.DisposeImage(ref dstImg3);
			Utility.DisposeImage(ref dstImg2);
			return ApplyBrush(srcImg, dstImg4);
		}
	}
}
