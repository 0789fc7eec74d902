/*
 * Turns an image into a flat two-tone poster by thresholding each pixel's luminance into a dark or
 * a bright colour, with the colour pair chosen by which vertical band of columns the pixel sits
 * in. Init fills the shared info with one of three default palettes, picked by effect type, plus a
 * threshold and a blur switch. The constructor calls Init, so info exists before Apply reads it.
 * Apply optionally blurs a copy first, recolours it in place, then hands the source and the
 * recoloured copy to ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// 漫画
	/// </summary>
	public class PopArtGirls : Filter
	{
		/// <summary>
		/// Used only when info.Bool1 is set, to smooth the image before thresholding.
		/// </summary>
		EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();

		public PopArtGirls(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override void Init()
		{
			if (effectType == EffectType.PopArtGirls)
			{
				info = new FilterInfo(effectType,
					false, false, true,
					new IntParameter(LanguageItem.Threshold, LanguageItem.Level),
					null,
					null,
					null,
					new BoolParameter(LanguageItem.WhetherTheFiltering, false, LanguageItem.NoYes),
					null,
					null,
					new ColorParameter(Color.FromArgb(88, 54, 26), LanguageItem.DarkColor1),
					new ColorParameter(Color.FromArgb(206, 139, 84), LanguageItem.BrightColor1),
					new ColorParameter(Color.FromArgb(108, 65, 31), LanguageItem.DarkColor2),
					new ColorParameter(Color.FromArgb(242, 226, 211), LanguageItem.BrightColor2),
					new ColorParameter(Color.FromArgb(59, 36, 18), LanguageItem.DarkColor3)
					);
			}
			else if (effectType == EffectType.PopArtBoys)
			{
				info = new FilterInfo(effectType,
					false, false, true,
					new IntParameter(LanguageItem.Threshold, LanguageItem.Level),
					null,
					null,
					null,
					new BoolParameter(LanguageItem.WhetherTheFiltering, false, LanguageItem.NoYes),
					null,
					null,
					new ColorParameter(Color.FromArgb(160, 160, 0), LanguageItem.DarkColor1),
					new ColorParameter(Color.FromArgb(255, 255, 64), LanguageItem.BrightColor1),
					new ColorParameter(Color.FromArgb(192, 192, 0), LanguageItem.DarkColor2),
					new ColorParameter(Color.FromArgb(255, 255, 206), LanguageItem.BrightColor2),
					new ColorParameter(Color.FromArgb(128, 128, 0), LanguageItem.DarkColor3)
					);
			}
			else
			{
				info = new FilterInfo(effectType,
					false, false, true,
					new IntParameter(LanguageItem.Threshold, LanguageItem.Level),
					null,
					null,
					null,
					new BoolParameter(LanguageItem.WhetherTheFiltering, false, LanguageItem.NoYes),
					null,
					null,
					new ColorParameter(Color.FromArgb(109, 4, 8), LanguageItem.DarkColor1),
					new ColorParameter(Color.FromArgb(248, 42, 52), LanguageItem.BrightColor1),
					new ColorParameter(Color.FromArgb(135, 4, 12), LanguageItem.DarkColor2),
					new ColorParameter(Color.FromArgb(251, 201, 202), LanguageItem.BrightColor2),
					new ColorParameter(Color.FromArgb(73, 2, 6), LanguageItem.DarkColor3)
					);
			}
		}
		public override IFilter Clone()
		{
			return info.Clone(new PopArtGirls(effectType));
		}
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// Maps preset index 0..19 onto thresholds 150 down to 55 in steps of 5, e.g. index 4
			// gives 130.
			info.Int1 = 150 - 5 * index;
		}
		public override string GetParamName(int language, int index)
		{
			// Sets the threshold first so that the text returned below reflects this preset's
			// value.
			SetParam(index);
			return info.Text(language, 1);
		}
		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap tempImg;

			if (info.Bool1)
				tempImg = edgePreservingBlur.Apply(srcImg);
			else
				tempImg = (Bitmap)srcImg.Clone();

			int width = tempImg.Width;
			int height = tempImg.Height;
			// Band edges are set on a 444-wide reference and scaled to the real width; for width
			// 888 they fall at columns 120, 228, 372, 660 and 780.
			int size = 444;

			int x1 = width * 60 / size;
			int x2 = width * (60 + 54) / size;
			int x3 = width * 186 / size;
			int x4 = width * (size - 60 - 54) / size;
			int x5 = width * (size - 54) / size;

			BitmapData data = tempImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			// Bytes left over at the end of each row, skipped once per row so p stays on row
			// starts.
			int offset = data.Stride - width * 4;
			byte* p = (byte*)data.Scan0.ToPointer();
			float v = 0;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					// Luminance weights sum to 1, so v stays within 0..255; pixel bytes are stored
					// in B, G, R, A order.
					v = 0.2125f * p[2] + 0.7154f * p[1] + 0.0721f * p[0];
					if (j <= x1)
					{
						GetColor(p, v, info.Int1, info.Color1, info.Color2);
					}
					else if (j <= x2)
					{
						GetColor(p, v, info.Int1, info.Color5, info.Color3);
					}
					else if (j <= x3)
					{
						GetColor(p, v, info.Int1, info.Color1, info.Color2);
					}
					else if (j <= x4)
					{
						GetColor(p, v, info.Int1, info.Color5, info.Color4);
					}
					else if (j <= x5)
					{
						// This band and the last one swap or reorder the palette slots, so the
						// tones alternate across the image.
						GetColor(p, v, info.Int1, info.Color2, info.Color1);
					}
					else
					{
						GetColor(p, v, info.Int1, info.Color3, info.Color2);
					}
					p += 4;
				}
				p += offset;
			}
			tempImg.UnlockBits(data);

			// Works from the recoloured copy; the caller's bitmap is only read.
			return ApplyBrush(srcImg, tempImg);
		}
		unsafe void GetColor(byte* dst, float v, int min, Color dark, Color light)
		{
			// Compares against info.Int1; a pixel whose luminance equals the threshold gets the
			// dark colour. Alpha is left unchanged.
			if (v <= info.Int1)
			{
				dst[2] = dark.R;
				dst[1] = dark.G;
				dst[0] = dark.B;
			}
			else
			{
				dst[2] = light.R;
				dst[1] = light.G;
				dst[0] = light.B;
			}
		}
	}
}
