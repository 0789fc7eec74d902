/*
 * Rebuilds the image as square tiles. The source pixel at each tile's top-left corner sets the
 * tile's color, optionally jittered at random. Each tile gets three darker nested outlines and
 * three lighter lines along its left and bottom edges so it looks raised. Samples with alpha below
 * 16 leave their tile undrawn. A nonzero gap first clears the canvas to the background color and
 * shrinks every tile by that amount.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// MosaicTiles is a Filter to fix an image like a Mosaic-styled image, where bricks have Mosaic patterns on them.
	/// </summary>
	public class MosaicTiles : Filter {

		public override void Init() {
			this.effectType = EffectType.MOSAIC_TILES;
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.TileSize, 20, 5, 100, LanguageItem.TileSizeTip, "px"),
				new IntParameter(LanguageItem.ColorVariation, 0, 0, 100, LanguageItem.ColorVariationTip, "%"),
				new IntParameter(LanguageItem.TileGap, 0, 0, 200, LanguageItem.TileGapTip, "px"),
				null, null, null, null, null,
				new ColorParameter(LanguageItem.BackgroundColor, Color.LightGray, LanguageItem.BackgroundColorTip),
				null, null, null, null);
		}
		public override void RandomValues() {
			info.Int1 = Utility.Rand(rand, 5, 96);
			info.Int2 = Utility.Rand(rand, 2) == 0 ? 0 : Utility.Rand(rand, 256); // Quite high or zero
			// Most random setups have no gap; the rest get a small one.
			info.Int3 = Utility.Rand(rand, 100) < 25 ? Utility.Rand(rand, 5) : 0;
			info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
		}
		public override IFilter Clone() { return base.Clone(new MosaicTiles()); }
		
		public override int GetParamCount() {
			return 20;
		}
		public override void SetParam(int index) {
			// Twenty presets: tile sizes 5 to 24, with variation 20 and no gap.
			info.Int1 = 5 + index; info.Int2 = 20; info.Int3 = 0;
		}
		public override string GetParamName(int language, int index) {
			// Naming a preset also applies it to this filter.
			SetParam(index);
			return info.TextInt12(language);
		}

		public MosaicTiles() {
			Init();
		}
		/// <summary>
		/// Apply MosaicTiles filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied MosaicTiles effect.</param>
		/// <returns>Image with MosaicTiles effect, that is generated with Bitmap source.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap dstImg = MyImage.NewImage(srcImg);

			int brickSize = info.Int1;
			int xBrickSize = brickSize;
			int yBrickSize = xBrickSize;

			// The loops run one past these counts so that partly covered tiles at the right and
			// bottom edges are drawn too. For example, width 105 with size 20 gives 5, and the
			// sixth column at x 100 is clipped.
			int xBrickNumber = width/xBrickSize;
			int yBrickNumber = height/yBrickSize;

			Graphics g = Graphics.FromImage(dstImg);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

			// Without a gap, the tiles and their outlines cover the whole grid.
			if(info.Int3 != 0) g.Clear(info.Color1);
			SolidBrush brush = new SolidBrush(info.Color1);
			Pen pen = new Pen(Color.Black, 1);
			int i, j, wBrick, hBrick, alpha;
			int intensity = 10;
			int shift = info.Int3;
			int colorShift = info.Int2;
			for(i=0; i<xBrickNumber+1; ++i)
				for(j=0; j<yBrickNumber+1; ++j) {
					Color col = Utility.GetPixel(srcImg, i * xBrickSize, j * yBrickSize);
					if(col.A >= 16) {
						// Each channel gets its own random offset around the sampled value, spread
						// by colorShift, and is clamped to 0..255. The three-argument FromArgb
						// makes every tile fully opaque.
						brush.Color = Color.FromArgb(Utility.ClampToByte(col.R - colorShift + Utility.Rand(rand, 2 * colorShift + 1)), Utility.ClampToByte(col.G - colorShift + Utility.Rand(rand, 2 * colorShift + 1)), Utility.ClampToByte(col.B - colorShift + Utility.Rand(rand, 2 * colorShift + 1)));
						// With size 20 and gap 3, the fill spans x + 3 to x + 18 and the outline
						// reaches x + 19. The next tile starts at x + 23, leaving a 3-pixel strip
						// of background.
						wBrick = xBrickSize - shift - 1; hBrick = yBrickSize - shift - 1;
						g.FillRectangle(brush, i * xBrickSize + shift, j * yBrickSize + shift, wBrick, hBrick);
						// The outlines darken by 30, 20 and 10, each inset one pixel further than
						// the last.
						alpha = 3 * intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - alpha), Utility.ClampToByte(brush.Color.G - alpha), Utility.ClampToByte(brush.Color.B - alpha));
						g.DrawRectangle(pen, i * xBrickSize + shift, j * yBrickSize + shift, wBrick, hBrick);
						alpha = 2 * intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - alpha), Utility.ClampToByte(brush.Color.G - alpha), Utility.ClampToByte(brush.Color.B - alpha));
						g.DrawRectangle(pen, i * xBrickSize + shift + 1, j * yBrickSize + shift + 1, wBrick - 2, hBrick - 2);
						alpha = intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - alpha), Utility.ClampToByte(brush.Color.G - alpha), Utility.ClampToByte(brush.Color.B - alpha));
						g.DrawRectangle(pen, i * xBrickSize + shift + 2, j * yBrickSize + shift + 2, wBrick - 4, hBrick - 4);

						// The highlights lighten by 30, 20 and 10 and are drawn after the
						// outlines, so they overwrite the left and bottom sides of those outlines.
						alpha = 3 * intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + alpha), Utility.ClampToByte(brush.Color.G + alpha), Utility.ClampToByte(brush.Color.B + alpha));
						g.DrawLine(pen, i * xBrickSize + shift, j * yBrickSize + shift, i * xBrickSize + shift, j * yBrickSize + shift + hBrick);
						g.DrawLine(pen, i * xBrickSize + shift, j * yBrickSize + shift + hBrick, i * xBrickSize + shift + wBrick, j * yBrickSize + shift + hBrick);
						alpha = 2 * intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + alpha), Utility.ClampToByte(brush.Color.G + alpha), Utility.ClampToByte(brush.Color.B + alpha));
						g.DrawLine(pen, i * xBrickSize + shift + 1, j * yBrickSize + shift + 1, i * xBrickSize + shift + 1, j * yBrickSize + shift + hBrick - 1);
						g.DrawLine(pen, i * xBrickSize + shift + 1, j * yBrickSize + shift + hBrick - 1, i * xBrickSize + shift + wBrick - 1, j * yBrickSize + shift + hBrick - 1);
						alpha = intensity;
						pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + alpha), Utility.ClampToByte(brush.Color.G + alpha), Utility.ClampToByte(brush.Color.B + alpha));
						g.DrawLine(pen, i * xBrickSize + shift + 2, j * yBrickSize + shift + 2, i * xBrickSize + shift + 2, j * yBrickSize + shift + hBrick - 2);
						g.DrawLine(pen, i * xBrickSize + shift + 2, j * yBrickSize + shift + hBrick - 2, i * xBrickSize + shift + wBrick - 2, j * yBrickSize + shift + hBrick - 2);
					}
				}
			g.Dispose(); g = null;
			brush.Dispose(); brush = null;
			pen.Dispose(); pen = null;
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
