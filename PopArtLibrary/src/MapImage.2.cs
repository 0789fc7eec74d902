/*
 * Maps an image onto a shaded 3D-looking shape (sphere, cylinder, cone, cube, sphere-in-cube,
 * prism or pyramid) and returns a new bitmap sized to that shape. Apply(srcImg) picks the shape
 * from effectType, or from the info settings when isOnline, then calls Apply(srcImg, type), which
 * dispatches to one shape method. Each shape method crops the source with GetImg and locks both
 * bitmaps as 32bpp ARGB. It then walks every destination pixel, maps it back to a source position
 * for ClampBilinear, and scales RGB by a light factor and alpha near the outline. The et array is
 * shared state: its order fixes the index used by SetParam, GetParamName and the online list value
 * info.List1.
 */
namespace PopArtLibrary
{
	public class MapImage : RenleZa.Filter
	{
		/// <summary>
		/// The 18 shapes in parameter order; index i here is the value SetParam, GetParamName and
		/// info.List1 refer to, and GetParamCount returns its length.
		/// </summary>
		EffectType[] et = new EffectType[18] { EffectType.Map_sphere, EffectType.Map_cylinder, EffectType.Map_cylinder2, EffectType.Map_cone, EffectType.Map_cone2, EffectType.Map_cube, EffectType.Map_cube2, EffectType.Map_cube3, EffectType.Map_cube4,
			EffectType.Map_spherecube, EffectType.Map_spherecube2, EffectType.Map_spherecube3, EffectType.Map_spherecube4, EffectType.Map_Prism, EffectType.Map_Prism2, EffectType.Map_Prism3, EffectType.Map_Prism4, EffectType.Map_pyramid };
		/// <summary>
		/// When true, ApplyCylinder fills its top ellipse with the cropped source's pixel at (0,0);
		/// when false it uses info.Color1.
		/// </summary>
		bool autoCylinderColor = true;
		/// <summary>
		/// Read only by ApplySphere: when false (and waterDrop is false) the sphere's light factor
		/// is pulled halfway toward 1, flattening the shading.
		/// </summary>
		bool shadow = true;

		/// <summary>
		/// Checked before shadow in ApplySphere and pulls the light factor three quarters of the
		/// way toward 1.
		/// </summary>
		bool waterDrop = false;
		/// <summary>
		/// GetImg shifts its crop by width * xOffset / max pixels (and height * yOffset / max),
		/// wrapping the image around; with xOffset 9, max 36 and width 360 the shift is 90 pixels.
		/// </summary>
		int xOffset = 0;
		int yOffset = 0;
		int max = 36;

		public override void Init()
		{
			// Init must run before a constructor assigns effectType, because it overwrites
			// effectType with MapImage, which Apply(srcImg, type) treats as the horizontal
			// cylinder.
			effectType = EffectType.MapImage;
			autoCylinderColor = true;

			// Only online filters register UI parameters; Apply later reads info.Bool1,
			// info.Bool2, info.Color1 and info.List1, and the list is built from et with initial
			// value 1.
			if (isOnline)
				info.Initialize(effectType, false, true, true, null,
					new RenleZa.BoolParameter[] { new RenleZa.BoolParameter(LanguageItem.Effect, true, LanguageItem.ApplyShadow), new RenleZa.BoolParameter(LanguageItem.KeepLargeView, false, LanguageItem.KeepLargeView_tip) },
					new RenleZa.ColorParameter[] { new RenleZa.ColorParameter(LanguageItem.BackgroundColor, System.Drawing.Color.White, LanguageItem.SetBkColor) },
					new RenleZa.ListParameter[] { new RenleZa.ListParameter(LanguageItem.Effect, 1, LanguageItem.ToolTipEffectType, "", et) });
		}
		public override RenleZa.IFilter Clone()
		{
			// Only effectType is carried over; shadow, waterDrop, the offsets, max and
			// autoCylinderColor return to their initial values in the copy.
			return new MapImage(effectType);
		}

		#region Parameters

		/// <summary>
		/// Get the number of parameters in this filter.
		/// </summary>
		/// <returns>Returns number of parameters.</returns>
		public override int GetParamCount()
		{
			return et.Length;
		}
		/// <summary>
		/// Set parameter by index.
		/// </summary>
		/// <param name="index">Parameter index.</param>		
		public override void SetParam(int index)
		{
			// No range check: an index outside 0..17 throws IndexOutOfRangeException.
			effectType = et[index];
		}

		/// <summary>
		/// Get parameter name by index.
		/// </summary>
		/// <param name="language">Language to use.</param>
		/// <param name="index">Parameter index.</param>
		/// <returns>Returns the name of parameter.</returns>
		public override string GetParamName(int language, int index)
		{
			// Reuses SetParam to resolve the shape, so asking for a name leaves effectType set to
			// et[index].
			SetParam(index);
			return RenleZa.LP.Text(language, LanguageItem.ToolTipEffectType) + " = " + RenleZa.LP.Name(language, effectType);
		}

		#endregion

		/// <summary>
		/// Initialize the MapImage class.
		/// </summary>
		public MapImage() { Init(); }
		/// <summary>
		/// Initialize the MapImage class.
		/// </summary>
		/// <param name="effectType">Effect type.</param>
		public MapImage(EffectType effectType) { Init(); this.effectType = effectType; }

		/// <summary>
		/// Shares storage with the online background colour, since Apply(srcImg) also reads
		/// info.Color1.
		/// </summary>
		public System.Drawing.Color CylinderColor { get { return info.Color1; } set { info.Color1 = value; } }
		public bool AutoCylinderColor { get { return autoCylinderColor; } set { autoCylinderColor = value; } }
		public bool Shadow { get { return shadow; } set { shadow = value; } }
		public bool WaterDrop { get { return waterDrop; } set { waterDrop = value; } }
		public int XOffset { get { return xOffset; } set { xOffset = value; } }
		public int YOffset { get { return yOffset; } set { yOffset = value; } }
		public int Max { get { return max; } set { max = value; } }

		/// <summary>
		/// Returns a w by h region of srcImg, centred along the longer side; with nonzero offsets
		/// the region is shifted and tiled so the uncovered edges show the source wrapped around.
		/// If both attempts fail, the whole source is cloned, so callers that re-read Width and
		/// Height get its real size.
		/// </summary>
		System.Drawing.Bitmap GetImg(System.Drawing.Bitmap srcImg, int w, int h)
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				int width_src = srcImg.Width;
				int height_src = srcImg.Height;

				int x = 0;
				int y = 0;

				// Only the longer axis is centred; for a square 400x400 source and a 400x292
				// request (as ApplyPrism makes) neither x nor y is set, so the top region is
				// taken.
				if (width_src > height_src)
					x = (width_src - w) / 2;
				else if (height_src > width_src)
					y = (height_src - h) / 2;

				if (xOffset == 0 && yOffset == 0)
					bitmap = RenleZa.MyImage.Clone(srcImg, new System.Drawing.Rectangle(x, y, w, h));
				else
				{
					try
					{
						bitmap = RenleZa.MyImage.NewImage(srcImg, w, h);
						System.Drawing.Graphics g = System.Drawing.Graphics.FromImage((System.Drawing.Image)bitmap);
						// Integer arithmetic: with width_src 360, xOffset 9 and max 36, ox is 90,
						// so drawing starts 90 pixels left of the target's edge.
						int ox = width_src * xOffset / max;
						int oy = height_src * yOffset / max;
						// dw and dh measure from the crop origin to the far source edges, so the
						// first copy covers everything up to where the wrapped copies must start.
						int dw = width_src - x;
						int dh = height_src - y;
						g.DrawImage(srcImg, new System.Drawing.Rectangle(-ox, -oy, dw, dh), x, y, dw, dh, System.Drawing.GraphicsUnit.Pixel);
						// If the shifted copy ends before the right edge of the w-wide target, a
						// second copy starting at source column 0 fills the gap; the next two
						// draws do the same below and in the bottom-right corner.
						if (-ox + dw < w)
							g.DrawImage(srcImg, new System.Drawing.Rectangle(-ox + dw, -oy, width_src, dh), 0, y, width_src, dh, System.Drawing.GraphicsUnit.Pixel);
						if (-oy + dh < h)
							g.DrawImage(srcImg, new System.Drawing.Rectangle(-ox, -oy + dh, dw, height_src), x, 0, dw, height_src, System.Drawing.GraphicsUnit.Pixel);
						if (-ox + dw < w && -oy + dh < h)
							g.DrawImage(srcImg, new System.Drawing.Rectangle(-ox + dw, -oy + dh, width_src, height_src), 0, 0, width_src, height_src, System.Drawing.GraphicsUnit.Pixel);
						g.Dispose();
						g = null;
					}
					catch (System.Exception er)
					{
						RenleZa.MyMsgBox.ErrorBoxDev(er);
					}
					// Reached when building the offset image failed before a bitmap existed; the
					// plain crop is used instead.
					if (bitmap == null)
						bitmap = RenleZa.MyImage.Clone(srcImg, new System.Drawing.Rectangle(x, y, w, h));
				}
			}
			catch (System.Exception ex)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(ex);
			}
			if (bitmap == null)
				bitmap = (System.Drawing.Bitmap)srcImg.Clone();

			return bitmap;
		}

		/// <summary>
		/// The output is a square of side 2 * ipi + 1, with ipi the integer part of min(width,
		/// height) / π; a 300x200 source gives radius 200, pi 63.66, ipi 63 and a 127x127 result.
		/// Pixels inside the circle of radius ipi are filled; the rest stay as NewImage created
		/// them.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplySphere(System.Drawing.Bitmap srcImg)
		{
			// process source image
			int width = srcImg.Width;
			int height = srcImg.Height;

			int radius = System.Math.Min(width, height);

			double pi = radius / 3.141592653589793;
			int ipi = (int)pi;
			int piWPi = ipi * ipi;
			double piMinus1 = (ipi - 1) * (ipi - 1);
			int wMinus = 2 * ipi + 1;
			int hMinus = wMinus;
			System.Drawing.Bitmap imgSrc = GetImg(srcImg, radius, radius);
			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, wMinus, hMinus);
			System.Drawing.Imaging.BitmapData dstData = RenleZa.Utility.LockBits(dstImage, wMinus, hMinus, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = imgSrc.LockBits(new System.Drawing.Rectangle(0, 0, radius, radius), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - wMinus * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();

			#region mask fill
			// First pass: finds the most negative sample coordinate so the second pass can shift
			// all samples into the source. Each radius r maps to sr = pi * asin(r / pi), which
			// reaches about radius / 2 at the rim, larger than pi; for radius 200, pi - 100 is
			// about -36.
			double masksx = 0;
			double masksy = 0;
			for (int y = 0; y < hMinus; y++)
			{
				for (int x = 0; x < wMinus; x++)
				{
					double qy = y - pi;
					double qx = x - pi;
					double r2 = (qy * qy) + (qx * qx);
					if (r2 < piWPi)
					{
						double r = System.Math.Sqrt(r2);
						// asin stretches distances toward the rim, so the centre of the crop is
						// enlarged and its edges compressed, as on a sphere.
						double sr = pi * System.Math.Asin(r / pi);
						double angle = System.Math.Atan2(qy, qx);

						double scaledX = (pi + sr * System.Math.Cos(angle));
						double scaledY = (pi + sr * System.Math.Sin(angle));

						if (scaledX < masksx)
							masksx = scaledX;
						if (scaledY < masksy)
							masksy = scaledY;
					}
				}
			}
			#endregion
			for (int y = 0; y < hMinus; y++)
			{
				for (int x = 0; x < wMinus; x++)
				{
					double qy = y - pi;
					double qx = x - pi;
					double r2 = (qy * qy) + (qx * qx);
					if (r2 < piWPi)
					{
						double r = System.Math.Sqrt(r2);
						double sr = pi * System.Math.Asin(r / pi);
						double angle = System.Math.Atan2(qy, qx);

						// Subtracting the negative minimum moves the sample range from about
						// -36..164 to about 0..200 in the radius 200 case, inside the
						// radius-square crop.
						double scaledX = pi + sr * System.Math.Cos(angle) - masksx;
						double scaledY = pi + sr * System.Math.Sin(angle) - masksy;

						ClampBilinear(radius, radius, scaledX, scaledY, dst, src, srcData.Stride);
						// Only the outermost one-pixel ring passes this test; its alpha is scaled
						// by one minus the fractional part of r, fading from full to zero across
						// that pixel to smooth the outline.
						if (r2 >= piMinus1)
						{
							r = System.Math.Sqrt(r2);
							r = 1 - (r - (int)r);
							dst[3] = (byte)(r * dst[3]);
						}
						// Light falls with sr from 1.1 at the centre (capped at 255 below) to
						// about 0.225 at the rim; waterDrop raises the rim to about 0.81 and
						// shadow off raises it to about 0.61.
						double light = (1.1 - 7 * sr / 4 / radius);
						if (waterDrop)
							light = light + (1 - light) * 3 / 4;
						else if (!shadow)
							light += (1 - light) / 2;
						if (light >= 0)
						{
							dst[2] = (byte)System.Math.Min(255, light * dst[2]);
							dst[1] = (byte)System.Math.Min(255, light * dst[1]);
							dst[0] = (byte)System.Math.Min(255, light * dst[0]);
						}
					}
					dst += 4;
				}
				dst += dstOffset;
			}

			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(imgSrc, srcData);

			RenleZa.Utility.DisposeImage(ref imgSrc);
			return dstImage;
		}

		/// <summary>
		/// type 2 rotates the crop 90 degrees first and the result 270 degrees at the end, so the
		/// same vertical-cylinder mapping produces a cylinder lying on its side.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplyCylinder(System.Drawing.Bitmap srcImg, int type)
		{
			// process source image
			int width = srcImg.Width;
			int height = srcImg.Height;

			System.Drawing.Bitmap imgSrc = GetImg(srcImg, width, height);
			if (type == 2)
				imgSrc.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);

			width = imgSrc.Width;
			height = imgSrc.Height;

			// A source width of 314 gives pi about 99.95 and a 198-wide result, so the full width
			// wraps around the visible half of the cylinder; mh (about 33.3) is the depth of the
			// elliptical top and bottom.
			double pi = (double)width / 3.141592653589793;
			double mh = pi / 3;

			int wMinus = 2 * (int)pi;
			int hMinus = height + (int)(2 * mh) + 1;

			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, wMinus, hMinus);
			System.Drawing.Imaging.BitmapData dstData = RenleZa.Utility.LockBits(dstImage, wMinus, hMinus, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = RenleZa.Utility.LockBits(imgSrc, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - wMinus * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();
			for (int y = 0; y < hMinus; y++)
			{
				for (int x = 0; x < wMinus; x++, dst += 4)
				{
					// angle goes from 0 at the left edge to π at x = 2 * pi, so xs = angle * pi
					// runs 0..width, compressing the source toward both sides as on a curved
					// surface.
					double angle = System.Math.Acos(System.Math.Min(1, ((pi - x) / pi)));
					// Each column is pushed down by mh at the sides and by 2 * mh in the middle,
					// curving the top and bottom edges; rows that land outside the source are left
					// untouched.
					double ys = y - mh - System.Math.Abs(mh * System.Math.Sin(angle));
					if (ys < 0 || ys >= height)
						continue;

					double xs = angle * pi;

					ClampBilinear(width, height, xs, ys, dst, src, srcData.Stride);

					// With d the distance from the centre column as a fraction of pi, light is 1 -
					// d cubed raised by a third of the remaining gap: 1 at the centre (left
					// unchanged) and 1/3 at the edges.
					double light = System.Math.Abs(pi - x) / pi;
					light = 1 - light * light * light;
					light += (1 - light) / 3;
					// The first and last source rows get alpha scaled by y / hMinus, softening the
					// curved top and bottom edges.
					if (ys < 1 || ys > height - 2)
					{
						double s = (double)(y) / (double)(hMinus);
						dst[3] = (byte)(s * dst[3]);
					}
					if (light >= 0 && light < 1)
					{
						dst[2] = (byte)(light * dst[2]);
						dst[1] = (byte)(light * dst[1]);
						dst[0] = (byte)(light * dst[0]);
					}
				}
				dst += dstOffset;
			}

			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(imgSrc, srcData);
			// GetPixel runs after UnlockBits, since it reads the unlocked crop; the ellipse over
			// the top 2.2 * mh rows draws the cylinder's top face, and FillEllipse disposes the
			// brush.
			System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(autoCylinderColor ? RenleZa.Utility.GetPixel(imgSrc, 0, 0) : info.Color1);
			FillEllipse(dstImage, sb, new System.Drawing.Rectangle(-1, 0, wMinus + 1, (int)(2.2 * mh)));

			if (type == 2)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
			RenleZa.Utility.DisposeImage(ref imgSrc);
			return dstImage;
		}
		/// <summary>
		/// type 2 flips the crop vertically before mapping and the result back afterwards, so the
		/// apex ends up at the bottom.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplyCone(System.Drawing.Bitmap srcImg, int type)
		{
			// process source image
			int width = srcImg.Width;
			int height = srcImg.Height;

			System.Drawing.Bitmap imgSrc = GetImg(srcImg, width, height);
			if (type == 2)
				imgSrc.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

			width = imgSrc.Width;
			height = imgSrc.Height;

			// A width of 300 gives pi about 95.49, a 191-wide result and moffset about 63.66, the
			// extra height added for the curved base.
			double pi = (double)width / 3.141592653589793;
			double moffset = (2 * pi / 3) * 1;

			int wMinus = 2 * (int)pi + 1;
			int hMinus = height + (int)moffset + 1;

			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, wMinus, hMinus);
			System.Drawing.Imaging.BitmapData dstData = RenleZa.Utility.LockBits(dstImage, wMinus, hMinus, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = RenleZa.Utility.LockBits(imgSrc, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - wMinus * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();
			for (int y = 0; y < hMinus; y++)
			{
				for (int x = 0; x < wMinus; x++, dst += 4)
				{
					// The two lines run from the apex at the top centre to the bottom corners;
					// pixels above either one lie outside the cone and are skipped.
					double palane1 = hMinus - (double)hMinus * (double)x / (wMinus / 2);
					double palane2 = -hMinus + (double)hMinus * (double)x / (wMinus / 2);
					if (y < palane1 - 1 || y < palane2 - 1)
						continue;

					// The cone's radius pi2 and curve depth pi3 grow linearly from zero at the top
					// row to pi and moffset at the bottom row.
					double pi2 = pi * y / (hMinus - 1);
					double pi3 = moffset * y / (hMinus - 1);
					double angle = System.Math.Acos(System.Math.Min(1, ((pi - x) / pi2)));
					double ys = y - System.Math.Abs(pi3 * System.Math.Sin(angle));
					if (ys < 0 || ys >= height)
						continue;

					// Centres each row's sampled span on width / 2; the span widens with y until
					// the bottom row covers 0..width, so the source narrows toward the apex.
					double xs = width / 2.0 - width * (double)y / 2 / (hMinus - 1) + angle * pi2;

					ClampBilinear(width, height, xs, ys, dst, src, srcData.Stride);

					double light = System.Math.Abs(pi - x) / pi2;
					light = 1 - light * light * light;
					light += (1 - light) / 3;
					double ys2 = 1;
					// Pixels within one pixel outside a slanted side, or past the last source row,
					// get alpha scaled by how far inside they are, anti-aliasing the outline.
					if (x < pi && y < palane1)
						ys2 = 1 - (palane1 - y);
					else if (x > pi && y < palane2)
						ys2 = 1 - (palane2 - y);
					else if (ys > height - 1)
						ys2 = height - ys;
					if (ys2 >= 0 && ys2 < 1)
						dst[3] = (byte)(ys2 * dst[3]);
					if (light >= 0 && light < 1)
					{
						dst[2] = (byte)(light * dst[2]);
						dst[1] = (byte)(light * dst[1]);
						dst[0] = (byte)(light * dst[0]);
					}
				}
				dst += dstOffset;
			}

			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(imgSrc, srcData);
			if (type == 2)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
			// Caps the height at 6/5 of the width: wMinus 191 with hMinus 300 gives 1500 > 1146,
			// so the result is resized to 191x229; if resizing throws, the error is reported and
			// the unresized image is returned.
			if (hMinus * 5 > wMinus * 6)
			{
				try
				{
					System.Drawing.Bitmap bitmap = new RenleZa.Resize(wMinus, wMinus * 6 / 5, System.Drawing.Drawing2D.InterpolationMode.Bicubic).Apply(dstImage);
					RenleZa.Utility.DisposeImage(ref dstImage);
					RenleZa.Utility.DisposeImage(ref imgSrc);
					return bitmap;
				}
				catch (System.Exception ex)
				{
					RenleZa.MyMsgBox.ErrorBoxDev(ex);
				}
			}
			RenleZa.Utility.DisposeImage(ref imgSrc);
			return dstImage;
		}
		/// <summary>
		/// Disposes the brush it is given, so callers must not use it afterwards; on an exception
		/// the error is reported and the bitmap is left as drawn so far.
		/// </summary>
		void FillEllipse(System.Drawing.Bitmap bm, System.Drawing.Brush brush, System.Drawing.RectangleF rect)
		{
			try
			{
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage((System.Drawing.Image)bm);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.FillEllipse(brush, rect);
				g.Dispose();
				g = null;
				brush.Dispose();
				brush = null;
			}
			catch (System.Exception er)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(er);
			}
		}

		/// <summary>
		/// The crop keeps a height/width ratio of (1 + √3) / (2 + √3), about 0.732; a source too
		/// short for that has its crop width reduced instead.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplyPrism(System.Drawing.Bitmap srcImg, int type)
		{
			double sqrt3 = System.Math.Sqrt(3);
			double itv = 2 + sqrt3;
			double mit = 1 + sqrt3;
			int newWidth = srcImg.Width;
			int newHeight = (int)(mit * srcImg.Width / itv);
			if (srcImg.Height < newHeight)
			{
				newHeight = srcImg.Height;
				newWidth = (int)(itv * srcImg.Height / mit);
			}
			System.Drawing.Bitmap bmSrc = GetImg(srcImg, newWidth, newHeight);
			int width = bmSrc.Width;
			int height = bmSrc.Height;

			// mm is the front face width; a newWidth of 400 gives mm about 214.4, hmm 107.2, qmm
			// 92.8, emm 53.6 and a 308x240 result.
			double mm = newWidth / (1 + sqrt3 / 2);
			double hmm = mm / 2;
			double qmm = mm * sqrt3 / 4;
			double emm = mm / 4;

			newWidth = (int)(mm + qmm + 1);
			newHeight = (int)(mm * sqrt3 / 2 + emm + 1);
			// Flipping the crop here and the result by the same flip at the end mirrors or turns
			// the prism while the picture keeps its orientation.
			if (type == 2)
				bmSrc.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
			else if (type == 3)
				bmSrc.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
			else if (type == 4)
				bmSrc.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, newWidth, newHeight);
			System.Drawing.Imaging.BitmapData dstData = RenleZa.Utility.LockBits(dstImage, newWidth, newHeight, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = RenleZa.Utility.LockBits(bmSrc, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - newWidth * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();
			for (int y = 0; y < newHeight; y++)
			{
				for (int x = 0; x < newWidth; x++, dst += 4)
				{
					float srcX = x;
					// By default a pixel is on the front face and samples the crop directly, emm
					// rows lower.
					float srcY = (float)(y + emm);
					double light = 1;

					double triangle1 = newHeight - sqrt3 * x;
					double triangle2 = -mm * sqrt3 / 2 + emm + sqrt3 * x;
					double triangle3 = 0 - sqrt3 * (mm / 2 + mm * sqrt3 / 4) + sqrt3 * x;
					double tmphmm = emm + hmm / sqrt3 - x / sqrt3;
					double tmpmm = newHeight + mm / sqrt3 - x / sqrt3;
					// Pixels above either boundary line belong to the side face, or are skipped if
					// they fall outside it; side-face samples are sheared vertically by (x -
					// height1) / (2 * √3).
					if (y <= triangle1 - 1 || y <= triangle2 - 1)
					{
						if (x <= hmm || y >= triangle2 || y <= triangle3 - 1 || y <= tmphmm - 1 || y >= tmpmm + 1)
							continue;
						double height1 = (y + mm * sqrt3 / 2 - emm) / sqrt3;
						srcX = (float)(height1 + (x - height1));
						srcY = (float)(y + emm - (x - height1) / (2 * sqrt3));
						// Side-face light is 2/3 at the fold (x = hmm) and rises with x; values of
						// 1 or more leave the colour unchanged.
						light = (2 + (x - hmm) / hmm) / 3;
						// Within two pixels of the fold line the light is blended toward 1 so the
						// fold does not show a hard dark seam.
						if (y > triangle2 - 2)
						{
							double s = triangle2 - y;
							if (s > 1)
							{
								s--;
							}
							light = s * light + (1 - s);
						}
					}

					if (srcX >= 0 && srcX < width && srcY >= 0 && srcY < height)
						RenleZa.Filter.ClampBilinear(width, height, srcX, srcY, dst, src, srcData.Stride);
					// Outside the shape's bounding lines, alpha fades to zero over one pixel,
					// anti-aliasing the outline.
					double s2 = 1;
					if (x < hmm)
					{
						if (y < triangle1)
							s2 = 1 - (triangle1 - y);
					}
					else if (x > hmm)
					{
						if (y < triangle3)
							s2 = 1 - (triangle3 - y);
						if (y < tmphmm)
							s2 = 1 - (tmphmm - y);
						if (y > tmpmm)
							s2 = 1 - (y - tmpmm);
					}
					if (s2 >= 0 && s2 < 1)
						dst[3] = (byte)(s2 * dst[3]);

					if (light >= 0 && light < 1)
					{
						dst[2] = (byte)(light * dst[2]);
						dst[1] = (byte)(light * dst[1]);
						dst[0] = (byte)(light * dst[0]);
					}
				}
				dst += dstOffset;
			}

			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(bmSrc, srcData);
			RenleZa.Utility.DisposeImage(ref bmSrc);
			if (type == 2)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
			else if (type == 3)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
			else if (type == 4)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
			return dstImage;
		}

		/// <summary>
		/// Works on the largest centred square of the source, newWidth on a side, and outputs a gp
		/// square two thirds as wide; newWidth 300 gives pi 150, mg 50 and a 200x200 result. When
		/// isSphere is true the square is first clipped to an inscribed ellipse, leaving the
		/// corners transparent.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplyCube(System.Drawing.Bitmap srcImg, int type, bool isSphere)
		{
			// process source image
			int width = srcImg.Width;
			int height = srcImg.Height;

			int newWidth = System.Math.Min(width, height);

			float pi = newWidth / 2;
			int gp = 4 * newWidth / 6;
			float mg = newWidth / 6;

			System.Drawing.Bitmap tmpImg = null;
			System.Drawing.Bitmap imgSrc = GetImg(srcImg, newWidth, newWidth);
			if (isSphere)
			{
				System.Drawing.TextureBrush tBrush = new System.Drawing.TextureBrush(imgSrc);
				tmpImg = RenleZa.MyImage.NewImage(srcImg, imgSrc.Width, imgSrc.Height);
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(tmpImg);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.FillEllipse(tBrush, 0, 0, imgSrc.Width, imgSrc.Height);
				g.Dispose();
				g = null;
				tBrush.Dispose();
				tBrush = null;
				RenleZa.Utility.DisposeImage(ref imgSrc);
			}
			else
				tmpImg = imgSrc;

			// Same flip before and after mapping as in ApplyPrism, to mirror or turn the cube
			// while keeping the picture's orientation.
			if (type == 2)
				tmpImg.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
			else if (type == 3)
				tmpImg.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
			else if (type == 4)
				tmpImg.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, gp, gp);
			System.Drawing.Imaging.BitmapData dstData = dstImage.LockBits(new System.Drawing.Rectangle(0, 0, gp, gp), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = tmpImg.LockBits(new System.Drawing.Rectangle(0, 0, newWidth, newWidth), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - gp * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();
			for (int y = 0; y < gp; y++)
			{
				for (int x = 0; x < gp; x++)
				{
					// Front face: the left half below the top band samples the crop's lower part
					// directly; with newWidth 300, output rows 50..199 read source rows 150..299.
					if (x < pi && y >= mg)
					{
						RenleZa.Filter.ClampBilinear(newWidth, newWidth, x, pi + (y - mg), dst, src, srcData.Stride);
						dst += 4;
						continue;
					}
					// Pixels beyond the two diagonal corner lines lie outside the cube and keep
					// their initial value.
					if (y < mg - x ||
						y > mg + newWidth - x)
					{
						dst += 4;
						continue;
					}
					float srcX = -1;
					float srcY = -1;
					double light = 1;
					// Right face: columns 150..199 are stretched by pi / mg (3 here) to source
					// columns 150..297 and sheared vertically by x; light runs from 2/3 at the
					// fold toward 1.
					if (x >= pi)
					{
						srcX = pi + (x - pi) * pi / mg;
						srcY = y - mg + x;
						light = (2 + (x - pi) / mg) / 3;
					}
					// Top face, checked second so it overrides the right face where they overlap:
					// rows 0..49 are stretched by 3 and sheared horizontally by y; light is 1 at
					// the top edge and 2/3 at the fold.
					if (y < mg && x + y < gp)
					{
						srcX = x - mg + y;
						srcY = y * pi / mg;
						light = (2 + (mg - y) / mg) / 3;
					}
					if (srcX >= 0 && srcX < newWidth && srcY >= 0 && srcY < newWidth)
						RenleZa.Filter.ClampBilinear(newWidth, newWidth, srcX, srcY, dst, src, srcData.Stride);
					if (light >= 0 && light < 1)
					{
						dst[2] = (byte)(light * dst[2]);
						dst[1] = (byte)(light * dst[1]);
						dst[0] = (byte)(light * dst[0]);
					}
					dst += 4;
				}
				dst += dstOffset;
			}

			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(tmpImg, srcData);
			RenleZa.Utility.DisposeImage(ref tmpImg);
			if (type == 2)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
			else if (type == 3)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
			else if (type == 4)
				dstImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
			return dstImage;
		}

		/// <summary>
		/// Crops to a width:height ratio of 14:10; a 700x600 source gives a 700x500 crop and
		/// hnewWidth 350. Integer division in newWidth / 2 and 3 * x / 7 rounds down.
		/// </summary>
		unsafe System.Drawing.Bitmap ApplyPyramid(System.Drawing.Bitmap srcImg)
		{
			// process source image
			int width = srcImg.Width;
			int height = srcImg.Height;

			int newWidth = width;
			int newHeight = 10 * width / 14;
			if (height < newHeight)
			{
				newHeight = height;
				newWidth = 14 * height / 10;
			}
			System.Drawing.Bitmap bmSrc = GetImg(srcImg, newWidth, newHeight);
			width = bmSrc.Width;
			height = bmSrc.Height;
			double hnewWidth = newWidth / 2;

			System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(srcImg, newWidth, newHeight);
			System.Drawing.Imaging.BitmapData dstData = RenleZa.Utility.LockBits(dstImage, newWidth, newHeight, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Imaging.BitmapData srcData = RenleZa.Utility.LockBits(bmSrc, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int dstOffset = dstData.Stride - newWidth * 4;

			// fill values
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* src = (byte*)srcData.Scan0.ToPointer();
			for (int y = 0; y < newHeight; y++)
			{
				for (int x = 0; x < newWidth; x++, dst += 4)
				{
					// A pixel is kept only inside the two 45-degree lines from the apex at
					// (hnewWidth, 0) and above the two base lines of slope 3/7, which meet at 10/7
					// * hnewWidth, row 500 in the example.
					if (y < hnewWidth - x || y < x - hnewWidth || y > hnewWidth + 3 * x / 7 || y > hnewWidth + 6 * hnewWidth / 7 - 3 * x / 7)
						continue;
					float srcX = x;
					float srcY = y;
					double light = 1;

					// Each face shifts its samples up by 3/7 of the distance from the centre
					// column. The left face darkens from 0.9 at the centre to 0.2 at the left
					// edge, the right face from 1 at the centre to 0.5 at the right edge.
					if (x <= hnewWidth)
					{
						srcY = (float)(y - (hnewWidth - x) * 3 / 7);
						light = (2 + 7 * x / hnewWidth) / 10;
					}
					else
					{
						srcY = (float)(y - (x - hnewWidth) * 3 / 7);
						light = (10 - 5 * (x - hnewWidth) / hnewWidth) / 10;
					}
					if (srcX >= 0 && srcX < width && srcY >= 0 && srcY < height)
						RenleZa.Filter.ClampBilinear(width, height, srcX, srcY, dst, src, srcData.Stride);
					if (light >= 0 && light < 1)
					{
						dst[2] = (byte)(light * dst[2]);
						dst[1] = (byte)(light * dst[1]);
						dst[0] = (byte)(light * dst[0]);
					}
				}
				dst += dstOffset;
			}
			RenleZa.Utility.UnlockBits(dstImage, dstData);
			RenleZa.Utility.UnlockBits(bmSrc, srcData);
			RenleZa.Utility.DisposeImage(ref bmSrc);
			try
			{
				// Stretches the result to 115% of its height; if that throws, the unstretched
				// image is returned without reporting.
				System.Drawing.Bitmap bitmap = new RenleZa.Resize(dstImage.Width, dstImage.Height * 115 / 100, System.Drawing.Drawing2D.InterpolationMode.Bicubic).Apply(dstImage);
				RenleZa.Utility.DisposeImage(ref dstImage);
				return bitmap;
			}
			catch
			{
			}
			return dstImage;
		}

		/// <summary>
		/// Apply filter to the source image.
		/// </summary>
		/// <param name="srcImg">Source image.</param>
		/// <returns>Returns processed image.</returns>		
		public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
		{
			// Offline, the effectType field decides the shape and no setting is touched; online,
			// shadow and the shape come from info, and autoCylinderColor is forced true so
			// info.Color1 serves only as the background.
			EffectType et = effectType;
			if (isOnline)
			{
				shadow = info.Bool1;
				autoCylinderColor = true;
				et = this.et[info.List1];
			}
			System.Drawing.Bitmap bitmap = Apply(srcImg, et);

			// When the keep-large-view setting is off, the shaped result is drawn at the origin
			// over a new image built from it and info.Color1, and the shaped result is disposed.
			if (isOnline && !info.Bool2)
			{
				System.Drawing.Bitmap dstImage = RenleZa.MyImage.NewImage(bitmap, info.Color1);
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(dstImage);
				g.DrawImage(bitmap, 0, 0);
				g.Dispose();
				RenleZa.Utility.DisposeImage(ref bitmap);
				bitmap = dstImage;
			}
			return bitmap;
		}

		/// <summary>
		/// Any type not listed, including the EffectType.MapImage value set by Init, falls through
		/// to the upright cylinder.
		/// </summary>
		public System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg, EffectType type)
		{
			if (type == EffectType.Map_sphere)
				return ApplySphere(srcImg);
			else if (type == EffectType.Map_cylinder)
				return ApplyCylinder(srcImg, 1);
			else if (type == EffectType.Map_cylinder2)
				return ApplyCylinder(srcImg, 2);
			else if (type == EffectType.Map_cone)
				return ApplyCone(srcImg, 1);
			else if (type == EffectType.Map_cone2)
				return ApplyCone(srcImg, 2);
			else if (type == EffectType.Map_cube)
				return ApplyCube(srcImg, 1, false);
			else if (type == EffectType.Map_cube2)
				return ApplyCube(srcImg, 2, false);
			else if (type == EffectType.Map_cube3)
				return ApplyCube(srcImg, 3, false);
			else if (type == EffectType.Map_cube4)
				return ApplyCube(srcImg, 4, false);
			else if (type == EffectType.Map_spherecube)
				return ApplyCube(srcImg, 1, true);
			else if (type == EffectType.Map_spherecube2)
				return ApplyCube(srcImg, 2, true);
			else if (type == EffectType.Map_spherecube3)
				return ApplyCube(srcImg, 3, true);
			else if (type == EffectType.Map_spherecube4)
				return ApplyCube(srcImg, 4, true);
			else if (type == EffectType.Map_Prism)
				return ApplyPrism(srcImg, 1);
			else if (type == EffectType.Map_Prism2)
				return ApplyPrism(srcImg, 2);
			else if (type == EffectType.Map_Prism3)
				return ApplyPrism(srcImg, 3);
			else if (type == EffectType.Map_Prism4)
				return ApplyPrism(srcImg, 4);
			else if (type == EffectType.Map_pyramid)
				return ApplyPyramid(srcImg);
			return ApplyCylinder(srcImg, 1); ;
		}
	}
}
