/*
 * Overlays snowflakes by turning noise into a soft two-tone mask and blending Color1 through it. A
 * black canvas, shrunk by Int1, gets noise and is scaled back up bilinearly, so specks grow into
 * blobs. A threshold at Int2 makes them pure white or black, and a blur of 6 + Int1 softens them.
 * Each pixel of a copy of the source then moves toward Color1 by the mask's red value, and
 * ApplyBrush combines the result with the original.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
	public class Snow : Filter
	{
		#region Custom Functions

		public override void Init()
		{
			effectType = EffectType.Snow;
			info.Initialize(effectType, false, true, true,
							new IntParameter[]
							{
								new IntParameter(LanguageItem.Snow_Size, 2, 1, 10, LanguageItem.Reverse, ""),
								new IntParameter(LanguageItem.Snow_Amount, 8, 1, 20, LanguageItem.Opacity_Low, "")
							},
							new ColorParameter[] { new ColorParameter(LanguageItem.Snow_Color, Color.White, LanguageItem.Dim) });
		}

		public override IFilter Clone()
		{
			return base.Clone(new Snow());
		}

		public override int GetParamCount()
		{
			// Twelve presets keep Int1 at 2 and set Int2 from 3 to 14. The main index 7 gives 10.
			return 12;
		}

		public override int GetParamMainIndex()
		{
			return 7;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 2;
			info.Int2 = 3 + index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt12(language);
		}
		#endregion

		public Snow()
		{
			Init();
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			int size = info.Int1;

			// 1/2 のサイズでエフェクト適用し、最後に元のサイズに拡大
			Bitmap snow = (size == 1) ? MyImage.NewImage(srcImg, Color.Black) : MyImage.NewImage(srcImg, w / size, h / size, Color.Black);

			AddNoise addNoise = new AddNoise();
			addNoise.info.Int1 = 300;
			addNoise.Apply(ref snow);

			if (snow.Width != w || snow.Height != h)
			{
				Resize resize = new Resize(w, h, System.Drawing.Drawing2D.InterpolationMode.Bilinear);
				resize.Apply(ref snow);
			}

			Threshold threshold = new Threshold(info.Int2);
			// The threshold's two output colours are set explicitly, so the mask holds only white
			// and black before blurring.
			threshold.Color1 = Color.White;
			threshold.Color2 = Color.Black;
			threshold.Apply(ref snow);
			// Larger snow sizes get a wider blur, for example 8 at Int1 = 2.
			GaussianBlur gaussianBlur = new GaussianBlur(6 + size);
			gaussianBlur.Apply(ref snow);

			Bitmap resultImg = (Bitmap)srcImg.Clone();
			BitmapData resData = Utility.LockBits(resultImg, w, h);
			BitmapData rainData = snow.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int offset = rainData.Stride - w * 4;
			byte* w1 = (byte*)rainData.Scan0.ToPointer();
			byte* w2 = (byte*)resData.Scan0.ToPointer();

			int R = info.Color1.R, G = info.Color1.G, B = info.Color1.B;
			for (int y = 0; y < h; y++, w1 += offset, w2 += offset)
			{
				for (int x = 0; x < w; x++, w1 += 4, w2 += 4)
				{
					// The full 0..255 mask value is the opacity. 255 replaces the pixel with
					// Color1 and 0 leaves it unchanged. For example, opa = 128 over a black pixel
					// with R = 255 gives 128.
					int opa = w1[2];
					int opa2 = 255 - opa;
					w2[2] = Utility.ClampToByte((opa2 * w2[2] + opa * R) / 255);
					w2[1] = Utility.ClampToByte((opa2 * w2[1] + opa * G) / 255);
					w2[0] = Utility.ClampToByte((opa2 * w2[0] + opa * B) / 255);
				}
			}

			Utility.UnlockBits(resultImg, resData);
			Utility.UnlockBits(snow, rainData);
			Utility.DisposeImage(ref snow);
			return ApplyBrush(srcImg, resultImg);
		}
	}
}
