/*
 * Builds a kaleidoscope from a random shape rather than from the source pixels. MCShape paints
 * onto a white canvas, and KaleidoscopePattern then mirrors it using Int1 and Bool1. Outside
 * preview, the work runs at double size when the doubled canvas holds fewer than 100,000,000
 * pixels, and is then scaled back down with bicubic filtering. The source supplies only the size
 * and the input to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// This class Kaleidoscope applies a pie-cut around the center image.
	/// </summary>
	public class RandomKaleidoscope : Filter {
		public override void Init() {
			this.effectType = EffectType.RANDOMKALEIDOSCOPE;
			info.Initialize(effectType, false, true, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Vertices, 2, 1, 10, LanguageItem.VerticesTip, "") },
				new BoolParameter[] {
					new BoolParameter(LanguageItem.Sides, true, LanguageItem.Interpolate) },
				null,
				new ListParameter[] {
					null,
					new ListParameter(LanguageItem.ChooseCenter, 7, 0, 8, LanguageItem.ChooseCenterTip, "") });
		}
		public override void RandomValues() {
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 2, 2);
			mcShape.RandomValues(true);
			mcShape.Background = true;
			kaleidoscopePattern.RandomValues();
		}
		public override IFilter Clone() { return base.Clone(new RandomKaleidoscope()); }
		public override int GetParamCount() { return 36; }
		/// <summary>
		/// Each preset first randomizes everything and then fixes the pattern. Indexes below 18 use
		/// 2 with Bool1 on, the rest use 3 with Bool1 off, and List1 cycles from 0 to 8, so index
		/// 20 gives 3, off, 2.
		/// </summary>
		public override void SetParam(int index) {
			RandomValues();
			if(index < 18) {
				info.Int1 = 2; info.Bool1 = true; info.List1 = index % 9;
			} else {
				info.Int1 = 3; info.Bool1 = false; info.List1 = index % 9;
			}
		}
		public override string GetParamName(int language, int index) {
			return info.TextInt1Bool1(language, 1, 1);
		}

		private MCShape mcShape = new MCShape();
		private KaleidoscopePattern kaleidoscopePattern = new KaleidoscopePattern();
		public RandomKaleidoscope() {
			Init();
		}
		// The kaleidscope effect.

		/// <summary>
		/// Apply RandomKaleidoscope filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied RandomKaleidoscope effect.</param>
		/// <returns>Image with RandomKaleidoscope effect, that is generated with Bitmap source.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			Bitmap temp;
			bool _doubled = false;
			// 4 × width × height is the pixel count at double size. A 4000 by 3000 image gives
			// 48,000,000 and is doubled; a 6000 by 5000 image gives 120,000,000 and is not.
			if(isPreview == false && (4 * srcImg.Width * srcImg.Height < 100000000)) {
				temp = MyImage.NewImage(srcImg, 2 * srcImg.Width, 2 * srcImg.Height, Color.White);
				_doubled = true;
			} else {
				temp = MyImage.NewImage(srcImg, Color.White);
			}
			// List2 indexes SHAPE_TYPE, and Init limits it to 0 to 8.
			mcShape.Type = mcShape.SHAPE_TYPE[info.List2];
			mcShape.Apply(ref temp);
			kaleidoscopePattern.info.Int2 = info.Int1;
			kaleidoscopePattern.info.Bool2 = info.Bool1;
			kaleidoscopePattern.Apply(ref temp);
			if(_doubled) {
				// This shrinks the doubled canvas back to the source size.
				Bitmap resized = (new Resize(temp.Width / 2, temp.Height / 2, InterpolationMode.Bicubic)).Apply(temp);
				Utility.DisposeImage(ref temp);
				temp = resized;
			}
			return ApplyBrush(srcImg, temp);
		}
	}
}
