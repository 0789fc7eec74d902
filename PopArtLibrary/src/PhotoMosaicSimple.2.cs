/*
 * Turns the image into a grid of count by count tiles, each a shrunken copy of the whole image.
 * The tiles are laid over a copy of the source, possibly resized, and ApplyBrush is given the
 * source and that result.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
	public class PhotoMosaicSimple : Filter {
		public override void Init() {
			effectType = EffectType.PhotoMosaicSimple;

			info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Tiles, 20, 2, 100, LanguageItem.Pixel, ""), new IntParameter(LanguageItem.Opacity, 50, 0, 100, LanguageItem.OpacityPercentage, ""));
		}

		public override IFilter Clone() {
			return Clone(new PhotoMosaicSimple());
		}

		public override int GetParamCount() {
			return 20;
		}

		public override void SetParam(int index) {
			// Index 0 to 19 gives 2 to 21 tiles per side, with opacity at 50.
			info.Int1 = 2 + 1 * index;
			info.Int2 = 50;
		}

		public override string GetParamName(int language, int index) {
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public PhotoMosaicSimple() {
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg) {
			// Capping by the smaller side keeps each tile at least one pixel wide and high.
			int count = System.Math.Min(info.Int1, System.Math.Min(srcImg.Width, srcImg.Height));

			info.Opacity = info.Int2;

			// Integer division can leave a remainder. For 1000×750 with 20 tiles, each tile is
			// 50×37, so the grid covers 1000×740.
			int width = srcImg.Width / count;
			int height = srcImg.Height / count;

			Bitmap image = new Resize(width, height).Apply(srcImg);

			Bitmap bitmap;

			// When the grid does not match the source exactly, the base is resized to the grid
			// size. In that case the bitmap given to ApplyBrush is smaller than srcImg, for
			// example 1000×740 against 1000×750.
			if (count * width == srcImg.Width && count * height == srcImg.Height)
				bitmap = (Bitmap)srcImg.Clone();
			else
				bitmap = new Resize(count * width, count * height).Apply(srcImg);

			Graphics graphics = Graphics.FromImage(bitmap);

			graphics.SmoothingMode = SmoothingMode.None;

			for (int i = 0; i < count; i++)
			for (int j = 0; j < count; j++)
				graphics.DrawImage(image, new Rectangle(i * width, j * height, width, height), 0, 0, width, height, GraphicsUnit.Pixel);

			graphics.Dispose();

			return ApplyBrush(srcImg, bitmap);
		}
	}
}
