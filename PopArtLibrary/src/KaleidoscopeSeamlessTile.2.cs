/*
 * Turns the image into a seamless tile. One of two kaleidoscope helpers, held as fields and
 * reconfigured on every call, produces a tile, and five copies of it are laid onto a canvas one
 * and a half tiles wide. Bool2 picks the double kaleidoscope; otherwise the 60-degree one is used,
 * and both receive Int1 and Bool1. The composite then goes through ApplyBrush with the source.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// The KaleidoscopeSeamlessTile applies a pie-cut around the center image, and another kaleidoscope on the resulting image.
	/// </summary>
	public class KaleidoscopeSeamlessTile : Filter {
		public override void Init() {
			this.effectType = EffectType.KALEIDOSCOPE_SEAMLESSTILE;
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.KaleidoscopeOffset, 50, 0, 100, LanguageItem.KaleidoscopeOffsetTip, "%"),
				null, null, null,
				new BoolParameter(LanguageItem.Hexagon, false, LanguageItem.HexagonTip),
				new BoolParameter(LanguageItem.Sides, false, LanguageItem.Interpolate),
				null, null, null, null, null, null, null);
		}
		public override IFilter Clone() { return base.Clone(new KaleidoscopeSeamlessTile()); }
		public override int GetParamCount() { return 40; }
		/// <summary>
		/// Forty presets: offsets 0 to 95 in steps of 5, first with Bool1 off and then with it on.
		/// Index 23 gives offset 15 with Bool1 on.
		/// </summary>
		public override void SetParam(int index) {
			if(index < 20) {
				info.Int1 = 5 * index; info.Bool1 = false;
			} else {
				info.Int1 = 5 * (index - 20); info.Bool1 = true;
			}
		}
		public override string GetParamName(int language, int index) {
			// Naming a preset also applies it to this filter.
			SetParam(index);
			return info.TextInt1Bool1(language, 1, 1);
		}

		private Kaleidoscope60 kaleidoscope60 = new Kaleidoscope60();
		private KaleidoscopeDouble kaleidoscopeDouble = new KaleidoscopeDouble();
		public KaleidoscopeSeamlessTile() {
			Init();
		}
		/// <summary>
		/// Apply KaleidoscopeSeamlessTile filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied KaleidoscopeSeamlessTile effect.</param>
		/// <returns>Image with KaleidoscopeSeamlessTile effect, that is generated with Bitmap source.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			Bitmap temp;
			if(info.Bool2) { // Rectangle
				kaleidoscopeDouble.info.Int1 = info.Int1; kaleidoscopeDouble.info.Int2 = info.Int1;
				kaleidoscopeDouble.info.Bool1 = info.Bool1; kaleidoscopeDouble.info.Bool2 = false; kaleidoscopeDouble.info.Bool3 = true;
				temp = kaleidoscopeDouble.ApplySeamlessTile(srcImg);
			} else { // Hexagon
				kaleidoscope60.info.Int1 = info.Int1;
				kaleidoscope60.info.Bool1 = info.Bool1; kaleidoscope60.info.Bool2 = false; kaleidoscope60.info.Bool3 = true;
				temp = kaleidoscope60.ApplySeamlessTile(srcImg);
			}
			// Two pixels are trimmed from each tile dimension, never going below 1. A 202 by 102
			// tile gives w2 200 and h2 100, so the canvas is 300 by 100, filled with the tile's
			// color at (50, 25).
			int w2 = Math.Max(1, temp.Width - 2), h2 = Math.Max(1, temp.Height - 2);
			Bitmap dstImg = MyImage.NewImage(srcImg, w2 + w2 / 2, h2, temp.GetPixel(w2/4, h2/4));
			Graphics g = Graphics.FromImage(dstImg);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			// The first four copies, offset by half a tile, fill the corners. With w2 200, the
			// last copy at x 50 covers 50 to 250 on top of them.
			g.DrawImage(temp, -w2 / 2, -h2 / 2);
			g.DrawImage(temp, w2, -h2 / 2);
			g.DrawImage(temp, -w2 / 2, h2 / 2);
			g.DrawImage(temp, w2, h2 / 2);
			g.DrawImage(temp, w2 / 4, 0);
			g.Dispose(); g = null;
			Utility.DisposeImage(ref temp);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
