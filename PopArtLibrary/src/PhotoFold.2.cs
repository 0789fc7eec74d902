/*
 * Folds an image into panels, optionally puts a blurred shadow under it, then warps the result
 * with a fixed four-corner perspective. Fold does the folding from Int1 and Int2, and Bool2
 * switches the shadow on. Bool1 and Color1 are handed to CornerPin along with the image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using RenleZa;

namespace PopArtLibrary
{
	public class Photofold : Filter
	{
		public override void Init()
		{
			base.effectType = EffectType.FOTOFOLD;
			base.info.Initialize(base.effectType, false, false, true, new IntParameter(LanguageItem.BEND_WIDTH, 4, 0, 100, LanguageItem.quantity, ""), new IntParameter(LanguageItem.SHADOW_WIDTH, 10, 0, 100, LanguageItem.LENGTH, "%"), new BoolParameter(LanguageItem.TRANSPARENCY, false, LanguageItem.REPLACE_COLOR_BY_TRANSPARENT), new BoolParameter(LanguageItem.RANDOM_BLUR, true, LanguageItem.SHADOW), new ColorParameter(LanguageItem.color, ColorSpace.PMS.RandomColor(this.rand, false), LanguageItem.RANDOM_COLOR), null);
		}

		public override void RandomValues()
		{
			base.info.Int1 = Utility.Rand(this.rand, 1, 25);
			base.info.Int2 = Utility.Rand(this.rand, 1, 25);
			// The shadow stays on unless the random pick is 0.
			base.info.Bool2 = (Utility.Rand(this.rand, 4) != 0);
			base.info.Color1 = ColorSpace.PMS.RandomColor(this.rand, false);
		}

		public override IFilter Clone()
		{
			return base.Clone(new Photofold());
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// There are 24 presets, with Int1 from 4 to 27 and the shadow width fixed at 10.
			base.info.Int1 = 4 + index;
			base.info.Int2 = 10;
			base.info.Color1 = ColorSpace.PMS.RandomColor(this.rand, false);
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt12(language);
		}

		public Photofold()
		{
			this.Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// If either width is zero, the result is an untouched copy.
			if (base.info.Int1 == 0 || base.info.Int2 == 0)
			{
				return (Bitmap)srcImg.Clone();
			}
			Filter filter = new Fold(base.info.Int1, base.info.Int2, true);
			Bitmap bitmap = filter.Apply(srcImg);
			Bitmap value;
			if (base.info.Bool2)
			{
				// The shadow uses a 10 px margin around the folded image. A rectangle is filled
				// with brush starting Int2 percent of the canvas height down, then blurred with
				// GaussianBlur(25). Example: a 400x300 fold gives a 420x320 canvas, and at Int2 =
				// 10 the rectangle sits at (12, 42) and is 396 x 270. It ends at row 312, 2 px
				// below the image, which is drawn at (10, 10).
				int num = 10;
				int num2 = bitmap.Width + 2 * num;
				int height = bitmap.Height + 2 * num;
				value = MyImage.NewImage(bitmap, num2, height);
				Graphics graphics = Graphics.FromImage(value);
				graphics.FillRectangle(this.brush, num + 2, num + height * base.info.Int2 / 100, num2 - 2 * num - 4, height * (100 - base.info.Int2) / 100 - 2 * num + 2);
				graphics.Dispose();
				Filter filter2 = new GaussianBlur(25);
				filter2.Apply(ref value);
				num2 = bitmap.Width;
				height = bitmap.Height;
				graphics = Graphics.FromImage(value);
				graphics.DrawImage(bitmap, new Rectangle(num, num, num2, height), 0, 0, num2, height, GraphicsUnit.Pixel);
				graphics.Dispose();
				Utility.DisposeImage(ref bitmap);
			}
			else
			{
				value = bitmap;
			}
			CornerPin cornerPin = new CornerPin();
			// The four corner targets are fixed, so every image gets the same warp.
			cornerPin.SetPointF(0, 3500f, 1000f);
			cornerPin.SetPointF(1, 9000f, 2500f);
			cornerPin.SetPointF(2, 500f, 7500f);
			cornerPin.SetPointF(3, 9500f, 9500f);
			cornerPin.info.Bool1 = base.info.Bool1;
			cornerPin.info.Color1 = base.info.Color1;
			Bitmap bitmap2 = cornerPin.Apply(value);
			// The pre-warp bitmap is freed; only the warped result goes to ApplyBrush.
			Utility.DisposeImage(ref value);
			return base.ApplyBrush(srcImg, bitmap2);
		}

		/// <summary>
		/// This translucent black brush (alpha 64) is shared by every shadow this instance draws.
		/// </summary>
		private SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(64, 0, 0, 0));
	}
}
