/*
 * Surrounds the image with a patterned border. A canvas is enlarged by Int1 on the left and right
 * and by Int2 on the top and bottom, and a Shape fills it. The area under the original is cleared
 * and the source is drawn back there. Angled stripes are used for the plain effect, and a
 * frame-style shape for StripesFrame.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary {
	public class Stripes : Filter {
		public override void Init() {
			// Init leaves effectType as it is, so the constructor assigns it before calling Init.
			info.Initialize(effectType, true, true, true, new IntParameter(LanguageItem.Horizontal, 50, 0, 1000, LanguageItem.HorizontalTransparency, "px"), new IntParameter(LanguageItem.Vertical, 50, 0, 1000, LanguageItem.VerticalTransparency, "px"), new IntParameter(LanguageItem.StripeWidth, 20, 1, 200, LanguageItem.Pixel, ""), new IntParameter(LanguageItem.Angle, 45, 0, 360, LanguageItem.Degree, ""), new BoolParameter(LanguageItem.Randomize, false, LanguageItem.CompleteRandom), null, null, null, new ColorParameter(Color.Black, LanguageItem.Color1), new ColorParameter(Color.White, LanguageItem.Color2), null, null, null);
		}

		public override void RandomValues() {
			// Both margins get the same random value.
			info.Int1 = info.Int2 = Utility.Rand(rand, 5, 95);
			info.Int3 = Utility.Rand(rand, 1, 20);
			info.Int4 = Utility.Rand(rand, 360);
			info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
			info.Color2 = ColorSpace.PMS.GetLightColor(rand);
		}

		public override IFilter Clone() {
			// The effect type is passed along, so a clone of the frame variant stays a frame.
			return Clone(new Stripes(effectType));
		}

		public override int GetParamCount() {
			return 20;
		}

		public override void SetParam(int index) {
			// Index 0 to 19 gives stripe widths 5 to 100. Each call also picks new random colors.
			info.Int3 = 5 + 5 * index;
			info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
			info.Color2 = ColorSpace.PMS.GetLightColor(rand);
		}

		public override string GetParamName(int language, int index) {
			return info.TextInt1(language, 3);
		}

		public Stripes(EffectType effectType) {
			this.effectType = effectType;
			Init();

			// The frame variant is marked by Bool1, which Apply uses to skip the stripe type and
			// angle.
			if (effectType == EffectType.StripesFrame)
				info.Bool1 = true;
			else
				info.Bool1 = false;
		}

		public override Bitmap Apply(Bitmap srcImg) {
			// With no margin on either axis there is nothing to draw, so an unchanged copy is
			// returned.
			if (info.Int1 == 0 && info.Int2 == 0)
				return (Bitmap)srcImg.Clone();

			// For an 800×600 source with margins 50 and 50, the canvas is 900×700.
			Bitmap image = MyImage.NewImage(srcImg, srcImg.Width + 2 * info.Int1, srcImg.Height + 2 * info.Int2);

			var shape = new Shape();
			shape.OpenCSV(40);
			shape.Count = info.Int3;
			shape.Color1 = info.Color1;
			// Color3 follows Color2, so the shape uses two distinct colors.
			shape.Color2 = shape.Color3 = info.Color2;

			if (!info.Bool1) {
				shape.shapeType = ShapeType.Stripes;
				shape.Angle = info.Int4;
			}

			Bitmap bitmap = shape.Apply(image);
			shape.Dispose();

			// The center is cleared before drawing, so transparent source pixels show the cleared
			// area instead of the pattern.
			MyImage.Clear(bitmap, new System.Drawing.Rectangle(info.Int1, info.Int2, srcImg.Width, srcImg.Height));
			Graphics graphics = Graphics.FromImage(bitmap);

			graphics.DrawImage(srcImg, info.Int1, info.Int2, srcImg.Width, srcImg.Height);
			graphics.Dispose();

			Utility.DisposeImage(ref image);

			return bitmap;
		}
	}
}
