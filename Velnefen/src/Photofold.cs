/*
 * Turns the image into a folded photo seen in perspective. Fold bends it using Int1 and Int2, and
 * an optional blurred shadow is laid under the fold. CornerPin then tilts the result onto fixed
 * corners using Bool1 and Color1, and ApplyBrush combines the result with the source.
 */
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	public class Photofold : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Photofold;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Width, 4, 0, 100, LanguageItem.Pixel, ""),
				new IntParameter(LanguageItem.Height, 10, 0, 100, LanguageItem.Percent, "%"),
				new BoolParameter(LanguageItem.OuterBackground, false, LanguageItem.CanvasEffects),
				new BoolParameter(LanguageItem.ShowShadow, true, LanguageItem.DropShadow),
				new ColorParameter(LanguageItem.BackgroundColor, ColorSpace.PMS.RandomColor(rand), LanguageItem.Background),
				null);
		}

		public override void RandomValues()
		{
			info.Int1 = 1 + rand.Next(25);
			info.Int2 = 1 + rand.Next(25);
			info.Bool2 = !(rand.Next(4) == 0);
			info.Color1 = ColorSpace.PMS.RandomColor(rand);
		}

		/// <summary>
		/// This shadow fill, black at alpha 64, lives as long as the filter and is reused on every
		/// Apply.
		/// </summary>
		private SolidBrush brush = new SolidBrush(Color.FromArgb(64, 0, 0, 0));

		public Photofold()
		{
			Init();
		}

		public override IFilter Clone()
		{
			return info.Clone(new Photofold());
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// A width or height of zero returns an unchanged copy without running Fold.
			if (info.Int1 == 0 || info.Int2 == 0) return (Bitmap)srcImg.Clone();
			Fold f = new Fold(info.Int1, info.Int2, true);
			Bitmap dstImg = f.Apply(srcImg);
			Bitmap dstImgT;
			if (info.Bool2)
			{
				int add = 10;
				int width = dstImg.Width + 2 * add;
				int height = dstImg.Height + 2 * add;
				dstImgT = MyImage.NewImage(dstImg, width, height);
				Graphics g = Graphics.FromImage(dstImgT);
				// The shadow covers the lower part of the padded canvas. A 220×120 canvas with
				// Int2 at 10 gives a rectangle at (12, 22) sized 196×90.
				g.FillRectangle(brush, add + 2, add + height * info.Int2 / 100, width - 2 * add - 4, height * (100 - info.Int2) / 100 - 2 * add + 2);
				g.Dispose();
				g = null;
				(new GaussianBlur(25)).Apply(ref dstImgT);
				width = dstImg.Width;
				height = dstImg.Height;
				g = Graphics.FromImage(dstImgT);
				// The folded image is drawn over the blurred shadow at the 10-pixel margin, so the
				// shadow shows only where the folded image does not cover it.
				g.DrawImage(dstImg, new Rectangle(add, add, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
				g.Dispose();
				g = null;
				Utility.DisposeImage(ref dstImg);
			}
			else
			{
				dstImgT = dstImg;
			}
			CornerPin cp = new CornerPin();
			cp.SetPointF(0, 3500, 1000);
			cp.SetPointF(1, 9000, 2500);
			cp.SetPointF(2, 500, 7500);
			cp.SetPointF(3, 9500, 9500);
			cp.info.Bool1 = info.Bool1;
			cp.info.Color1 = info.Color1;
			Bitmap dstImg2 = cp.Apply(dstImgT);
			Utility.DisposeImage(ref dstImgT);
			return ApplyBrush(srcImg, dstImg2);
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Presets 0–23 set the width to 4–27, the height to 10 and a new random colour.
			// GetParamName calls this too, so naming a preset changes the current settings.
			info.Int1 = 4 + index;
			info.Int2 = 10;
			info.Color1 = ColorSpace.PMS.RandomColor(rand);
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return info.Text12(language);
		}
	}
}
