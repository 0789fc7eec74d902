/*
 * Builds a film look by chaining other filters on a copy of the source: an HSL change, a
 * brightness and contrast step driven by Int2, a blur, optional noise from Int1, an optional warm
 * tint when Bool2 is set, and letterbox bars when Bool1 is set. SetParam maps 24 presets onto Int2
 * and the two flags. The result is combined with the source through ApplyBrush.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	public class Movie : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Movie;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.NoiseAmount, 20, 0, 100, LanguageItem.AbsoluteToolTip, "%"),
				new IntParameter(LanguageItem.ContrastLow, 40, 0, 100, LanguageItem.ContrastLowToolTip, "%"),
				null, null,
				new BoolParameter(LanguageItem.Borders, true, LanguageItem.BordersToolTip),
				new BoolParameter(LanguageItem.Hot, true, LanguageItem.HotToolTip),
				null, null, null, null, null, null);
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Int1 ends up in 10..40 and Int2 in 20..80.
			info.Int1 = 10 + rand.Next(31);
			info.Int2 = 20 + rand.Next(61);
		}

		public override IFilter Clone()
		{
			Movie movie = new Movie();
			return info.Clone(movie);
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override int GetParamMainIndex()
		{
			return 2;
		}

		/// <summary>
		/// Within each group of six, Int2 steps from 30 to 55 by 5. The four groups cover the Bool1
		/// and Bool2 combinations, so index 13 gives Int2 35, Bool1 false and Bool2 true.
		/// </summary>
		public override void SetParam(int index)
		{
			if (index < 6)
			{
				info.Int2 = 30 + 5 * index;
				info.Bool1 = true;
				info.Bool2 = true;
			}
			else if (index < 12)
			{
				info.Int2 = 30 + 5 * (index - 6);
				info.Bool1 = true;
				info.Bool2 = false;
			}
			else if (index < 18)
			{
				info.Int2 = 30 + 5 * (index - 12);
				info.Bool1 = false;
				info.Bool2 = true;
			}
			else
			{
				info.Int2 = 30 + 5 * (index - 18);
				info.Bool1 = false;
				info.Bool2 = false;
			}
		}

		public override String GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextIntBool(language, 2, 1, 2);
		}

		public Movie()
			: base()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			HSLCorrection hslCorrection = new HSLCorrection(0, -55, 0);
			Bitmap blueShiftImg = hslCorrection.Apply(srcImg);
			// Int2 40 gives brightness -8, by integer division, and contrast 190.
			BrightnessContrast brightnessContrast = new BrightnessContrast(-info.Int2 / 5, 150 + info.Int2);
			brightnessContrast.Apply(ref blueShiftImg);
			GaussianBlur gaussianBlur = new GaussianBlur(15);
			gaussianBlur.SetBrushIndex(34);
			gaussianBlur.Apply(ref blueShiftImg);
			if (info.Int1 > 0)
			{
				AddNoise addNoise = new AddNoise(info.Int1, true);
				addNoise.Apply(ref blueShiftImg);
			}
			if (info.Bool2)
			{
				// Red and green are raised and blue lowered slightly, followed by a mild contrast
				// change.
				RedGreenBlue redgreenblue = new RedGreenBlue(25, 25, -5);
				redgreenblue.Apply(ref blueShiftImg);
				BrightnessContrast brightcontr = new BrightnessContrast(-5, 120);
				brightcontr.Apply(ref blueShiftImg);
			}
			if (info.Bool1)
			{
				int w = blueShiftImg.Width, h = blueShiftImg.Height;
				// The picture height is capped at half the width, and each bar is a fifth of that
				// height. For example, 1000x800 gives minHeight 500, border 100, a 700-pixel-tall
				// black canvas, and keeps rows 150..649 of the image.
				int minHeight = w / 2;
				if (h < minHeight)
				{
					minHeight = h;
				}
				int border = minHeight / 5;
				Bitmap tmpImg = blueShiftImg;
				blueShiftImg = MyImage.NewImage(srcImg, w, minHeight + border + border, Color.Black);
				Graphics g = Graphics.FromImage(blueShiftImg);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				// Short images are copied whole between the bars; taller ones are cropped around
				// their vertical center.
				if (minHeight == h)
				{
					g.DrawImage(tmpImg, new Rectangle(0, border, w, h), new Rectangle(0, 0, w, h), GraphicsUnit.Pixel);
				}
				else
				{
					g.DrawImage(tmpImg, new Rectangle(0, border, w, minHeight), new Rectangle(0, (h - minHeight) / 2, w, minHeight), GraphicsUnit.Pixel);
				}
				// The letterboxed canvas replaces the working copy, so the old copy is disposed.
				Utility.DisposeImage(ref tmpImg);
				g.Dispose();
				g = null;
			}
			return ApplyBrush(srcImg, blueShiftImg);
		}
	}
}
