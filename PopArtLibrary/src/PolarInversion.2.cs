/*
 * Remaps each pixel around the image center by polar inversion, blended with the identity map by
 * Amount. Each output pixel averages ten subpixel samples, and each sample is read bilinearly from
 * the source, wrapping around the edges. The first loop builds the fixed subpixel offsets. The
 * main loop writes red, green and blue into a clone of the source and keeps that clone's alpha.
 * Finally, the center pixel is patched and ApplyBrush is given the source and the result.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary {
	public unsafe class PolarInversion : Filter {
		public override void Init() {
			effectType = EffectType.PolarInversion;

			info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Amount, 100, -200, 200, LanguageItem.Percent, ""));
		}

		public override IFilter Clone() {
			return Clone(new PolarInversion());
		}

		public override int GetParamCount() {
			return 40;
		}

		public override int GetParamMainIndex() {
			// Index 30 maps to -200 + 300 = 100, the default amount.
			return 30;
		}

		public override void SetParam(int index) {
			// Index 0 to 39 gives amounts -200 to 190 in steps of 10.
			info.Int1 = -200 + 10 * index;
		}

		public override string GetParamName(int language, int index) {
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public PolarInversion() {
			Init();
		}

		public PolarInversion(int amount) {
			Init();
			info.Int1 = amount;
		}

		public override Bitmap Apply(Bitmap srcImg) {
			int width = srcImg.Width;
			int height = srcImg.Height;
			float cx = width / 2f;
			float cy = height / 2f;
			// R² is taken from the largest circle centered in the image. At amount 1, points on
			// that circle stay in place.
			float radiusSquared = System.Math.Min(cx, cy) * System.Math.Min(cx, cy);
			float amount = info.Int1 / 100f;
			int coordinatesSize = 3;
			// Ten samples are taken per output pixel, spread over a 3-column pattern.
			int coordinatesCount = coordinatesSize * coordinatesSize + 1;
			var offsetMap = new PointF[coordinatesCount];

			for (int k = 0; k < coordinatesCount; k++) {
				// The offsets are k / 10 in y and the fractional part of 3k / 10 in x. For
				// example, k = 4 gives position 1.2, which is the offset (0.2, 0.4).
				double position = k * coordinatesSize / (double)coordinatesCount;
				double offsetY = k / (double)coordinatesCount;

				double offsetX = position - (int)position;

				offsetMap[k] = new PointF((float)offsetX, (float)offsetY);
			}

			var bitmap = (Bitmap)srcImg.Clone();
			BitmapData dstBitmapData = Utility.LockBits(bitmap, width, height);
			BitmapData srcBitmapData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

			int offset = srcBitmapData.Stride - width * 4;
			var src = (byte*)srcBitmapData.Scan0.ToPointer();
			var dst = (byte*)dstBitmapData.Scan0.ToPointer();

			for (int i = 0; i < height; i++) {
				float testY = i - cy;

				for (int j = 0; j < width; j++) {
					float red = 0f;
					float green = 0f;
					float blue = 0f;
					float dx = j - cx;

					foreach (PointF poff in offsetMap) {
						float testX = dx + poff.X;
						float ty = testY - poff.Y;
						// The scale is (1 - a) + a × R² / d², where a is Amount / 100 and d is the
						// sample's distance from the center. At a = 1, a point at distance d moves
						// to distance R² / d. At a = 0, scale is 1 and nothing moves. At a = -1,
						// scale is 2 - R² / d².
						float scale = 1f * (1f - amount) + radiusSquared / (testX * testX + ty * ty) * amount;

						// Coordinates are wrapped with modulo, and negative results are folded
						// back by adding the size, so mapped points outside the image tile around.
						int x = (int)(testX * scale + cx) % width;
						int y = (int)(ty * scale + cy) % height;

						if (x < 0) x = width + x;

						if (y < 0) y = height + y;

						// The bilinear fractions come from the unwrapped position, while x and y
						// index the wrapped pixel.
						float fx = testX * scale + cx - (float)System.Math.Floor(testX * scale + cx);
						float fy = ty * scale + cy - (float)System.Math.Floor(ty * scale + cy);

						float gx = 1f - fx;
						float gy = 1f - fy;

						byte* pixel = src + srcBitmapData.Stride * y + 4 * x;
						float r = gx * gy * pixel[2];
						float g = gx * gy * pixel[1];
						float b = gx * gy * *pixel;
						float weight = gx * gy;

						// At the right or bottom edge the missing neighbors are left out, and
						// dividing by weight below rescales the remaining weights so they sum to
						// 1.
						if (x < width - 1) {
							pixel = src + srcBitmapData.Stride * y + 4 * x + 4;
							r += fx * gy * pixel[2];
							g += fx * gy * pixel[1];
							b += fx * gy * *pixel;
							weight += fx * gy;
						}

						if (y < height - 1) {
							pixel = src + srcBitmapData.Stride * (y + 1) + 4 * x;
							r += gx * fy * pixel[2];
							g += gx * fy * pixel[1];
							b += gx * fy * *pixel;
							weight += gx * fy;
						}

						if (x < width - 1 && y < height - 1) {
							pixel = src + srcBitmapData.Stride * (y + 1) + 4 * x + 4;
							r += fx * fy * pixel[2];
							g += fx * fy * pixel[1];
							b += fx * fy * *pixel;
							weight += fx * fy;
						}

						red += r / weight;
						green += g / weight;
						blue += b / weight;
					}

					// The ten samples are averaged for each channel.
					dst[2] = (byte)(red / coordinatesCount);
					dst[1] = (byte)(green / coordinatesCount);
					*dst = (byte)(blue / coordinatesCount);

					dst += 4;
				}

				dst += offset;
			}

			Utility.UnlockBits(bitmap, dstBitmapData);
			Utility.UnlockBits(srcImg, srcBitmapData);

			// At the exact center of an even-sized image, the first sample has both distances at
			// 0, so the scale divides by zero. The center pixel is overwritten with its left
			// neighbor.
			Utility.SetPixel(bitmap, bitmap.Width / 2, bitmap.Height / 2, Utility.GetPixel(bitmap, bitmap.Width / 2 - 1, bitmap.Height / 2));

			return ApplyBrush(srcImg, bitmap);
		}
	}
}
