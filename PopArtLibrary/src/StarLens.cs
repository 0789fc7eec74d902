/*
 * Adds star-shaped glints to the brightest parts of an image. A copy is cut down to its bright
 * pixels, with every other pixel made fully transparent. That mask is motion-blurred along one to
 * four directions at four decreasing lengths. The streaks are layered on a canvas, softened with a
 * Gaussian blur and drawn over a copy of the original before ApplyBrush. Strength, threshold,
 * rotation and ray count map onto blur length, lightness cutoff, base angle and number of
 * directions.
 */
using System; //Exception
using System.Drawing; //Bitmap, Color, StringFormat, Graphics
using System.Drawing.Imaging; //BitmapData, ImageLockMode, PixelFormat
using RenleZa; //IPopArtEffect...
using ColorSpace;

namespace PopArtLibrary
{
	public class StarLens : Filter
	{
		public override void Init()
		{
			effectType = EffectType.StarLens;

			info.Initialize(effectType, false, false, true,
			                new IntParameter[]
			                {
			                	new IntParameter(LanguageItem.Strength, 80, 0, 100, LanguageItem.Amount, ""),
			                	new IntParameter(LanguageItem.BrightnessThreshold, 12, 0, 20, LanguageItem.Slider, ""),
			                	new IntParameter(LanguageItem.Rotate, 45, 0, 90, LanguageItem.Angle, "")
			                },
			                null, null,
			                new ListParameter[]
			                {
			                	null,
			                	new ListParameter(LanguageItem.NumberOfStars, 1, LanguageItem.Rays, "", new string[] { "2", "4", "6", "8" })
			                });
		}
		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 50, 51);
			info.Int2 = Utility.Rand(rand, 10, 9);
		}

		public override IFilter Clone()
		{
			return Clone(new StarLens());
		}

		#region IPopArtEffect Members

		public override int GetParamCount()
		{
			return 8;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 80;
			info.Int2 = 12;
			// The 8 presets alternate angle 0 and 45 and step the ray option every two indices:
			// index 5 gives angle 45 and List2 = 2, the "6" entry.
			info.Int3 = (index % 2 == 0) ? 0 : 45;
			info.List2 = index / 2;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 3) + ", " + info.listPar[1].Text(language);
		}

		#endregion

		MotionBlur motionBlur = new MotionBlur();
		GaussianBlur gaussianBlur = new GaussianBlur(8);

		public StarLens()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			unsafe
			{
				int alpha = info.Int1;
				// The threshold slider 0..20 maps to a lightness cutoff of 0.90..1.00; the default
				// 12 gives 0.96.
				double thr = (900.0 + info.Int2 * 5.0) / 1000.0;
				int ang = info.Int3;
				int count = info.List2;

				// 1.extract bright areas:
				Bitmap srcImg2 = (Bitmap)srcImg.Clone();
				int width = srcImg.Width;
				int height = srcImg.Height;

				BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				int scanline = srcData.Stride - width * 4;
				byte* src = (byte*)srcData.Scan0.ToPointer();

				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x, src += 4)
					{
						RGB rgb = new RGB(src[2], src[1], src[0]);
						HSL hsl = new HSL();
						ColorSpaceConverter.RGB2HSL(rgb, hsl);
						// Pixels darker than the cutoff get alpha 0, so only bright spots survive
						// to be smeared; Format32bppArgb stores bytes as B, G, R, A.
						if (hsl.L < thr)
						{
							hsl.L = 1.0;
							ColorSpaceConverter.HSL2RGB(hsl, rgb);
							src[3] = 0;
							src[2] = rgb.Red;
							src[1] = rgb.Green;
							src[0] = rgb.Blue;
						}
					}
					src += scanline;
				}
				srcImg2.UnlockBits(srcData);


				// 2.figure convolutions according to settings:
				Bitmap dest = (Bitmap)srcImg.Clone();
				Graphics graphics = Graphics.FromImage(dest);

				// Pass i blurs with length alpha / mul[i], so the default strength 80 gives streak
				// lengths 80, 40, 20 and 10.
				int[] mul = { 1, 2, 4, 8 };

				Bitmap cnvl = MyImage.NewImage(srcImg);
				Graphics gConvol = Graphics.FromImage(cnvl);

				for (int i = 0; i < mul.Length; ++i)
				{
					Bitmap c1 = null, c2 = null, c3 = null, c4 = null;

					motionBlur.info.Int2 = alpha / mul[i];
					motionBlur.info.Int1 = ang;
					c1 = motionBlur.Apply(srcImg2);
					motionBlur.Apply(ref c1);

					// List2 values 0..3 select 1, 2, 3 or 4 blur directions, spaced 180 / n
					// degrees apart and starting at the rotation angle, matching the 2, 4, 6 and 8
					// ray labels.
					if (count == 0)
					{
					}
					else if (count == 1)
					{
						motionBlur.info.Int1 = ang + 90;
						c2 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c2);
					}
					else if (count == 2)
					{
						motionBlur.info.Int1 = ang + 60;
						c2 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c2);
						motionBlur.info.Int1 = ang + 120;
						c3 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c3);
					}
					else if (count == 3)
					{
						motionBlur.info.Int1 = ang + 45;
						c2 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c2);
						motionBlur.info.Int1 = ang + 90;
						c3 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c3);
						motionBlur.info.Int1 = ang + 135;
						c4 = motionBlur.Apply(srcImg2);
						motionBlur.Apply(ref c4);
					}

					// Pass i is drawn i + 1 times, so the shortest streaks (pass 3) are stacked
					// four times and the longest once, which makes the glint densest near the
					// light.
					for (int j = 0; j <= i; j++)
					{
						if (c1 != null) gConvol.DrawImage(c1, 0, 0);
						if (c2 != null) gConvol.DrawImage(c2, 0, 0);
						if (c3 != null) gConvol.DrawImage(c3, 0, 0);
						if (c4 != null) gConvol.DrawImage(c4, 0, 0);
					}
					// Temporaries are released after each pass; c2..c4 stay null when the ray
					// count does not use them.
					Utility.DisposeImage(ref c1);
					Utility.DisposeImage(ref c2);
					Utility.DisposeImage(ref c3);
					Utility.DisposeImage(ref c4);
				}
				Utility.DisposeImage(ref srcImg2);
				gConvol.Dispose();
				gConvol = null;

				//blur a little:
				gaussianBlur.Apply(ref cnvl);

				//add them to original:
				graphics.DrawImage(cnvl, 0, 0);
				Utility.DisposeImage(ref cnvl);

				graphics.Dispose();
				graphics = null;

				return ApplyBrush(srcImg, dest);
			}
		}
	}
}
