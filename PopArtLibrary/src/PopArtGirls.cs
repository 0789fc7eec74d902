/*
 * Recolours a thresholded image into six vertical bands. In each band, the green channel of every
 * pixel selects a point on a gradient between two palette colours. InitParams sets black as colour
 * 1 and fills palette entries 1 to 5 according to the effect type. Both the constructor and Init
 * call it, so a reset restores the defaults. ApplyEffect works on a clone of the threshold image
 * and either returns that clone or, when layers are exported outside preview, stores it in
 * layerInfo and returns null.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;
using static RenleZa.Utility;

namespace PopArtLibrary
{
	public class PopArtGirls : VectorThreshold
	{
		public override IFilter Clone()
		{
			return base.Clone(new PopArtGirls(effectType));
		}

		public override int GetParamCount()
		{ return 20; }

		public override void SetParam(int index)
		{
			// Index 0 gives 150 and index 19 gives 55, so the 20 indices reported by GetParamCount
			// step down by 5.
			info.Int1 = 150 - 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			// Int1 is set first so that the text describes that index's value; info.Int1 stays
			// changed afterwards.
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public PopArtGirls(EffectType effectType) : base(effectType)
		{
			this.effectType = effectType;
			hasColorPalette = true;
			InitParams();
		}

		public override void Init()
		{ 
			base.Init();
			InitParams();
		}

		void InitParams()
		{
			info.Color1 = Color.Black;
			info.colorPar[0].Hide = true;
			// The background is kept opaque for this effect.
			vectorize.TransparentBackground = false;

			if (effectType == EffectType.PopArtGirls)
			{
				info.colorPar[1] = new ColorParameter(Color.FromArgb(88, 54, 26), LanguageItem.ColorPalette1);
				info.colorPar[2] = new ColorParameter(Color.FromArgb(206, 139, 84), LanguageItem.ColorPalette2);
				info.colorPar[3] = new ColorParameter(Color.FromArgb(108, 65, 31), LanguageItem.ColorPalette3);
				info.colorPar[4] = new ColorParameter(Color.FromArgb(242, 226, 211), LanguageItem.ColorPalette4);
				info.colorPar[5] = new ColorParameter(Color.FromArgb(59, 36, 18), LanguageItem.ColorPalette5);
			}
			else if (effectType == EffectType.PopArtGirls2)
			{
				info.colorPar[1] = new ColorParameter(Color.FromArgb(160, 160, 0), LanguageItem.ColorPalette1);
				info.colorPar[2] = new ColorParameter(Color.FromArgb(255, 255, 64), LanguageItem.ColorPalette2);
				info.colorPar[3] = new ColorParameter(Color.FromArgb(192, 192, 0), LanguageItem.ColorPalette3);
				info.colorPar[4] = new ColorParameter(Color.FromArgb(255, 255, 206), LanguageItem.ColorPalette4);
				info.colorPar[5] = new ColorParameter(Color.FromArgb(128, 128, 0), LanguageItem.ColorPalette5);
			}
			else
			{
				info.colorPar[1] = new ColorParameter(Color.FromArgb(109, 4, 8), LanguageItem.ColorPalette1);
				info.colorPar[2] = new ColorParameter(Color.FromArgb(248, 42, 52), LanguageItem.ColorPalette2);
				info.colorPar[3] = new ColorParameter(Color.FromArgb(135, 4, 12), LanguageItem.ColorPalette3);
				info.colorPar[4] = new ColorParameter(Color.FromArgb(251, 201, 202), LanguageItem.ColorPalette4);
				info.colorPar[5] = new ColorParameter(Color.FromArgb(73, 2, 6), LanguageItem.ColorPalette5);
			}
		}

		public override unsafe Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();

			// The threshold image is cloned so that the caller's bitmap is not altered.
			Bitmap bm = (Bitmap)thresholdImg.Clone();
			
			int w = bm.Width;
			int h = bm.Height;
			// Band edges are defined on a 444-pixel reference width and scaled to w. For w = 888
			// the edges are 120, 228, 372, 660 and 780.
			int width = 444;
			int rate1 = w * 60 / width;
			int rate2 = w * 114 / width;
			int rate3 = w * 186 / width;
			int rate4 = w * (width - 60 - 54) / width;
			int rate5 = w * (width - 54) / width;

			BitmapData bd = LockBits(bm, w, h);
			// The loop steps 4 bytes per pixel, so offset is the row padding left after w * 4
			// bytes.
			int offset = bd.Stride - w * 4;
			byte* dst = (byte*)bd.Scan0.ToPointer();

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, dst += 4)
				{
					if (x <= rate1)
					{
						// The first and third bands use the same colour pair, while the fifth band
						// reverses that pair.
						GetColor(dst, dst[1], info.Color2, info.Color3);
					}
					else if (x <= rate2)
					{
						GetColor(dst, dst[1], info.Color6, info.Color4);
					}
					else if (x <= rate3)
					{
						GetColor(dst, dst[1], info.Color2, info.Color3);
					}
					else if (x <= rate4)
					{
						GetColor(dst, dst[1], info.Color6, info.Color5);
					}
					else if (x <= rate5)
					{
						GetColor(dst, dst[1], info.Color3, info.Color2);
					}
					else
					{
						GetColor(dst, dst[1], info.Color4, info.Color3);
					}
				}
				// This skips the stride padding so that dst starts at the next row.
				dst += offset;
			}
			UnlockBits(bm, bd);

			// In layer export the recoloured image becomes a layer and the caller gets null
			// instead of a bitmap.
			if (exportLayers && !isPreview)
			{
				layerInfo.Add(new LayerInfo(bm, LP.Text(language, LanguageItem.MainPicture), 100));
				return null;
			}
			else
			{
				return bm;
			}
		}

		unsafe private void GetColor(byte* dst, byte g, Color dark, Color light)
		{
			// g is passed by value, so overwriting dst[1] does not change the weight used for
			// blue. A weight of 0 gives dark and 255 gives light. For example, g = 128 with dark R
			// 0 and light R 255 gives 128 * 255 / 255 = 128.
			dst[2] = (byte)(((255 - g) * dark.R + g * light.R) / 255);
			dst[1] = (byte)(((255 - g) * dark.G + g * light.G) / 255);
			*dst = (byte)(((255 - g) * dark.B + g * light.B) / 255);
		}
	}
}
