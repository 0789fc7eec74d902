/*
 * Wraps a source image onto one of eighteen pseudo-3D shapes: sphere, cylinder, cone, cube,
 * disk-textured cube, triangular prism or pyramid. Each output pixel computes a fractional source
 * position, samples the locked source buffer through Filter.ClampBilinear, then scales its alpha
 * along edges and its RGB for shading. Each Apply* shape method first takes a cropped, optionally
 * wrap-scrolled copy from GetImg. It may flip or rotate that copy, renders into a new 32bpp
 * bitmap, repeats the flip on the result and disposes the copy. Apply(Bitmap) picks the shape from
 * info when online or from effectType otherwise, and Apply(Bitmap, EffectType) dispatches to the
 * shape method.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PopArtLibrary
{
	/// <summary>
	/// Shape options live in fields for offline use. In online mode Apply overwrites shadow and
	/// autoCylinderColor from info, so setting those properties has no effect there.
	/// </summary>
	public class MapImage : Filter
	{
		/// <summary>
		/// Called by both constructors. It resets effectType to MapImage, which Apply(Bitmap,
		/// EffectType) does not recognise, so an offline filter built with the default constructor
		/// renders the cylinder fallback. Online it registers two boolean options, one color and a
		/// list over et whose default index 1 is PopArt_Cylinder; Apply reads these settings back
		/// through info.
		/// </summary>
		public override void Init()
		{
			base.effectType = EffectType.MapImage;
			this.autoCylinderColor = true;
			if (this.isOnline)
			{
				this.info.Initialize(this.effectType, false, true, true, null, new BoolParameter[]
				{
					new BoolParameter(LanguageItem.MainType, true, LanguageItem.MainType_ToolTip),
					new BoolParameter(LanguageItem.CheckTransparent, false, LanguageItem.CheckTransparent_ToolTip)
				}, new ColorParameter[]
				{
					new ColorParameter(LanguageItem.CylinderColor, Color.White, LanguageItem.CylinderColor_ToolTip)
				}, new ListParameter[]
				{
					new ListParameter(LanguageItem.MainType, 1, LanguageItem.CommonText, "", this.et)
				});
			}
		}

		public override IFilter Clone()
		{
			// Only the effect type carries into the copy; shadow, waterDrop, offsets, max and
			// autoCylinderColor return to their initial values.
			return new MapImage(base.effectType);
		}

		public override int GetParamCount()
		{
			// Each parameter index selects one entry of et, so the count is 18.
			return this.et.Length;
		}

		public override void SetParam(int index)
		{
			// There is no bounds check: index must lie in 0..17, or the array access throws
			// IndexOutOfRangeException.
			base.effectType = this.et[index];
		}

		public override string GetParamName(int language, int index)
		{
			// Goes through SetParam, so asking for a parameter name also switches this filter to
			// that shape.
			this.SetParam(index);
			return LP.Text(language, LanguageItem.CommonText) + " = " + LP.Name(language, base.effectType);
		}

		/// <summary>
		/// When true, ApplyCylinder fills the cap with the crop's top-left pixel instead of
		/// info.Color1.
		/// </summary>
		private bool autoCylinderColor = true;

		/// <summary>
		/// When false, ApplySphere moves its shade factor halfway to 1; ignored when waterDrop is
		/// set.
		/// </summary>
		private bool shadow = true;

		/// <summary>
		/// Takes precedence over shadow in ApplySphere and leaves only a quarter of the darkening.
		/// </summary>
		private bool waterDrop = false;

		/// <summary>
		/// Horizontal wrap-scroll used by GetImg, in units of width / max; zero together with
		/// yOffset zero skips the scroll entirely.
		/// </summary>
		private int xOffset = 0;

		private int yOffset = 0;

		/// <summary>
		/// Divisor for both offsets: an offset equal to max scrolls one full source dimension.
		/// </summary>
		private int max = 36;

		/// <summary>
		/// Order matters: the online list and the parameter indices pick shapes by position in this
		/// array.
		/// </summary>
		private EffectType[] et = new EffectType[]
		{
			EffectType.PopArt_Sphere,
			EffectType.PopArt_Cylinder,
			EffectType.PopArt_CylinderRotate,
			EffectType.PopArt_Cone,
			EffectType.PopArt_ConeFlipped,
			EffectType.PopArt_Cube1,
			EffectType.PopArt_Cube2,
			EffectType.PopArt_Cube3,
			EffectType.PopArt_Cube4,
			EffectType.PopArt_FlatSphere1,
			EffectType.PopArt_FlatSphere2,
			EffectType.PopArt_FlatSphere3,
			EffectType.PopArt_FlatSphere4,
			EffectType.PopArt_Prism1,
			EffectType.PopArt_Prism2,
			EffectType.PopArt_Prism3,
			EffectType.PopArt_Prism4,
			EffectType.PopArt_Pyramid
		};

		/// <summary>
		/// Reads and writes info.Color1, which is also the colour Apply builds the online
		/// background from when the Bool2 option is off.
		/// </summary>
		public Color CylinderColor
		{
			get{
				return this.info.Color1;
			}
			set{
				this.info.Color1 = value;
			}
		}

		public bool AutoCylinderColor
		{
			get{
				return this.autoCylinderColor;
			}
			set{
				this.autoCylinderColor = value;
			}
		}

		public bool Shadow
		{
			get{
				return this.shadow;
			}
			set{
				this.shadow = value;
			}
		}

		public bool WaterDrop
		{
			get{
				return this.waterDrop;
			}
			set{
				this.waterDrop = value;
			}
		}

		public int XOffset
		{
			get{
				return this.xOffset;
			}
			set{
				this.xOffset = value;
			}
		}

		public int YOffset
		{
			get{
				return this.yOffset;
			}
			set{
				this.yOffset = value;
			}
		}

		/// <summary>
		/// Must be nonzero whenever XOffset or YOffset is set, because GetImg divides by it.
		/// </summary>
		public int Max
		{
			get{
				return this.max;
			}
			set{
				this.max = value;
			}
		}

		public MapImage()
		{
			this.Init();
		}

		/// <summary>
		/// Init runs first, then the given type replaces the MapImage type that Init sets.
		/// </summary>
		public MapImage(EffectType effectType)
		{
			this.Init();
			base.effectType = effectType;
		}

		/// <summary>
		/// Returns a w by h copy of srcImg, centred only along the longer side; a square source
		/// gives x = y = 0. With offsets it scrolls with wrap-around, so pixels pushed off the left
		/// or top reappear from column or row 0. Errors go to MyMsgBox.ErrorBoxDev, and the
		/// fallbacks are the plain crop, then a clone of the whole source.
		/// </summary>
		private Bitmap GetImg(Bitmap srcImg, int w, int h)
		{
			Bitmap result = null;
			try
			{
				int width = srcImg.Width;
				int height = srcImg.Height;
				int x = 0;
				int y = 0;
				// Example: a 400 by 300 source with w = h = 300 gives x = 50 and y = 0.
				if (width > height)
				{
					x = (width - w) / 2;
				}
				else if (height > width)
				{
					y = (height - h) / 2;
				}
				if (this.xOffset == 0 && this.yOffset == 0)
				{
					result = MyImage.Clone(srcImg, new Rectangle(x, y, w, h));
				}
				else
				{
					try
					{
						result = MyImage.NewImage(srcImg, w, h);
						Graphics graphics = Graphics.FromImage(result);
						// num and num2 are the scroll in pixels: width 400, xOffset 9 and max 36
						// give num = 100.
						int num = width * this.xOffset / this.max;
						int num2 = height * this.yOffset / this.max;
						int num3 = width - x;
						int num4 = height - y;
						// First tile: the source from (x, y) to its right and bottom ends, moved
						// left and up by the scroll; in the example it covers destination columns
						// -100 to 250.
						graphics.DrawImage(srcImg, new Rectangle(-num, -num2, num3, num4), x, y, num3, num4, GraphicsUnit.Pixel);
						// A gap on the right is filled from source column 0 onward; in the
						// example, columns 250 to 300 come from source columns 0 to 50.
						if (-num + num3 < w)
						{
							graphics.DrawImage(srcImg, new Rectangle(-num + num3, -num2, width, num4), 0, y, width, num4, GraphicsUnit.Pixel);
						}
						// The same applies to a gap at the bottom, which is taken from source row
						// 0.
						if (-num2 + num4 < h)
						{
							graphics.DrawImage(srcImg, new Rectangle(-num, -num2 + num4, num3, height), x, 0, num3, height, GraphicsUnit.Pixel);
						}
						// When both gaps exist, the bottom-right corner gets a tile starting at
						// the source origin.
						if (-num + num3 < w && -num2 + num4 < h)
						{
							graphics.DrawImage(srcImg, new Rectangle(-num + num3, -num2 + num4, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
						}
						graphics.Dispose();
						graphics = null;
					}
					catch (Exception e)
					{
						MyMsgBox.ErrorBoxDev(e);
					}
					if (result == null)
					{
						result = MyImage.Clone(srcImg, new Rectangle(x, y, w, h));
					}
				}
			}
			catch (Exception e2)
			{
				MyMsgBox.ErrorBoxDev(e2);
			}
			if (result == null)
			{
				result = (Bitmap)srcImg.Clone();
			}
			return result;
		}

		/// <summary>
		/// Maps a square crop of side num, the shorter source side, onto a hemisphere of radius r =
		/// num / π seen from the front. The output is 2·int(r)+1 square, and only pixels inside the
		/// disk of radius int(r) are written. A pixel at projected distance d from the centre
		/// samples at arc length s = r·asin(d/r) in the same direction, so distances along the
		/// surface match source pixels.
		/// </summary>
		private unsafe Bitmap ApplySphere(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			int num = Math.Min(width, height);
			double num2 = (double)num / 3.1415926535897931;
			int num3 = (int)num2;
			int num4 = num3 * num3;
			double num5 = (double)((num3 - 1) * (num3 - 1));
			int num6 = 2 * num3 + 1;
			int num7 = num6;
			Bitmap bitmap = this.GetImg(srcImg, num, num);
			Bitmap bitmap2 = MyImage.NewImage(srcImg, num6, num7);
			BitmapData bitmapData = Utility.LockBits(bitmap2, num6, num7, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = bitmap.LockBits(new Rectangle(0, 0, num, num), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Padding bytes at the end of each output row, skipped after every row because ptr
			// moves only 4 bytes per pixel.
			int num8 = bitmapData.Stride - num6 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			// num9 and num10 start at 0 and end as the most negative source x and y reached; the
			// second pass subtracts them so sampling starts at the crop's edge. Example: num = 314
			// gives r ≈ 99.95 and int(r) = 99; rim pixels reach s ≈ 143, so both minima are about
			// -43.
			double num9 = 0.0;
			double num10 = 0.0;
			for (int i = 0; i < num7; i++)
			{
				for (int j = 0; j < num6; j++)
				{
					double num11 = (double)j - num2;
					double num12 = (double)i - num2;
					double num13 = num11 * num11 + num12 * num12;
					if (num13 < (double)num4)
					{
						double num14 = Math.Sqrt(num13);
						double num15 = num2 * Math.Asin(num14 / num2);
						double num16 = Math.Atan2(num12, num11);
						double num17 = num2 + num15 * Math.Cos(num16);
						double num18 = num2 + num15 * Math.Sin(num16);
						if (num17 < num9)
						{
							num9 = num17;
						}
						if (num18 < num10)
						{
							num10 = num18;
						}
					}
				}
			}
			// Second pass: the same mapping, now writing each output pixel.
			for (int k = 0; k < num7; k++)
			{
				for (int l = 0; l < num6; l++, ptr += 4)
				{
					double num19 = (double)l - num2;
					double num20 = (double)k - num2;
					double num21 = num19 * num19 + num20 * num20;
					if (num21 < (double)num4)
					{
						double num22 = Math.Sqrt(num21);
						double num23 = num2 * Math.Asin(num22 / num2);
						double num24 = Math.Atan2(num20, num19);
						double num25 = num2 + num23 * Math.Cos(num24) - num9;
						double num26 = num2 + num23 * Math.Sin(num24) - num10;
						Filter.ClampBilinear(num, num, num25, num26, ptr, ptr2, bitmapData2.Stride);
						// The outer ring between radius int(r)-1 and int(r) has alpha scaled by 1
						// minus the fractional distance; for example, d = 98.3 keeps 70% of the
						// alpha, which smooths the rim.
						if (num21 >= num5)
						{
							double num27 = Math.Sqrt(num21);
							num27 = 1.0 - (num27 - (double)((int)num27));
							ptr[3] = (byte)(num27 * (double)ptr[3]);
						}
						// Shade falls linearly with arc length, from 1.1 at the centre (a 10%
						// brighten, capped at 255) toward 1.1 - 7/8 = 0.225 as s nears num/2.
						double num28 = 1.1 - 7.0 * num23 / 4.0 / (double)num;
						// waterDrop moves the factor three quarters of the way to 1 (rim about
						// 0.81); with shadow off it moves halfway (rim about 0.61).
						if (this.waterDrop)
						{
							num28 += (1.0 - num28) * 3.0 / 4.0;
						}
						else if (!this.shadow)
						{
							num28 += (1.0 - num28) / 2.0;
						}
						if (num28 >= 0.0)
						{
							ptr[2] = (byte)Math.Min(255.0, num28 * (double)ptr[2]);
							ptr[1] = (byte)Math.Min(255.0, num28 * (double)ptr[1]);
							*ptr = (byte)Math.Min(255.0, num28 * (double)(*ptr));
						}
					}
				}
				ptr += num8;
			}
			// The temporary crop is unlocked and disposed here; only bitmap2 leaves the method.
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			Utility.DisposeImage(ref bitmap);
			return bitmap2;
		}

		/// <summary>
		/// Wraps the full-size, wrap-scrolled source around the front half of an upright cylinder
		/// of radius r = width / π, so the source width equals the half-circumference π·r. num4 =
		/// r/3 is the half-height of the elliptical top seen in perspective. Type 2 rotates the
		/// crop 90° before mapping and the result 270° afterwards, so the cylinder lies on its
		/// side.
		/// </summary>
		private unsafe Bitmap ApplyCylinder(Bitmap srcImg, int type)
		{
			int num = srcImg.Width;
			int num2 = srcImg.Height;
			Bitmap bitmap = this.GetImg(srcImg, num, num2);
			if (type == 2)
			{
				bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			num = bitmap.Width;
			num2 = bitmap.Height;
			double num3 = (double)num / 3.1415926535897931;
			double num4 = num3 / 3.0;
			int num5 = 2 * (int)num3;
			int num6 = num2 + (int)(2.0 * num4) + 1;
			Bitmap bitmap2 = MyImage.NewImage(srcImg, num5, num6);
			BitmapData bitmapData = Utility.LockBits(bitmap2, num5, num6, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = Utility.LockBits(bitmap, num, num2, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num7 = bitmapData.Stride - num5 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			for (int i = 0; i < num6; i++)
			{
				for (int j = 0; j < num5; j++, ptr += 4)
				{
					// Column j gives the angle d = acos((r - j)/r), from 0 at the left edge to
					// nearly π at the right; the source column is the arc length d·r.
					double val = (num3 - (double)j) / num3;
					double d = Math.Acos(Math.Min(1.0, val));
					// Each column is pushed down by num4 plus the ellipse depth |num4·sin d|, so
					// the top and bottom edges follow the lower half of the ellipse. Rows whose
					// source y falls outside the crop are left unwritten.
					double num8 = (double)i - num4 - Math.Abs(num4 * Math.Sin(d));
					if (num8 >= 0.0 && num8 < (double)num2)
					{
						double num9 = d * num3;
						Filter.ClampBilinear(num, num2, num9, num8, ptr, ptr2, bitmapData2.Stride);
						// Shade is 1 - t³ with t = |r - j|/r, then raised a third of the way to 1:
						// 1 at the centre column and 1/3 at both edges.
						double num10 = Math.Abs(num3 - (double)j) / num3;
						num10 = 1.0 - num10 * num10 * num10;
						num10 += (1.0 - num10) / 3.0;
						// Pixels from the first and last source rows are faded by i / output
						// height, which is small at the top edge and near 1 at the bottom.
						if (num8 < 1.0 || num8 > (double)(num2 - 2))
						{
							double num11 = (double)i / (double)num6;
							ptr[3] = (byte)(num11 * (double)ptr[3]);
						}
						if (num10 >= 0.0 && num10 < 1.0)
						{
							ptr[2] = (byte)(num10 * (double)ptr[2]);
							ptr[1] = (byte)(num10 * (double)ptr[1]);
							*ptr = (byte)(num10 * (double)(*ptr));
						}
					}
				}
				ptr += num7;
			}
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			// The cap colour is read after unlocking. It is the crop's top-left pixel (after any
			// rotation) when autoCylinderColor is set, otherwise info.Color1. The ellipse spans
			// the full width plus one pixel and is 2.2·num4 high, painted over the top of the
			// mapped surface.
			SolidBrush brush = new SolidBrush(this.autoCylinderColor ? Utility.GetPixel(bitmap, 0, 0) : this.info.Color1);
			this.FillEllipse(bitmap2, brush, new Rectangle(-1, 0, num5 + 1, (int)(2.2 * num4)));
			if (type == 2)
			{
				bitmap2.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			Utility.DisposeImage(ref bitmap);
			return bitmap2;
		}

		/// <summary>
		/// Builds a cone with its apex at the top centre. It works like ApplyCylinder, but the
		/// radius at row i grows linearly from 0 at the apex to r = width / π at the bottom row,
		/// and the base ellipse half-height, up to num4 = 2r/3, grows with it. Type 2 flips the
		/// crop vertically before mapping and the result afterwards, giving an inverted cone.
		/// </summary>
		private unsafe Bitmap ApplyCone(Bitmap srcImg, int type)
		{
			int num = srcImg.Width;
			int num2 = srcImg.Height;
			Bitmap bitmap = this.GetImg(srcImg, num, num2);
			if (type == 2)
			{
				MyImage.RotateFlip(ref bitmap, RotateFlipType.Rotate180FlipX);
			}
			num = bitmap.Width;
			num2 = bitmap.Height;
			double num3 = (double)num / 3.1415926535897931;
			double num4 = 2.0 * num3 / 3.0;
			int num5 = 2 * (int)num3 + 1;
			int num6 = num2 + (int)num4 + 1;
			Bitmap bitmap2 = MyImage.NewImage(srcImg, num5, num6);
			BitmapData bitmapData = Utility.LockBits(bitmap2, num5, num6, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = Utility.LockBits(bitmap, num, num2, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num7 = bitmapData.Stride - num5 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			for (int i = 0; i < num6; i++)
			{
				int j = 0;
				while (j < num5)
				{
					// num8 and num9 are the left and right slant edges, lines from the apex at
					// (num5/2, 0) down to height num6 at the side columns. A pixel is inside when
					// it lies below both, with one pixel of slack for antialiasing.
					double num8 = (double)num6 - (double)num6 * (double)j / (double)(num5 / 2);
					double num9 = -(double)num6 + (double)num6 * (double)j / (double)(num5 / 2);
					if (i >= num8 - 1.0 && i >= num9 - 1.0)
					{
						// num10 and num11 are the cone radius and the ellipse half-height at this
						// row, both proportional to i.
						double num10 = num3 * (double)i / (double)(num6 - 1);
						double num11 = num4 * (double)i / (double)(num6 - 1);
						double val = (num3 - (double)j) / num10;
						double d = Math.Acos(Math.Min(1.0, val));
						double num12 = (double)i - Math.Abs(num11 * Math.Sin(d));
						if (num12 >= 0.0 && num12 < (double)num2)
						{
							// Row i samples a centred band of the source num·i/(num6-1) wide, so
							// the apex row reads a single source column and the bottom row reads
							// the full width.
							double x = (double)num / 2.0 - (double)num * (double)i / 2.0 / (double)(num6 - 1) + d * num10;
							Filter.ClampBilinear(num, num2, x, num12, ptr, ptr2, bitmapData2.Stride);
							double num13 = Math.Abs(num3 - (double)j) / num10;
							num13 = 1.0 - num13 * num13 * num13;
							num13 += (1.0 - num13) / 3.0;
							double num14 = 1.0;
							// Alpha is the fractional coverage along the left or right slant edge,
							// or along the bottom where the source row passes num2 - 1.
							if ((double)j < num3 && (double)i < num8)
							{
								num14 = 1.0 - (num8 - (double)i);
							}
							else if ((double)j > num3 && (double)i < num9)
							{
								num14 = 1.0 - (num9 - (double)i);
							}
							else if (num12 > (double)(num2 - 1))
							{
								num14 = (double)num2 - num12;
							}
							if (num14 >= 0.0 && num14 < 1.0)
							{
								ptr[3] = (byte)(num14 * (double)ptr[3]);
							}
							if (num13 >= 0.0 && num13 < 1.0)
							{
								ptr[2] = (byte)(num13 * (double)ptr[2]);
								ptr[1] = (byte)(num13 * (double)ptr[1]);
								*ptr = (byte)(num13 * (double)(*ptr));
							}
						}
					}
					j++;
					ptr += 4;
				}
				ptr += num7;
			}
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			if (type == 2)
			{
				bitmap2.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			// Cones taller than 6:5 (height over width) are resized bicubically to exactly 6:5;
			// for example, 201 wide and 400 tall becomes 201 by 241. If resizing throws, the
			// unresized image is returned.
			if (num6 * 5 <= num5 * 6)
			{
				Utility.DisposeImage(ref bitmap);
				return bitmap2;
			}
			Bitmap result;
			try
			{
				Bitmap bitmap3 = new Resize(num5, num5 * 6 / 5, InterpolationMode.Bicubic).Apply(bitmap2);
				Utility.DisposeImage(ref bitmap2);
				result = bitmap3;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
				result = bitmap2;
			}
			Utility.DisposeImage(ref bitmap);
			return result;
		}

		/// <summary>
		/// Paints an antialiased filled ellipse onto bm and disposes the brush it is given, so each
		/// caller passes a fresh brush. Exceptions are reported through ErrorBoxDev and not
		/// rethrown.
		/// </summary>
		private void FillEllipse(Bitmap bm, Brush brush, RectangleF rect)
		{
			try
			{
				Graphics graphics = Graphics.FromImage(bm);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.FillEllipse(brush, rect);
				graphics.Dispose();
				graphics = null;
				brush.Dispose();
				brush = null;
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(e);
			}
		}

		/// <summary>
		/// Renders a triangular prism: a front triangle with 60° sides plus a sheared side face to
		/// its right. The crop keeps the ratio (2 + √3) : (1 + √3), about 1.37 : 1, and reduces the
		/// width instead when the source is too short. num8 = cropWidth / (1 + √3/2) is the base
		/// length, and num9, num10 and num11 are num8/2, num8·√3/4 and num8/4.
		/// </summary>
		private unsafe Bitmap ApplyPrism(Bitmap srcImg, int type)
		{
			int num = srcImg.Width;
			int num2 = srcImg.Height;
			double num3 = Math.Sqrt(3.0);
			double num4 = 2.0 + num3;
			double num5 = 1.0 + num3;
			int num6 = num;
			int num7 = (int)(num5 * (double)num / num4);
			if (num2 < num7)
			{
				num7 = num2;
				num6 = (int)(num4 * (double)num2 / num5);
			}
			Bitmap bitmap = this.GetImg(srcImg, num6, num7);
			num = bitmap.Width;
			num2 = bitmap.Height;
			double num8 = (double)num6 / (1.0 + num3 / 2.0);
			double num9 = num8 / 2.0;
			double num10 = num8 * num3 / 4.0;
			double num11 = num8 / 4.0;
			// num6 and num7 are reused: from here on they hold the output size, no longer the crop
			// size.
			num6 = (int)(num8 + num10 + 1.0);
			num7 = (int)(num8 * num3 / 2.0 + num11 + 1.0);
			// Types 2, 3 and 4 mirror horizontally, rotate 180° or mirror vertically. The same
			// operation is applied to the crop here and to the result at the end, so the texture
			// reads the right way on the mirrored shape.
			if (type == 2)
			{
				MyImage.RotateFlip(ref bitmap, RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				MyImage.RotateFlip(ref bitmap, RotateFlipType.Rotate180FlipX);
			}
			Bitmap bitmap2 = MyImage.NewImage(srcImg, num6, num7);
			BitmapData bitmapData = Utility.LockBits(bitmap2, num6, num7, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = Utility.LockBits(bitmap, num, num2, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num12 = bitmapData.Stride - num6 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			for (int i = 0; i < num7; i++)
			{
				int j = 0;
				while (j < num6)
				{
					float num13 = (float)j;
					float num14 = (float)((double)i + num11);
					double num15 = 1.0;
					// Face edges: num16 and num17 slope -√3 and +√3 and bound the front triangle;
					// num18 (slope √3), num19 and num20 (slope -1/√3) bound the side face together
					// with num17.
					double num16 = (double)num7 - num3 * (double)j;
					double num17 = -num8 * num3 / 2.0 + num11 + num3 * (double)j;
					double num18 = 0.0 - num3 * (num8 / 2.0 + num8 * num3 / 4.0) + num3 * (double)j;
					double num19 = num11 + num9 / num3 - (double)j / num3;
					double num20 = (double)num7 + num8 / num3 - (double)j / num3;
					// Front face: below both 60° edges, sampled straight at (j, i + num11) with no
					// shading.
					bool inside = (double)i > num16 - 1.0 && (double)i > num17 - 1.0;
					// Side face: right of num9, above the shared edge num17 and inside its three
					// other edges. num21 is the column where num17 meets row i; the sample column
					// stays j while the row moves up by (j - num21)/(2√3), shearing the texture
					// along the face.
					if (!inside && (double)j > num9 && (double)i < num17 && (double)i > num18 - 1.0 && (double)i > num19 - 1.0 && (double)i < num20 + 1.0)
					{
						inside = true;
						double num21 = ((double)i + num8 * num3 / 2.0 - num11) / num3;
						num13 = (float)(num21 + ((double)j - num21));
						num14 = (float)((double)i + num11 - ((double)j - num21) / (2.0 * num3));
						// Side shade runs from 2/3 at column num9 to 1 at column 2·num9; within
						// two rows of the shared edge it is blended toward 1 to soften the seam.
						num15 = (2.0 + ((double)j - num9) / num9) / 3.0;
						if ((double)i > num17 - 2.0)
						{
							double num22 = num17 - (double)i;
							if (num22 > 1.0)
							{
								num22 -= 1.0;
							}
							num15 = num22 * num15 + (1.0 - num22);
						}
					}
					if (inside)
					{
						// Samples only when the position lies inside the crop; otherwise the pixel
						// keeps the content NewImage gave it but is still faded and shaded.
						if (num13 >= 0f && (float)num13 < (float)num && num14 >= 0f && (float)num14 < (float)num2)
						{
							Filter.ClampBilinear(num, num2, (double)num13, (double)num14, ptr, ptr2, bitmapData2.Stride);
						}
						double num23 = 1.0;
						// Alpha fades pixels within one row of the outer edges: num16 on the left
						// part, and num18, num19 and num20 on the right part.
						if ((double)j < num9)
						{
							if ((double)i < num16)
							{
								num23 = 1.0 - (num16 - (double)i);
							}
						}
						else if ((double)j > num9)
						{
							if ((double)i < num18)
							{
								num23 = 1.0 - (num18 - (double)i);
							}
							if ((double)i < num19)
							{
								num23 = 1.0 - (num19 - (double)i);
							}
							if ((double)i > num20)
							{
								num23 = 1.0 - ((double)i - num20);
							}
						}
						if (num23 >= 0.0 && num23 < 1.0)
						{
							ptr[3] = (byte)(num23 * (double)ptr[3]);
						}
						if (num15 >= 0.0 && num15 < 1.0)
						{
							ptr[2] = (byte)(num15 * (double)ptr[2]);
							ptr[1] = (byte)(num15 * (double)ptr[1]);
							*ptr = (byte)(num15 * (double)(*ptr));
						}
					}
					j++;
					ptr += 4;
				}
				ptr += num12;
			}
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			Utility.DisposeImage(ref bitmap);
			if (type == 2)
			{
				bitmap2.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bitmap2.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				bitmap2.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			return bitmap2;
		}

		/// <summary>
		/// Folds a square crop of the shorter side num3 into a cube seen from the upper right:
		/// output side num5 = 4·num3/6, depth num6 = num3/6 and half side num4 = num3/2. With
		/// isSphere the crop is first painted into an inscribed antialiased ellipse through a
		/// TextureBrush, so the faces carry pieces of a disk. Example: num3 = 600 gives a 400
		/// square output, and the front face fills columns 0-299, rows 100-399, from source rows
		/// 300-599.
		/// </summary>
		private unsafe Bitmap ApplyCube(Bitmap srcImg, int type, bool isSphere)
		{
			int num = srcImg.Width;
			int num2 = srcImg.Height;
			int num3 = Math.Min(num, num2);
			float num4 = (float)(num3 / 2);
			int num5 = 4 * num3 / 6;
			float num6 = (float)(num3 / 6);
			Bitmap bitmap = null;
			Bitmap bitmap2 = this.GetImg(srcImg, num3, num3);
			if (isSphere)
			{
				TextureBrush textureBrush = new TextureBrush(bitmap2);
				bitmap = MyImage.NewImage(srcImg, bitmap2.Width, bitmap2.Height);
				Graphics graphics = Graphics.FromImage(bitmap);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.FillEllipse(textureBrush, 0, 0, bitmap2.Width, bitmap2.Height);
				graphics.Dispose();
				graphics = null;
				textureBrush.Dispose();
				textureBrush = null;
				Utility.DisposeImage(ref bitmap2);
			}
			else
			{
				bitmap = bitmap2;
			}
			// Same orientation handling as ApplyPrism: the flip is applied to the crop here and
			// again to the result after mapping.
			if (type == 2)
			{
				MyImage.RotateFlip(ref bitmap, RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				MyImage.RotateFlip(ref bitmap, RotateFlipType.Rotate180FlipX);
			}
			Bitmap bitmap3 = MyImage.NewImage(srcImg, num5, num5);
			BitmapData bitmapData = bitmap3.LockBits(new Rectangle(0, 0, num5, num5), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = bitmap.LockBits(new Rectangle(0, 0, num3, num3), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num7 = bitmapData.Stride - num5 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			for (int i = 0; i < num5; i++)
			{
				for (int j = 0; j < num5; j++)
				{
					if ((float)j < num4 && (float)i >= num6)
					{
						Filter.ClampBilinear(num3, num3, (double)((float)j), (double)(num4 + ((float)i - num6)), ptr, ptr2, bitmapData2.Stride);
					}
					else if ((float)i >= num6 - (float)j && (float)i <= num6 + (float)num3 - (float)j)
					{
						float num8 = -1f;
						float num9 = -1f;
						double num10 = 1.0;
						// Right face: its num6 columns stretch across num4 source columns (three
						// to one when num3 divides by 6), with rows sheared by j. Shade goes from
						// 2/3 at j = num4 to 1 at j = num4 + num6.
						if ((float)j >= num4)
						{
							num8 = num4 + ((float)j - num4) * num4 / num6;
							num9 = (float)i - num6 + (float)j;
							num10 = (double)((2f + ((float)j - num4) / num6) / 3f);
						}
						// Top face overrides the right face where both match: its num6 rows
						// stretch over num4 source rows, sheared by i, shaded from 1 at row 0 to
						// 2/3 at row num6.
						if ((float)i < num6 && (float)j + (float)i < (float)num5)
						{
							num8 = (float)j - num6 + (float)i;
							num9 = (float)i * num4 / num6;
							num10 = (double)((2f + (num6 - (float)i) / num6) / 3f);
						}
						// num8 and num9 stay at -1 when neither face matched, so the pixel is
						// skipped and not sampled.
						if (num8 >= 0f && (float)num8 < (float)num3 && num9 >= 0f && (float)num9 < (float)num3)
						{
							Filter.ClampBilinear(num3, num3, (double)num8, (double)num9, ptr, ptr2, bitmapData2.Stride);
						}
						if (num10 >= 0.0 && num10 < 1.0)
						{
							ptr[2] = (byte)(num10 * (double)ptr[2]);
							ptr[1] = (byte)(num10 * (double)ptr[1]);
							*ptr = (byte)(num10 * (double)(*ptr));
						}
					}
					ptr += 4;
				}
				ptr += num7;
			}
			Utility.UnlockBits(bitmap3, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			Utility.DisposeImage(ref bitmap);
			if (type == 2)
			{
				bitmap3.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bitmap3.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				bitmap3.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			return bitmap3;
		}

		/// <summary>
		/// Draws two faces of a pyramid meeting at the centre column, from a 14:10 crop. For a 700
		/// by 500 crop, num4 = 350, and the outline runs from the apex (350, 0) down 45° edges to
		/// the side corners (0, 350) and (700, 350), then along slopes of 3/7 to the bottom tip
		/// (350, 500).
		/// </summary>
		private unsafe Bitmap ApplyPyramid(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int num = srcImg.Height;
			int num2 = width;
			int num3 = 10 * width / 14;
			if (num < num3)
			{
				num3 = num;
				num2 = 14 * num / 10;
			}
			Bitmap bitmap = this.GetImg(srcImg, num2, num3);
			width = bitmap.Width;
			num = bitmap.Height;
			double num4 = (double)(num2 / 2);
			Bitmap bitmap2 = MyImage.NewImage(srcImg, num2, num3);
			BitmapData bitmapData = Utility.LockBits(bitmap2, num2, num3, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = Utility.LockBits(bitmap, width, num, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num5 = bitmapData.Stride - num2 * 4;
			byte* ptr = (byte*)((void*)bitmapData.Scan0);
			byte* ptr2 = (byte*)((void*)bitmapData2.Scan0);
			for (int i = 0; i < num3; i++)
			{
				int j = 0;
				while (j < num2)
				{
					if ((double)i >= num4 - (double)j && (double)i >= (double)j - num4 && (double)i <= num4 + (double)(3 * j / 7) && (double)i <= num4 + 6.0 * num4 / 7.0 - (double)(3 * j / 7))
					{
						double num6 = (double)j;
						float num7 = (float)i;
						double num8 = 1.0;
						// Left face: source column j, with the row moved up by 3/7 of the distance
						// from the centre; shade goes from 0.2 at the left corner to 0.9 at the
						// centre.
						if ((double)j <= num4)
						{
							num7 = (float)((double)i - (num4 - (double)j) * 3.0 / 7.0);
							num8 = (2.0 + 7.0 * (double)j / num4) / 10.0;
						}
						else
						{
							// Right face: the same shift mirrored, shaded from 1.0 at the centre
							// column down to 0.5 at the right corner.
							num7 = (float)((double)i - ((double)j - num4) * 3.0 / 7.0);
							num8 = (10.0 - 5.0 * ((double)j - num4) / num4) / 10.0;
						}
						if (num6 >= 0.0 && (float)num6 < (float)width && num7 >= 0f && (float)num7 < (float)num)
						{
							Filter.ClampBilinear(width, num, num6, (double)num7, ptr, ptr2, bitmapData2.Stride);
						}
						if (num8 >= 0.0 && num8 < 1.0)
						{
							ptr[2] = (byte)(num8 * (double)ptr[2]);
							ptr[1] = (byte)(num8 * (double)ptr[1]);
							*ptr = (byte)(num8 * (double)(*ptr));
						}
					}
					j++;
					ptr += 4;
				}
				ptr += num5;
			}
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			Utility.DisposeImage(ref bitmap);
			Bitmap result;
			// Finally stretches the height by 15% bicubically; any exception keeps the unstretched
			// image.
			try
			{
				Bitmap bitmap3 = new Resize(bitmap2.Width, bitmap2.Height * 115 / 100, InterpolationMode.Bicubic).Apply(bitmap2);
				Utility.DisposeImage(ref bitmap2);
				result = bitmap3;
			}
			catch
			{
				result = bitmap2;
			}
			return result;
		}

		/// <summary>
		/// Online, the shape comes from et[info.List1], shadow from info.Bool1, and
		/// autoCylinderColor is forced on. Offline, the current effectType and fields are used as
		/// set.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			EffectType effectType = base.effectType;
			if (this.isOnline)
			{
				this.shadow = this.info.Bool1;
				this.autoCylinderColor = true;
				effectType = this.et[this.info.List1];
			}
			Bitmap bitmap = this.Apply(srcImg, effectType);
			// Online with Bool2 off, the shape is drawn over a new image made with info.Color1,
			// and the shape image is disposed.
			if (this.isOnline && !this.info.Bool2)
			{
				Bitmap bitmap2 = MyImage.NewImage(bitmap, this.info.Color1);
				Graphics graphics = Graphics.FromImage(bitmap2);
				graphics.DrawImage(bitmap, 0, 0);
				graphics.Dispose();
				Utility.DisposeImage(ref bitmap);
				bitmap = bitmap2;
			}
			return bitmap;
		}

		/// <summary>
		/// Type codes 1-4 passed to the shape methods choose orientation, and isSphere true selects
		/// the disk-textured cube. Any other type, including the MapImage type set by Init, falls
		/// back to the upright cylinder.
		/// </summary>
		public Bitmap Apply(Bitmap srcImg, EffectType type)
		{
			if (type == EffectType.PopArt_Sphere)
			{
				return this.ApplySphere(srcImg);
			}
			if (type == EffectType.PopArt_Cylinder)
			{
				return this.ApplyCylinder(srcImg, 1);
			}
			if (type == EffectType.PopArt_CylinderRotate)
			{
				return this.ApplyCylinder(srcImg, 2);
			}
			if (type == EffectType.PopArt_Cone)
			{
				return this.ApplyCone(srcImg, 1);
			}
			if (type == EffectType.PopArt_ConeFlipped)
			{
				return this.ApplyCone(srcImg, 2);
			}
			if (type == EffectType.PopArt_Cube1)
			{
				return this.ApplyCube(srcImg, 1, false);
			}
			if (type == EffectType.PopArt_Cube2)
			{
				return this.ApplyCube(srcImg, 2, false);
			}
			if (type == EffectType.PopArt_Cube3)
			{
				return this.ApplyCube(srcImg, 3, false);
			}
			if (type == EffectType.PopArt_Cube4)
			{
				return this.ApplyCube(srcImg, 4, false);
			}
			if (type == EffectType.PopArt_FlatSphere1)
			{
				return this.ApplyCube(srcImg, 1, true);
			}
			if (type == EffectType.PopArt_FlatSphere2)
			{
				return this.ApplyCube(srcImg, 2, true);
			}
			if (type == EffectType.PopArt_FlatSphere3)
			{
				return this.ApplyCube(srcImg, 3, true);
			}
			if (type == EffectType.PopArt_FlatSphere4)
			{
				return this.ApplyCube(srcImg, 4, true);
			}
			if (type == EffectType.PopArt_Prism1)
			{
				return this.ApplyPrism(srcImg, 1);
			}
			if (type == EffectType.PopArt_Prism2)
			{
				return this.ApplyPrism(srcImg, 2);
			}
			if (type == EffectType.PopArt_Prism3)
			{
				return this.ApplyPrism(srcImg, 3);
			}
			if (type == EffectType.PopArt_Prism4)
			{
				return this.ApplyPrism(srcImg, 4);
			}
			if (type == EffectType.PopArt_Pyramid)
			{
				return this.ApplyPyramid(srcImg);
			}
			return this.ApplyCylinder(srcImg, 1);
		}
	}
}
