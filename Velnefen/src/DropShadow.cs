/*
 * Builds a drop shadow behind an image. A copy of the source is either turned into a black,
 * alpha-scaled silhouette or filled with a darkened Color1. That copy is drawn into an enlarged
 * canvas and blurred with the shared GaussianBlur. The untouched source is then drawn over it at
 * the opposite half-offset, and the margins are trimmed. Int1 and Int2 set the offset, Int3 sets
 * both the margin and the blur amount, Int4 sets the strength, and Bool1 chooses between a
 * transparent background and Color1. OrgImagePosition repeats Apply's arithmetic, so the two must
 * change together.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	public class DropShadow : Filter
	{
		public override void Init()
		{
			effectType = EffectType.DropShadow;
			info = new FilterInfo(effectType, false, false,
					new IntParameter(LanguageItem.DESC_ShadowX, 5, -200, 200, LanguageItem.X, "px"),
					new IntParameter(LanguageItem.DESC_ShadowY, 5, -200, 200, LanguageItem.Y, "px"),
					new IntParameter(LanguageItem.DESC_ShadowBlur, 60, 5, 200, LanguageItem.Blur, ""),
					new IntParameter(LanguageItem.DESC_ShadowStrength, 50, 0, 100, LanguageItem.Strength, "%"),
					new BoolParameter(LanguageItem.DESC_BackgroundTransparent, true, LanguageItem.Transparent), null, null,
					new ColorParameter(LanguageItem.DESC_BackColor, Color.White, LanguageItem.BackColor), null, null, null, null
				);
		}
		public override void RandomValues()
		{
			// Offsets fall in -10..10 px, blur in 20..180 and strength in 25..75; transparency is
			// picked one time in four, and Color1 is white one time in four, otherwise a random
			// PMS colour.
			info.Int1 = -10 + rand.Next(21);
			info.Int2 = -10 + rand.Next(21);
			info.Int3 = 20 + rand.Next(161);
			info.Int4 = 25 + rand.Next(51);
			info.Bool1 = rand.Next(4) == 0;
			info.Color1 = rand.Next(4) == 0 ? Color.White : ColorSpace.PMS.RandomColor(rand);
		}
		public override IFilter Clone()
		{
			return info.Clone(new DropShadow());
		}
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// The twenty presets step the blur by 5, from index 0 → 5 up to index 19 → 100;
			// GetParamName calls this, so naming a preset also changes info.Int3.
			this.info.Int3 = 5 + 5 * index;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 3);
		}

		/// <summary>
		/// A single blur instance per DropShadow, reconfigured through its info on each Apply.
		/// </summary>
		private GaussianBlur gaussianBlur = new GaussianBlur();


		public DropShadow()
		{
			Init();
		}

		public Point OrgImagePosition(Bitmap srcImg)
		{
			int ShadowX = info.Int1;
			int ShadowY = info.Int2;
			int ShadowSize = info.Int3;

			// With ShadowX 5 and ShadowSize 60, nw is 125 and xx is 62, so the source lands at 62
			// − 5/2 = 60; after the 45 px crop it sits at 15.
			int nw = Math.Abs(ShadowX) + 2 * ShadowSize;
			int nh = Math.Abs(ShadowY) + 2 * ShadowSize;
			int xx = nw / 2;
			int yy = nh / 2;
			return new Point(xx - ShadowX / 2 - 3 * ShadowSize / 4, yy - ShadowY / 2 - 3 * ShadowSize / 4);
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			int ShadowX = info.Int1;
			int ShadowY = info.Int2;
			int ShadowSize = info.Int3;

			int nw = Math.Abs(ShadowX) + 2 * ShadowSize;
			int nh = Math.Abs(ShadowY) + 2 * ShadowSize;
			int xx = nw / 2;
			int yy = nh / 2;

			Bitmap TmpImg = (Bitmap)srcImg.Clone();
			BitmapData TmpData = TmpImg.LockBits(	new Rectangle(0, 0, w, h),
													ImageLockMode.ReadWrite,
													PixelFormat.Format32bppArgb);

			// wb is the padding at the end of each stride, skipped after every row.
			int wb = TmpData.Stride - w * 4;
			// When transparent, f scales alpha: strength 50 → 1.0, 100 → 1.5, clamped at 255.
			// Otherwise f darkens Color1: strength 50 → 64/255 ≈ 0.25, 100 → 0, and alpha is kept.
			float f = info.Bool1 ? (info.Int4 + 50) / 100f : 64 * ((100 - info.Int4) / 50f) / 255;

			byte* pt = (byte*)TmpData.Scan0.ToPointer();
			int x, y;
			for (y = 0; y < h; y++)
			{
				for (x = 0; x < w; x++, pt += 4)
				{
					if (info.Bool1)
					{
						pt[3] = (byte)(Math.Min(pt[3] * f, 255));
						pt[2] = 0;
						pt[1] = 0;
						pt[0] = 0;
					}
					else
					{
						pt[2] = (byte)(info.Color1.R * f);
						pt[1] = (byte)(info.Color1.G * f);
						pt[0] = (byte)(info.Color1.B * f);
					}
				}
				pt += wb;
			}

			TmpImg.UnlockBits(TmpData);



			Bitmap BaseImage = info.Bool1 ? MyImage.NewImage(srcImg, w + nw, h + nh) :
											MyImage.NewImage(srcImg, w + nw, h + nh, info.Color1);
			Graphics gr = Graphics.FromImage(BaseImage);
			// Shadow and source sit at xx ± ShadowX/2 with integer division, so an offset of 5
			// separates them by 4 px, not 5.
			gr.DrawImage(TmpImg, xx + ShadowX / 2, yy + ShadowY / 2, w, h);
			gr.Dispose();
			gr = null;
			Util.DisposeImage(ref TmpImg);

			// The blur amount is the same Int3 that sized the canvas margins.
			gaussianBlur.info.Int1 = ShadowSize;
			gaussianBlur.Apply(ref BaseImage);

			gr = Graphics.FromImage(BaseImage);
			gr.DrawImage(srcImg, xx - ShadowX / 2, yy - ShadowY / 2);
			gr.Dispose();
			gr = null;

			Bitmap i;
			try
			{
				// Trims 3/4 of ShadowSize from every side; if Clone throws, the error is reported
				// and the uncropped canvas goes on to ApplyBrush.
				i = BaseImage.Clone(new Rectangle(3 * ShadowSize / 4, 3 * ShadowSize / 4,
					BaseImage.Width - 3 * ShadowSize / 2, BaseImage.Height - 3 * ShadowSize / 2),
					BaseImage.PixelFormat);
				Util.DisposeImage(ref BaseImage);
				BaseImage = i;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			return ApplyBrush(srcImg, BaseImage);
		}
	}
}
