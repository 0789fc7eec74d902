/*
 * Paints blood-like splatters over a copy of the image and returns the result of ApplyBrush on the
 * source and that copy. Apply makes two passes with one shared SplatterBrush. The first pass walks
 * a grid of size-by-size cells and may drop a splat in each cell. The second pass scatters a count
 * of splats, derived from the Count percentage and the image area, at random positions. Before
 * each draw, the brush's colors, hardness and bounds are reset.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// Int1 is the splat size in pixels and Int2 the Count percentage. Bool1 switches to random PMS
	/// colors, and Color1 is the default splat color.
	/// </summary>
	public class BloodSplatters : Filter {
		/// <summary>
		/// The brush is kept between Apply calls, so its color, hardness and bounds still hold
		/// whatever the last splat set. Apply resets each of these before it draws.
		/// </summary>
		private readonly SplatterBrush splatterBrush = new SplatterBrush(60, new Rectangle(0, 0, 1, 1), Color.Black, Color.White, true, HatchStyle.BackwardDiagonal, false, 0);

		public override void Init() {
			effectType = EffectType.BloodSplatters;

			info.Initialize(effectType, false, true, true, new IntParameter(LanguageItem.Size, 150, 30, 1000, LanguageItem.pixel, "px"), new IntParameter(LanguageItem.Count, 25, 0, 100, LanguageItem.Percentage, ""), new BoolParameter(LanguageItem.RandomColors, false, LanguageItem.UsesColorSpacePMS), null, new ColorParameter(Color.FromArgb(168, 0, 0), LanguageItem.BackColor), null);
		}

		public override void RandomValues() {
			// The splat size is drawn between 50 and 351, and the count between 10 and 41.
			info.Int1 = Utility.Rand(rand, 50, 351);
			info.Int2 = Utility.Rand(rand, 10, 41);
		}

		public override IFilter Clone() {
			return Clone(new BloodSplatters());
		}

		public override int GetParamCount() {
			return 20;
		}

		public override void SetParam(int index) {
			// Index 0 to 19 gives sizes 30 to 315 in steps of 15, with Count held at 25.
			info.Int1 = 30 + 15 * index;
			info.Int2 = 25;
		}

		public override string GetParamName(int language, int index) {
			SetParam(index);
			return info.TextInt12(language);
		}

		public BloodSplatters() {
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg) {
			var image = (Bitmap)srcImg.Clone();

			int size = info.Int1;
			int probability = info.Int2;
			int width = image.Width;
			int height = image.Height;

			// A cell is at least one whole size, so an image smaller than one splat still gets a
			// 1-by-1 grid.
			int columns = Math.Max(1, width / size);
			int rows = Math.Max(1, height / size);

			// This restores Color1, because the random-color branch leaves the brush on the last
			// random color.
			splatterBrush.SetColors(info.Color1, Color.White, true, HatchStyle.BackwardDiagonal);

			Graphics graphics = Graphics.FromImage(image);

			for (int i = 0; i < columns; i++)
				for (int j = 0; j < rows; j++)
					if (Utility.Rand(rand, 1 + probability / 10) != 0) {
						if (info.Bool1)
							splatterBrush.SetColors(ColorSpace.PMS.RandomColor(rand, false), Color.White, true, HatchStyle.BackwardDiagonal);

						// When Rand(5) returns 0 the splat is one and a half times larger (225 for
						// size 150), so it spills into the next cells.
						int splatSize = Utility.Rand(rand, 5) == 0 ? 3 * size / 2 : size;

						splatterBrush.Hardness = Utility.Rand(rand, 60);
						splatterBrush.FillSize = new Rectangle(i * size, j * size, splatSize, splatSize);

						splatterBrush.Draw(graphics);
					}

			// The count is probability × area / size² / 5. For a 1000×800 image with size 150 and
			// Count 25: 20,000,000 / 22,500 = 888, then / 5 = 177 splats.
			for (int i = probability * (width * height) / (size * size) / 5; i > 0; --i) {
				if (info.Bool1)
					splatterBrush.SetColors(ColorSpace.PMS.RandomColor(rand, false), Color.White, true, HatchStyle.BackwardDiagonal);

				int splatSize = Utility.Rand(rand, 5) == 0 ? 3 * size / 2 : size;

				splatterBrush.Hardness = Utility.Rand(rand, 30, 50);
				// The top-left corner is shifted back by half a size, so scattered splats can hang
				// over the top and left edges.
				splatterBrush.FillSize = new Rectangle(-size / 2 + Utility.Rand(rand, Math.Max(1, width)), -size / 2 + Utility.Rand(rand, Math.Max(1, height)), splatSize, splatSize);

				splatterBrush.Draw(graphics);
			}

			graphics.Dispose();

			return ApplyBrush(srcImg, image);
		}
	}
}
