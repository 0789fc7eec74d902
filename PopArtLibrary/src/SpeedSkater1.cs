/*
 * Builds a pop-art effect on a canvas larger than the source image. It first paints a backdrop of
 * two skewed quadrilaterals and a band rotated by -12 degrees, then trims white side margins. Next
 * it places the threshold image at an offset on a white copy of the canvas. It then walks both
 * bitmaps pixel by pixel and blends Color3 or Color5 into backdrop pixels. The choice depends on
 * the threshold pixel's level against Int1 and on the backdrop pixel's own color range. When
 * layers are exported outside preview, the blended canvas becomes a layer and null is returned;
 * otherwise the canvas itself is returned.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
	public class SpeedSkater1 : VectorThreshold
	{
		public override IFilter Clone()
		{
			return base.Clone(new SpeedSkater1());
		}

		/// <summary>
		/// Twenty presets, matching the index range used by SetParam.
		/// </summary>
		public override int GetParamCount() { return 20; }

		public override void SetParam(int index)
		{
			// Maps a preset index to a threshold level: index 0 gives 50 and index 19 gives 145,
			// so index 3 gives 65.
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			// Writes the preset into info.Int1 as a side effect, so that TextInt1 can format the
			// value.
			SetParam(index);
			return info.TextInt1(language,1);
		}

		public SpeedSkater1()
			: base(EffectType.SpeedSkater1)
		{
			this.effectType = EffectType.SpeedSkater1;
			hasColorPalette = true;
			// Runs after the base constructor so that these defaults replace whatever the base
			// set.
			InitParams();
		}

		public override void Init()
		{
			base.Init();
			// base.Init resets the shared info, so the effect-specific defaults have to be applied
			// again.
			InitParams();
		}

		private void InitParams()
		{
			info.Color1 = Color.Black;
			vectorize.TransparentBackground = false;
			info.boolPar[2] = new BoolParameter(LanguageItem.Foreground, false, LanguageItem.Invert);
			info.colorPar[1] = new ColorParameter(Color.FromArgb(24, 14, 40), LanguageItem.DarkestColors);
			info.colorPar[2] = new ColorParameter(Color.FromArgb(240, 90, 66), LanguageItem.LightestColors);
			info.colorPar[3] = new ColorParameter(Color.FromArgb(0, 40, 160), LanguageItem.MediumColor);
			info.colorPar[4] = new ColorParameter(Color.FromArgb(255, 228, 64), LanguageItem.LightColor);
		}

		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();

			int w = srcImg.Width, h = srcImg.Height;
			// Side margin w1 and vertical margin w2 scale with width: for w=430 this gives w1=20
			// and w2=50.
			int w1 = (int)(w * 10f / 215f);
			int w2 = (int)(w * 30f / 255f);
			int w3 = w2;

			// Canvas grows by w1 on each side and by w2/2 + w3/2 in height: a 430x300 source gives
			// 470x350.
			Bitmap bgBmp = MyImage.NewImage(srcImg, w + w1 + w1, h + w2 / 2 + w3 / 2, Color.White);

			using (Graphics g = Graphics.FromImage(bgBmp))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				Point[] pts = new Point[4];
				// First quadrilateral, filled with Color5, slants its top edge down to the right
				// and its bottom edge up.
				pts[0] = new Point(w2, w2 / 2);
				pts[1] = new Point(bgBmp.Width - w1, w2);
				pts[2] = new Point(bgBmp.Width - w1, bgBmp.Height - w3 / 2 - w1);
				pts[3] = new Point(2 * w1, bgBmp.Height - w3 + w1);

				using (SolidBrush sb = new SolidBrush(Color.White))
				{
					sb.Color = info.Color5;
					g.FillPolygon(sb, pts);

					// Second quadrilateral is laid over the first in Color4 at alpha 200, so the
					// first still shows through.
					pts[0] = new Point(w1, w2);
					pts[1] = new Point(bgBmp.Width - w1, w2 / 2);
					pts[2] = new Point(bgBmp.Width - w1, bgBmp.Height - w3 - w2 / 2);
					pts[3] = new Point(w1, bgBmp.Height - w3);
					sb.Color = Color.FromArgb(200, info.Color4.R, info.Color4.G, info.Color4.B);
					g.FillPolygon(sb, pts);

					// The point lies 2/5 of the way along the first polygon's bottom edge, from
					// its bottom-left corner toward its bottom-right corner.
					pts[3] = new Point(2 * w1 + (bgBmp.Width - w1 - 2 * w1) * 2 / 5,
						bgBmp.Height - w3 + w1 + (bgBmp.Height - w3 / 2 - w1 - (bgBmp.Height - w3 + w1)) * 2 / 5);
					g.TranslateTransform(pts[3].X, pts[3].Y);
					g.RotateTransform(-12f);
					sb.Color = info.Color2;
					// With the origin moved and rotated, this fills a band 2/3 of the canvas tall
					// above the anchor point and tilts it by 12 degrees.
					g.FillRectangle(sb, 0, -bgBmp.Height * 2 / 3, bgBmp.Width, bgBmp.Height * 2 / 3);
				}
				// Reset so that the margin strips below are drawn axis-aligned.
				g.ResetTransform();

				g.SmoothingMode = SmoothingMode.None;
				// Hard-edged white strips, one pixel wider than w1, clear anything the backdrop
				// shapes put into the side margins.
				g.FillRectangle(Brushes.White, 0, 0, w1 + 1, bgBmp.Height);
				g.FillRectangle(Brushes.White, bgBmp.Width - w1, 0, w1 + 1, bgBmp.Height);
			}


			// The threshold image sits at (w1, w2/2), which is the same offset the canvas added
			// around the source.
			Bitmap finalImg = MyImage.NewImage(bgBmp, Color.White);
			using (Graphics g = Graphics.FromImage(finalImg))
			{
				g.DrawImage(thresholdImg, new Rectangle(w1, w2 / 2, w, h),
					0, 0, w, h, GraphicsUnit.Pixel);
			}

			if (exportLayers && !isPreview)
			{
				// Cloned before the pixel loop, so the exported background holds the backdrop
				// without the blended colors.
				bgImg = (Bitmap)bgBmp.Clone();
			}

			// The threshold was drawn offset inside the canvas, so the whole canvas is processed.
			w = bgBmp.Width;
			h = bgBmp.Height;
			// bgBmp is locked for writing, and finalImg is locked read-only as 32bpp ARGB so that
			// each pixel is 4 bytes.
			BitmapData data1 = Utility.LockBits(bgBmp, w, h);
			BitmapData data2 = Utility.LockBits(finalImg, w, h, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Padding at the end of each row; the same value advances both pointers.
			int resultOffset = data2.Stride - w * 4;

			unsafe
			{
				byte* result = (byte*)data2.Scan0.ToPointer();
				byte* data = (byte*)data1.Scan0.ToPointer();

				for (int y = 0; y < h; y++)
				{
					for (int x = 0; x < w; x++, result += 4, data += 4)
					{
						// Bytes are in BGRA order, so r is the threshold pixel's green channel and
						// ai is its complement.
						int r = result[1];
						int ai = 255 - r;
						bool drawed = false;

						// First branch: the level is at or above Int1, or at or below it when
						// Bool3 is set.
						if ((!info.Bool3 && r >= info.Int1) || (info.Bool3 && r <= info.Int1))
						{
							// Only backdrop pixels outside the range R>=55, G>=80, B<=139 qualify,
							// and of those only darker ones with R and G at most 128 and B at most
							// 138 get Color3.
							if (!(data[2] >= 55 && data[1] >= 80 && data[0] <= 139))
							{
								if (data[2] <= 128 && data[1] <= 128 && data[0] <= 138)
								{
									if (info.Bool3)
									{
										//foreground
										data[2] = (byte)((r * data[2] + ai * info.Color3.R) / 255);
										data[1] = (byte)((r * data[1] + ai * info.Color3.G) / 255);
										data[0] = (byte)((r * data[0] + ai * info.Color3.B) / 255);
									}
									else
									{
										//background
										data[2] = (byte)((ai * data[2] + r * info.Color3.R) / 255);
										data[1] = (byte)((ai * data[1] + r * info.Color3.G) / 255);
										data[0] = (byte)((ai * data[0] + r * info.Color3.B) / 255);
									}
									// Marks the pixel done; a level exactly equal to Int1 passes
									// both threshold tests, so the first branch wins.
									drawed = true;
								}
							}
						}

						if (!drawed && ((info.Bool3 && r >= info.Int1) || (!info.Bool3 && r <= info.Int1)))
						{
							// Pixels in the range R>=55, G>=80, B<=139 get Color5 with the weights
							// swapped. For example, with Bool3 clear and r=0 the pixel becomes
							// pure Color5, while r at Int1 keeps mostly the backdrop.
							if (data[2] >= 55 && data[1] >= 80 && data[0] <= 139)
							{								
								if (info.Bool3)
								{
									//foreground
									data[2] = (byte)((ai * data[2] + r * info.Color5.R) / 255);
									data[1] = (byte)((ai * data[1] + r * info.Color5.G) / 255);
									data[0] = (byte)((ai * data[0] + r * info.Color5.B) / 255);
								}
								else
								{
									//background
									data[2] = (byte)((r * data[2] + ai * info.Color5.R) / 255);
									data[1] = (byte)((r * data[1] + ai * info.Color5.G) / 255);
									data[0] = (byte)((r * data[0] + ai * info.Color5.B) / 255);
								}
							}
						}
					}
					result += resultOffset;
					data += resultOffset;
				}
			}

			Utility.UnlockBits(bgBmp, data1);
			Utility.UnlockBits(finalImg, data2);
			// Only the threshold copy is freed; bgBmp is handed to the layer list or returned.
			Utility.DisposeImage(ref finalImg);

			if (exportLayers && !isPreview)
			{
				// The layer gets full opacity and the method returns null, so the caller must read
				// layerInfo.
				layerInfo.Add(new LayerInfo(bgBmp,
										   LP.Text(language,LanguageItem.Bitmap), 100));
				return null;
			}
			else
			{
				return bgBmp;
			}
		}
	}
}
