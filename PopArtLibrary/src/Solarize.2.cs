using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// The Solarize filter is a clone of the Inversion filter, but inverts only the channel values within a range around the middle value.
	/// </summary>
	public class Solarize : Filter {
		public override void Init() {
			this.effectType = EffectType.SOLARIZE;
			info.Initialize(effectType, true, false, true,
				new IntParameter(LanguageItem.Threshold, 64, 0, 128, LanguageItem.ThresholdTip, ""));
		}
		public override IFilter Clone() { return base.Clone(new Solarize()); }
		public override int GetParamCount() { return 20; }
		public override void SetParam(int index) {
			// Presets run 14..128 in steps of 6; the last one (128) makes every value 0..255 fall
			// in range, giving a full inversion.
			info.Int1 = 14 + 6 * index;
		}
		public override string GetParamName(int language, int index) {
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		public Solarize() {
			Init();
		}
		/// <summary>
		/// Apply Solarize filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied Solarize effect.</param>
		/// <returns>Image with Solarize effect, that is generated with Bitmap source.</returns>
		// Solarize effect.
		public override unsafe Bitmap Apply(Bitmap srcImg) {
			int thresh = info.Int1;
			int imageWidth = srcImg.Width;
			int imageHeight = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();

			// lock source bitmap data - "write & read"
			BitmapData sourceData = Utility.LockBits(dstImg, imageWidth, imageHeight);
			
			// Skips the row padding, assuming 4 bytes per pixel.
			int offset = sourceData.Stride - imageWidth * 4;
			byte* p = (byte*)sourceData.Scan0.ToPointer();
			int y, x;
			// invert each channel value within the threshold range around 128
			for(y = 0; y < imageHeight; ++y) {
				for(x = 0; x < imageWidth; ++x, p += 4) {
					// Channels are tested separately, in memory order B, G, R, and alpha is left
					// alone. The range is inclusive: threshold 64 inverts 64..192.
					if(p[2] >= 128 - thresh && p[2] <= 128 + thresh) p[2] = (byte)(255 - p[2]);
					if(p[1] >= 128 - thresh && p[1] <= 128 + thresh) p[1] = (byte)(255 - p[1]);
					if(p[0] >= 128 - thresh && p[0] <= 128 + thresh) p[0] = (byte)(255 - p[0]);
				}
				p += offset;
			}
			// Unlocking bits
			Utility.UnlockBits(dstImg, sourceData);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
