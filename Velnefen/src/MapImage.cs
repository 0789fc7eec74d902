/*
 * Wraps a source bitmap onto a shaded pseudo-3D shape: a sphere, cylinder, cone, cube (square or
 * ellipse-clipped texture), triangular prism or pyramid, chosen by effectType in Apply. Each shape
 * method first calls GetImg for a cropped working copy, which XOffset/YOffset can shift with
 * wraparound. It then may rotate or flip that copy to get a variant and walks every output pixel
 * through locked 32bpp buffers. Each pixel maps back to a source position passed to ClampBilinear,
 * then has its colour scaled for shading and its alpha for soft edges. A variant transform applied
 * before sampling is undone or repeated on the output, so the result keeps the expected
 * orientation. The et array lets a host enumerate the variants by index through SetParam and
 * GetParamName.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using RenleZa;

namespace Velnefen
{
	public class MapImage : Filter
	{
		private bool autoCylinderColor = true;
		private bool shadow = true;
		private bool waterDrop = false;
		private int xOffset = 0;
		private int yOffset = 0;
		/// <summary>
		/// Divisor for the offsets: GetImg shifts by ow * xOffset / max. With ow = 360, xOffset = 9
		/// and max = 36 the shift is 90 pixels, and xOffset == max shifts a whole width.
		/// </summary>
		private int max = 36;

		/// <summary>
		/// MapImage matches none of the branches in Apply, so a filter left with this effectType
		/// falls through to the cylinder.
		/// </summary>
		public override void Init()
		{
			effectType = EffectType.MapImage;
			autoCylinderColor = true;
		}
		public MapImage()
		{
			Init();
		}
		/// <summary>
		/// effectType is assigned after Init so it overrides the MapImage value that Init sets.
		/// </summary>
		public MapImage(EffectType effectType)
		{
			Init();
			this.effectType = effectType;
		}
		/// <summary>
		/// Only effectType is carried over; shadow, waterDrop, offsets, max and autoCylinderColor
		/// return to their field initialisers in the copy.
		/// </summary>
		override public IFilter Clone()
		{
			return new MapImage(effectType);
		}
		public override void Open(string file)
		{
		}
		public override string Save()
		{
			return "";
		}

		/// <summary>
		/// Returns 18, one per entry of et.
		/// </summary>
		public override int GetParamCount()
		{
			return et.Length;
		}
		public override void SetParam(int index)
		{
			effectType = et[index];
		}
		/// <summary>
		/// Has the side effect of switching the filter to the named variant, so listing all names
		/// leaves effectType on the last index asked for.
		/// </summary>
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return LP.Text(language, LanguageItem.filter_parameter1)
				+ " = "
				+ LP.Name(language, effectType);
		}
		/// <summary>
		/// Array order defines the parameter index used by SetParam and GetParamName.
		/// </summary>
		EffectType[] et = new EffectType[]{
			 EffectType.Mapsphere
			,EffectType.MapCylinder3D
			,EffectType.MapCylinder3D_2
			,EffectType.MapCone3D
			,EffectType.MapCone3D_2
			,EffectType.MapCube3D
			,EffectType.MapCube3D_2
			,EffectType.MapCube3D_3
			,EffectType.MapCube3D_4

			,EffectType.MapSperalCube3D
			,EffectType.MapSperalCube3D_2
			,EffectType.MapSperalCube3D_3
			,EffectType.MapSperalCube3D_4
			,EffectType.MapArrow3D
			,EffectType.MapArrow3D_2
			,EffectType.MapArrow3D_3
			,EffectType.MapArrow3D_4
			,EffectType.MapPyramid3D
			};

		/// <summary>
		/// Used as the cap colour in ApplyCylinder only when AutoCylinderColor is false.
		/// </summary>
		public Color CylinderColor
		{
			get
			{
				return info.Color1;
			}
			set
			{
				info.Color1 = value;
			}
		}
		/// <summary>
		/// When true, ApplyCylinder takes the cap colour from pixel (0,0) of the working copy after
		/// any rotation.
		/// </summary>
		public bool AutoCylinderColor
		{
			get
			{
				return autoCylinderColor;
			}
			set
			{
				autoCylinderColor = value;
			}
		}
		/// <summary>
		/// Read only by ApplySphere, and ignored there when WaterDrop is true.
		/// </summary>
		public bool Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				shadow = value;
			}
		}
		/// <summary>
		/// Read only by ApplySphere; it takes precedence over Shadow.
		/// </summary>
		public bool WaterDrop
		{
			get
			{
				return waterDrop;
			}
			set
			{
				waterDrop = value;
			}
		}
		public int XOffset
		{
			get
			{
				return xOffset;
			}
			set
			{
				xOffset = value;
			}
		}
		public int YOffset
		{
			get
			{
				return yOffset;
			}
			set
			{
				yOffset = value;
			}
		}
		public int Max
		{
			get
			{
				return max;
			}
			set
			{
				max = value;
			}
		}

		/// <summary>
		/// Returns a new w by h bitmap. It takes a centred crop of srcImg, or a wrap-shifted copy
		/// when an offset is set. If the shifted drawing throws, it falls back to the plain crop,
		/// and if that also fails, to a full clone, so callers get a bitmap whenever Clone
		/// succeeds.
		/// </summary>
		private Bitmap GetImg(Bitmap srcImg, int w, int h)
		{
			Bitmap bm = null;
			try
			{
				int ow = srcImg.Width;
				int oh = srcImg.Height;
				int x = 0;
				int y = 0;
				// Only the longer axis gets a centring offset; a square source keeps x = y = 0.
				// Example: 400x300 cropped to 300x300 gives x = 50.
				if (ow > oh)
				{
					x = (ow - w) / 2;
				}
				else if (oh > ow)
				{
					y = (oh - h) / 2;
				}
				// With no offset a straight crop is enough; otherwise the image is redrawn shifted
				// left/up by xx, yy and tiled to fill the gaps.
				if (xOffset == 0 && yOffset == 0)
				{
					bm = srcImg.Clone(new Rectangle(x, y, w, h), PixelFormat.Format32bppArgb);
				}
				else
				{
					try
					{
						bm = MyImage.NewImage(srcImg, w, h);
						Graphics g = Graphics.FromImage(bm);
						int xx = ow * xOffset / max;
						int yy = oh * yOffset / max;
						int ww = ow - x;
						int hh = oh - y;

						// The first copy starts at the crop corner and is drawn xx, yy pixels up
						// and left of the origin.
						g.DrawImage(srcImg, new Rectangle(-xx, -yy, ww, hh), x, y, ww, hh, GraphicsUnit.Pixel);

						// Fills the strip to the right with a copy starting from source column 0.
						// Example: ow = w = 360, x = 0, xx = 90 gives ww = 360, so the first copy
						// ends at 270 and this copy starts there.
						if (-xx + ww < w)
						{
							g.DrawImage(srcImg, new Rectangle(-xx + ww, -yy, ow, hh), 0, y, ow, hh, GraphicsUnit.Pixel);

						}
						// Same wraparound vertically, taking source rows from 0.
						if (-yy + hh < h)
						{
							g.DrawImage(srcImg, new Rectangle(-xx, -yy + hh, ww, oh), x, 0, ww, oh, GraphicsUnit.Pixel);
						}
						// The bottom-right corner is empty only when both strips were needed, so
						// it gets a fourth copy.
						if (-xx + ww < w && -yy + hh < h)
						{
							g.DrawImage(srcImg, new Rectangle(-xx + ww, -yy + hh, ow, oh), 0, 0, ow, oh, GraphicsUnit.Pixel);
						}
						g.Dispose();
						g = null;
					}
					catch (Exception ex)
					{
						MyMsgBox.ErrorBoxDev(ex);
					}
					// bm stays null only if NewImage threw; an exception from a later DrawImage
					// leaves bm as the partly drawn image.
					if (bm == null)
					{
						bm = srcImg.Clone(new Rectangle(x, y, w, h), PixelFormat.Format32bppArgb);
					}
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
			}
			// Last resort when the crop itself threw: the uncropped source is returned, so callers
			// must not assume the requested size.
			if (bm == null)
			{
				bm = (Bitmap)srcImg.Clone();
			}
			return bm;
		}
		/// <summary>
		/// Maps a min(width,height) square crop onto a disc of radius r = min/π. Each pixel at
		/// distance d from the centre samples the crop at arc length r*asin(d/r) along the same
		/// angle, which stretches the rim like a globe. The rim is anti-aliased and brightness
		/// falls off from centre to edge.
		/// </summary>
		private unsafe Bitmap ApplySphere(Bitmap srcImg)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;

			int minOldWidthHeight = Math.Min(oldWidth, oldHeight);
			double pi = 3.141592653589793;
			// Example: min = 300 gives r ≈ 95.49, ir = 95 and a 191x191 output.
			double r = minOldWidthHeight / pi;
			int ir = (int)r;
			int rr = ir * ir;
			// The band between (ir-1)² and ir² is the one-pixel rim that gets fractional alpha
			// below.
			double rr2 = (ir - 1) * (ir - 1);
			int newWidth = 2 * ir + 1;
			int newHeight = newWidth;
			int srcWidth = minOldWidthHeight;
			int srcHeight = minOldWidthHeight;
			Bitmap srcImg2 = GetImg(srcImg, srcWidth, srcHeight);
			Bitmap bm = MyImage.NewImage(srcImg, newWidth, newHeight);

			
			BitmapData bmData = bm.LockBits(new Rectangle(0, 0,
				newWidth, newHeight),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0,
				srcWidth, srcHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newWidth;
			int h = newHeight;

			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			double	minX = 0;
			double	minY = 0;

			// First pass only finds the smallest mapped coordinates. They can be negative (arc
			// length reaches r*π/2 ≈ 1.57r), and minX/minY start at 0, so they only move down.
			for (int y = 0; y < h; ++y)
			{
				for (int x = 0; x < w; ++x)
				{
					double	xx	= (double)x - (double)r;
					double	yy	= (double)y - (double)r;
					double	r2	= xx * xx + yy * yy;
					if (r2 < rr)
					{
						double radian = Math.Sqrt(r2);
						double radian2 = r * Math.Asin(radian / r);
						double t = Math.Atan2((double)yy, (double)xx);
						double	x2	= r + radian2 * Math.Cos(t);
						double	y2	= r + radian2 * Math.Sin(t);
						if (x2 < minX)
						{
							minX = x2;
						}
						if (y2 < minY)
						{
							minY = y2;
						}
					}
				}
			}
			for (int y = 0; y < h; ++y)
			{
				for (int x = 0; x < w; ++x, p +=4)
				{
					double	xx	= (double)x - (double)r;
					double	yy	= (double)y - (double)r;
					double	r2	= xx * xx + yy * yy;
					if (r2 < rr)
					{
						double radian = Math.Sqrt(r2);
						double radian2 = r * Math.Asin(radian / r);
						double t = Math.Atan2((double)yy, (double)xx);
						// Subtracting minX/minY shifts samples so the lowest lands at 0. The span
						// is 2 * r*π/2 = π*r = min, matching the crop (about 300 for min = 300).
						double	x3	= r + radian2 * Math.Cos(t) - minX;
						double	y3	= r + radian2 * Math.Sin(t) - minY;
						ClampBilinear(srcWidth, srcHeight, x3, y3, p, s, srcData.Stride);
						// Rim pixel: alpha is scaled by one minus the fractional part of d, so d =
						// 94.3 keeps 70% of its alpha.
						if (r2 >= rr2)
						{
							double d = Math.Sqrt(r2);
							d = 1.0 - (d - (int)d);
							*(p + 3) = (byte)(d * *(p + 3));
						}

						// At the centre k = 1.1 (slight brightening, clamped to 255). At the rim
						// radian2 = r*π/2 = min/2, so k = 1.1 - 7/8 = 0.225.
						double	k	= 1.1 - 7 * radian2 / 4 / minOldWidthHeight;
						// Both options pull k toward 1: at the rim WaterDrop gives 0.225 +
						// 0.775*3/4 ≈ 0.806, and Shadow off gives 0.225 + 0.775/2 ≈ 0.613.
						if (waterDrop)
						{
							k += ((double)1 - k) * 3 / 4;
						}
						else if (!shadow)
						{
							k += ((1 - k) / 2);
						}
						if (k >= 0)
						{
							*(p + 2) = (byte)Math.Min(255.0, k * *(p + 2));
							*(p + 1) = (byte)Math.Min(255.0, k * *(p + 1));
							*(p + 0) = (byte)Math.Min(255.0, k * *(p + 0));
						}
					}
				}
				p += offset;
			}
			bm.UnlockBits(bmData);
			srcImg2.UnlockBits(srcData);
			Utility.DisposeImage(ref srcImg2);
			return bm;
		}
		/// <summary>
		/// Paints an anti-aliased ellipse and disposes the brush it was given, so callers must not
		/// reuse it. Exceptions go to MyMsgBox.ErrorBoxDev and are not rethrown.
		/// </summary>
		private void FillEllipse(Bitmap bm, Brush brush, RectangleF rect)
		{
			try
			{
				Graphics g = Graphics.FromImage(bm);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillEllipse(brush, rect);
				g.Dispose();
				g = null;
				brush.Dispose();
				brush = null;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// Wraps the working copy around the front half of a vertical cylinder, with type 2
		/// rotating 90° first and 270° after to get a horizontal one. It then paints an elliptical
		/// cap over the top.
		/// </summary>
		private unsafe Bitmap ApplyCylinder(Bitmap srcImg, int type)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;

			Bitmap srcImg2 = GetImg(srcImg, oldWidth, oldHeight);

			if (type == 2)
			{
				srcImg2.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			oldWidth = srcImg2.Width;
			oldHeight = srcImg2.Height;
			double pi = 3.141592653589793;
			// r = width/π, so the half circumference π*r equals the source width. Example: width
			// 314 gives r ≈ 99.95 and newWidth = 2*99 = 198.
			double r = oldWidth / pi;
			double r2 = r / 3;
			int newWidth	= 2 * (int)r;
			// Extra rows hold the elliptical top and bottom curves, whose depth is set by r2 =
			// r/3.
			int newHeight	= oldHeight + (int)(2 * r2) + 1;

			Bitmap bm = MyImage.NewImage(srcImg, newWidth, newHeight);

			
			BitmapData bmData = bm.LockBits(new Rectangle(0, 0,
				newWidth, newHeight),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0,
				oldWidth, oldHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newWidth;
			int h = newHeight;

			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			int y;

			for (y = 0; y < newHeight; ++y)
			{
				for (int x = 0; x < newWidth; ++x)
				{
					// Column x maps to an angle from 0 to about π. Its arc length radian*r is the
					// source column, so the output columns together cover the whole source width.
					double	radian	= Math.Acos(Math.Min(1, (r - x) / r));
					// Each column is pushed down by r2 plus r2*sin(angle), so its rows follow an
					// ellipse that is deepest at the centre column.
					double	y4	= y - r2 - Math.Abs(r2 * Math.Sin(radian));
					if (y4 >= 0 && y4 < oldHeight)
					{
						double x2	= radian * r;

						ClampBilinear(oldWidth, oldHeight, 
							x2, y4,
							p, s,  srcData.Stride);

						// Edge darkening: k = 1 - |r-x|³/r³, then a third of the way back to 1,
						// giving 1/3 at the sides. The centre (k = 1) is left untouched by the k <
						// 1 test.
						double	k = Math.Abs(r - x) / r;
						k = 1 - k * k * k;
						k = k + (1 - k) / 3;
						// The first and last source rows fade by y/newHeight, softening the curved
						// top edge more than the bottom.
						if (y4 < 1 || y4 > oldHeight - 2)
						{
							double d = (double)y / (double)newHeight;
							*(p + 3) = (byte)(d * *(p + 3));
						}
						if (k >= 0 && k < 1)
						{
							*(p + 2) = (byte)(k * *(p + 2));
							*(p + 1) = (byte)(k * *(p + 1));
							*(p + 0) = (byte)(k * *(p + 0));
						}
					}
					p += 4;
				}
				p += offset;
			}

			// Both bitmaps must be unlocked before GetPixel and the Graphics drawing in
			// FillEllipse touch them.
			bm.UnlockBits(bmData);
			srcImg2.UnlockBits(srcData);
			// FillEllipse disposes this brush.
			SolidBrush brush = new SolidBrush(autoCylinderColor ? Utility.GetPixel(srcImg2, 0, 0)  : info.Color1);
			// The cap starts one pixel left and is 2.2*r2 tall, covering the curved top of the
			// wrapped image.
			FillEllipse(bm, brush, new Rectangle(-1, 0, newWidth + 1, (int)(2.2 * r2)));
			// Undoes the 90° pre-rotation so the horizontal cylinder lines up with the source.
			if (type == 2)
			{
				bm.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			Utility.DisposeImage(ref srcImg2);
			return bm;
		}
		/// <summary>
		/// Wraps the working copy onto a cone with its apex at the top centre; type 2 flips
		/// vertically before and after, putting the apex at the bottom. Outputs taller than 6:5 are
		/// resized to that ratio.
		/// </summary>
		private unsafe Bitmap ApplyCone(Bitmap srcImg, int type)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;
			Bitmap srcImg2 = GetImg(srcImg, oldWidth, oldHeight);

			// Rotate180FlipX is a vertical flip and its own inverse, so the same call restores
			// orientation later.
			if (type == 2)
			{
				srcImg2.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			oldWidth = srcImg2.Width;
			oldHeight = srcImg2.Height;


			double pi = 3.141592653589793;
			double r = oldWidth / pi;
			double r2 = 2.0 * r / 3;
			int newWidth	= 2 * (int)r + 1;
			int newHeight	= oldHeight + (int)r2 + 1;

			Bitmap bm = MyImage.NewImage(srcImg, newWidth, newHeight);

			
			BitmapData bmData = bm.LockBits(new Rectangle(0, 0,
				newWidth, newHeight),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0,
				oldWidth, oldHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newWidth;
			int h = newHeight;

			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			int y;

			for (y = 0; y < newHeight; ++y)
			{
				for (int x = 0; x < newWidth; ++x)
				{
					// b1 and b2 are the left and right slant edges from the apex down to the
					// bottom corners; a pixel is inside when it lies below both. The -1 keeps a
					// one-pixel margin for the alpha fade.
					double b1 = h - (double)h * (double)x / (newWidth / 2);
					double b2 = -h + (double)h * (double)x / (newWidth / 2);
					if (y >= b1 - 1 && y >= b2 - 1)
					{ 
						// The cone's radii grow linearly with the row, so row 0 has zero radius
						// and row h-1 has the full r and r2.
						double nativeR = r * y / (h - 1);
						double nativeR2 = r2 * y / (h - 1);
						
						double radian	= Math.Acos(Math.Min(1, (r - x) / nativeR));
						double y2	= y - Math.Abs(nativeR2 * Math.Sin(radian));
						if (y2 >= 0 && y2 < oldHeight)
						{
							// At the bottom row this gives radian*r, spanning 0 to about π*r =
							// oldWidth; higher rows sample a narrower band centred on oldWidth/2.
							double x2	= oldWidth / 2.0 - (double)oldWidth * y / 2 / (h - 1) + radian * nativeR;

							ClampBilinear(oldWidth, oldHeight, 
								x2, y2,
								p, s,  srcData.Stride);

							double	k = Math.Abs(r - x) / nativeR;
							k = 1 - k * k * k;
							k = k + (1 - k) / 3;

							double alpha = 1;
							
							// Alpha is the fractional distance past the slant line, or past the
							// last source row, which anti-aliases the outline.
							if (x < r && y < b1)
							{
								alpha = 1 - (b1 - y);
							}
							else if (x > r && y < b2)
							{
								alpha = 1 - (b2 - y);
							}
							else if (y2 > oldHeight - 1)
							{
								alpha = (oldHeight - y2);
							}
							if (alpha >= 0 && alpha < 1)
							{
								*(p + 3) = (byte)(alpha * *(p + 3));
							}
							if (k >= 0 && k < 1)
							{
								*(p + 2) = (byte)(k * *(p + 2));
								*(p + 1) = (byte)(k * *(p + 1));
								*(p + 0) = (byte)(k * *(p + 0));
							}
						}
					}
					p += 4;
				}
				p += offset;
			}
			bm.UnlockBits(bmData);
			srcImg2.UnlockBits(srcData);
			if (type == 2)
			{
				bm.RotateFlip(RotateFlipType.Rotate180FlipX);
			}

			// Example: width 314 gives newWidth = 199 and height 200 + 67 = 267. Since 267*5 >
			// 199*6, the cone is resized to 199x238; if Resize throws, the unresized bm is kept.
			if (newHeight * 5 > newWidth * 6)
			{
				try
				{
					Bitmap bm2 = new Resize(newWidth, newWidth * 6 / 5, false).Apply(bm);
					Utility.DisposeImage(ref bm);
					bm = bm2;
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(ex);
				}
		
			}
			Utility.DisposeImage(ref srcImg2);
			return bm;
		}

		/// <summary>
		/// Draws the working copy as a triangular prism: a front face plus a shaded slanted side.
		/// Types 2–4 mirror or rotate the copy first and apply the same self-inverse transform to
		/// the result.
		/// </summary>
		private unsafe Bitmap ApplyPrism(Bitmap srcImg, int type)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;

			double c = Math.Sqrt(3);
			//全体（底辺＋半径）を2としたときbaseの長さは
			double w1 = 2 + c;
			//全体（底辺＋半径）を2としたときheightの長さは
			double w2 = 1 + c;
			//画像間の倍率は等倍, 背景色で切る
			int newWidth = oldWidth;
			// The crop keeps a (2+√3):(1+√3) width:height ratio, shrinking the width instead when
			// the source is too short. Example: 600x600 gives 600x439.
			int newHeight = (int)(w2 * oldWidth / w1);
			if (oldHeight < newHeight)
			{
				newHeight = oldHeight;
				newWidth = (int)(w1 * oldHeight / w2);
			}
			Bitmap srcImg2 = GetImg(srcImg, newWidth, newHeight);
			oldWidth = srcImg2.Width;
			oldHeight = srcImg2.Height;
			// Continuing the example, r ≈ 321.5, and the output becomes 461x359 from the two lines
			// below.
			double r = newWidth / (1 + c / 2);
			double r2 = r / 2;
			double cr_1d5 = c * r / 4;
			double ac_1 = r / 4;

			newWidth = (int)(r + cr_1d5 + 1);
			newHeight = (int)(r * c / 2 + ac_1 + 1);


			if (type == 2)
			{
				srcImg2.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				srcImg2.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				srcImg2.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			Bitmap bm = MyImage.NewImage(srcImg, newWidth, newHeight);

			BitmapData bmData = bm.LockBits(new Rectangle(0, 0,
				newWidth, newHeight),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0,
				oldWidth, oldHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newWidth;
			int h = newHeight;

			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			int y;

			for (y = 0; y < newHeight; ++y)
			{
				// p advances in the loop header, so the continue below still moves to the next
				// pixel.
				for (int x = 0; x < newWidth; ++x, (p) += 4)
				{
					//普通の三角柱の裏側で元画像を伸縮する
					float x2		= x;
					float y2	= (float)(y + ac_1);
					double dg		= 1; //側面は削る度合い
					// he, side1, side3, toph1 and toph2 are straight edges with slope ±√3 or ±1/√3
					// that bound the faces; comparing y against them classifies each pixel.
					double he		= h - c * x; //底面の描画開始位置
					double side1		= -r * c / 2 + ac_1 + c * x; //側面１の描画開始位置
					double side3		= 0 - c * (r / 2 + r * c / 4) + c * x; //側面３の描画開始位置
					double toph1	= ac_1 + r2 / c - x / c;
					double toph2 = h + r / c - x / c;

					// Above the front-face edge the pixel belongs to the side face; pixels outside
					// the side bounds are skipped and keep NewImage's content.
					if (y <= he - 1 || y <= side1 - 1)
					{
						if (x <= r2 || y >= side1 || y <= side3 - 1 || y <= toph1 - 1 || y >= toph2 + 1)
						{
							continue;
						}

						double	focusY =  (y + r * c / 2 - ac_1) / c;
						x2 = (float)(focusY + (x - focusY));
						y2 = (float)(y + ac_1 - (x - focusY) / (c * 2));

						// Side shading runs from 2/3 at x = r2 up to 1 at x = r. Near side1 it is
						// blended toward 1 by the fractional distance so the seam is soft.
						dg = (2 + (x - r2) / r2) / 3;
						if (y > side1 - 2)
						{
							double side1a = side1 - y;
							if (side1a > 1)
							{
								side1a -= 1;
							}
							dg = side1a * dg + (1 - side1a);
						}
					}
					//片面で底面と３つの側面があるが、どちらの面を書く場合も透過度を設定する必要がある
					
					if (x2 >= 0 && x2 < oldWidth
						&& y2 >= 0 && y2 < oldHeight)
					{
						ClampBilinear(oldWidth, oldHeight, 
							x2, y2,
							p, s,  srcData.Stride);
					}

					//描画面に対して透過度を設定する。

					double alpha = 1;
					
					// Alpha is the fractional distance past whichever boundary line applies,
					// anti-aliasing the outline; later tests overwrite earlier ones.
					if (x < r2)
					{
						if (y < he)
						{
							alpha = 1 - (he - y);
						}
					}
					else if (x > r2)
					{
						if (y < side3)
						{
							alpha = 1 - (side3 - y);
						}
						if (y < toph1)
						{
							alpha = 1 - (toph1 - y);
						}
						if (y > toph2)
						{
							alpha = 1 - (y - toph2);
						}
					}

					if (alpha >= 0 && alpha < 1)
					{
						*(p + 3) = (byte)(alpha * *(p + 3));
					}
					if (dg >= 0 && dg < 1)
					{
						*(p + 2) = (byte)(dg * *(p + 2));
						*(p + 1) = (byte)(dg * *(p + 1));
						*(p + 0) = (byte)(dg * *(p + 0));
					}
				}
				p += offset;
			}
			bm.UnlockBits(bmData);
			srcImg2.UnlockBits(srcData);
			Utility.DisposeImage(ref srcImg2);
			// Same transform as applied to srcImg2; each of the three is its own inverse.
			if (type == 2)
			{
				bm.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bm.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				bm.RotateFlip(RotateFlipType.Rotate180FlipX);
			}

			return bm;
		}
		/// <summary>
		/// Renders a cube in a square of side 4/6 of min(width,height): a front face, a right side
		/// and a top, sampled from a square crop. When isSphere is set, the crop is first painted
		/// inside an inscribed ellipse.
		/// </summary>
		private unsafe Bitmap ApplyCube(Bitmap srcImg, int type, bool isSphere)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;

			int minOldWidthHeight = Math.Min(oldWidth, oldHeight);
			// Example: min = 300 gives r = 150, A1 = 50 and a 200x200 output.
			float r = minOldWidthHeight / 2;
			int newLength = 4 * minOldWidthHeight / 6;
			float A1 = minOldWidthHeight / 6;

			Bitmap bm = null;
			Bitmap srcImg2 = GetImg(srcImg, minOldWidthHeight, minOldWidthHeight);

			// The ellipse is filled with the crop as a texture, so pixels outside the circle come
			// from NewImage's background.
			if (isSphere)
			{
				TextureBrush brush = new TextureBrush(srcImg2);
				bm = MyImage.NewImage(srcImg, srcImg2.Width, srcImg2.Height);
				Graphics g = Graphics.FromImage(bm);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillEllipse(brush, 0, 0, srcImg2.Width, srcImg2.Height);
				g.Dispose();
				g = null;
				brush.Dispose();
				brush = null;

				Utility.DisposeImage(ref srcImg2);
			}
			else
			{
				// Without the ellipse the crop is used directly and is disposed after sampling.
				bm = srcImg2;
			}
			if (type == 2)
			{
				bm.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bm.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				bm.RotateFlip(RotateFlipType.Rotate180FlipX);
			}

			Bitmap bm2 = MyImage.NewImage(srcImg, newLength, newLength);
			BitmapData bmData = bm2.LockBits(new Rectangle(0, 0,
				newLength, newLength),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = bm.LockBits(new Rectangle(0, 0,
				minOldWidthHeight, minOldWidthHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newLength;
			int h = newLength;
			int srcWidth = minOldWidthHeight;
			int srcHeight = minOldWidthHeight;
			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			for (int y = 0; y < h; ++y)
			{
				for (int x = 0; x < w; ++x)
				{
					// Front face: output (x, y) samples (x, r + y - A1). In the example, columns
					// 0–149 and rows 50–199 read the crop's lower-left quarter.
					if (x < r && y >= A1)	//表の面
					{
						ClampBilinear(srcWidth, srcHeight, 
							x, r + (y - A1),
							p, s,  srcData.Stride);
					}
					else if (y < A1 - x || y > A1 + minOldWidthHeight - x)
					{

					}
					else	//側面と底面
					{
						float x2		= -1;
						float y2	= -1;
						double alpha	= 1;
						//側面の場合
						if (x >= r)
						{
							// Side face: its A1 columns stretch to r source columns (50 to 150 in
							// the example), and rows are sheared by x. Brightness runs from 2/3 at
							// x = r toward 1.
							x2		= r + (x - r) * r / A1;
							y2	= y - A1 + x;
							alpha		= (2 + (x - r) / A1) / 3;
						} 
						//底面の場合
						if (y < A1 && x + y < w)
						{
							// Top face: its A1 rows stretch to r source rows, sheared by y. When
							// both side and top tests match, the top wins because it is assigned
							// last.
							x2		= x - A1 + y;
							y2	= y * r / A1;
							alpha		= (2 + (A1 - y) / A1) / 3;
						}
						if (x2 >= 0 && x2 < minOldWidthHeight
							&& y2 >= 0 && y2 < minOldWidthHeight)
						{

							ClampBilinear(srcWidth, srcHeight, 
								x2, y2,
								p, s,  srcData.Stride);
						}
						if (alpha >= 0 && alpha < 1)
						{
							*(p + 2) = (byte)(alpha * *(p + 2));
							*(p + 1) = (byte)(alpha * *(p + 1));
							*(p + 0) = (byte)(alpha * *(p + 0));
						}
					}
					p += 4;
				}
				p += offset;
			}
			bm2.UnlockBits(bmData);
			bm.UnlockBits(srcData);
			Utility.DisposeImage(ref bm);
			if (type == 2)
			{
				bm2.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			else if (type == 3)
			{
				bm2.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (type == 4)
			{
				bm2.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			return bm2;
		}
		/// <summary>
		/// Maps a 14:10 crop onto a four-sided pyramid seen edge-on: two faces meet at the centre
		/// column, the left darker than the right. The result is then stretched to 115% height.
		/// </summary>
		private unsafe Bitmap ApplyPyramid(Bitmap srcImg)
		{
			int oldWidth = srcImg.Width;
			int oldHeight = srcImg.Height;

			//base:height = 14:10
			int newWidth = oldWidth;
			// Example: 700x700 gives a 700x500 crop and r = 350. The apex is at (350,0) and the
			// lowest point at y = r + 3r/7 = 500, the full height.
			int newHeight = 10 * oldWidth / 14;
			if (oldHeight < newHeight)
			{
				newHeight = oldHeight;
				newWidth = 14 * oldHeight / 10;
			}
			Bitmap srcImg2 = GetImg(srcImg, newWidth, newHeight);
			oldWidth = srcImg2.Width;
			oldHeight = srcImg2.Height;
			double r = newWidth / 2;

			Bitmap bm = MyImage.NewImage(srcImg, newWidth, newHeight);
			BitmapData bmData = bm.LockBits(new Rectangle(0, 0,
				newWidth, newHeight),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg2.LockBits(new Rectangle(0, 0,
				oldWidth, oldHeight),
				ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int stride = bmData.Stride;
			int w = newWidth;
			int h = newHeight;

			int offset = stride - w * 4;

			byte *p;
			p = (byte *)bmData.Scan0.ToPointer();
			byte *s;
			s = (byte *)srcData.Scan0.ToPointer();

			for (int y = 0; y < newHeight; ++y)
			{
				for (int x = 0; x < newWidth; ++x)
				{
					// Inside when below both lines from the apex and above both lower edges of
					// slope ±3/7. 3*x/7 is integer division.
					if (y >= r - x && y >= x - r && y <= r + 3 * x / 7 && y <= r + 6 *  r / 7 - 3 * x / 7)
					{
	
						float x2		= x;
						float y2	= y;
						double alpha		= 1;
						// Left face brightness rises from 0.2 at x = 0 to 0.9 at x = r; right face
						// falls from 1 at x = r to 0.5 at x = 2r. The sample row shifts up by 3/7
						// of the distance from the centre.
						if (x <= r)
						{
							y2 = (float)(y - (r - x) * 3 / 7);
							alpha = (2 + 7 * x / r) / 10;
						}
						else
						{
							y2 = (float)(y - (x - r) * 3 / 7);
							alpha = (10 - 5 * (x - r) / r) / 10;
						}
						if (x2 >= 0 && x2 < oldWidth
							&& y2 >= 0 && y2 < oldHeight)
						{
							ClampBilinear(oldWidth, oldHeight, 
								x2, y2,
								p, s,  srcData.Stride);
						}
						if (alpha >= 0 && alpha < 1)
						{
							*(p + 2) = (byte)(alpha * *(p + 2));
							*(p + 1) = (byte)(alpha * *(p + 1));
							*(p + 0) = (byte)(alpha * *(p + 0));
						}
					}
					p += 4;
				}
				p += offset;
			}
			bm.UnlockBits(bmData);
			srcImg2.UnlockBits(srcData);
			Utility.DisposeImage(ref srcImg2);
			try
			{
				// If Resize throws, the unstretched bitmap is returned.
				Bitmap bm2 = new Resize(bm.Width, bm.Height * 115 / 100, false).Apply(bm);
				Utility.DisposeImage(ref bm);
				return bm2;
			}
			catch
			{
				return bm;
			}
		}
		/// <summary>
		/// Each effect type calls one shape method with a variant number; the Cube and SperalCube
		/// types differ only in the isSphere flag.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			if (effectType == EffectType.Mapsphere)
			{
				return ApplySphere(srcImg);
			}
			else if (effectType == EffectType.MapCylinder3D)
			{
				return ApplyCylinder(srcImg, 1);
			}
			else if (effectType == EffectType.MapCylinder3D_2)
			{
				return ApplyCylinder(srcImg, 2);
			}
			else if (effectType == EffectType.MapCone3D)
			{
				return ApplyCone(srcImg, 1);
			}
			else if (effectType == EffectType.MapCone3D_2)
			{
				return ApplyCone(srcImg, 2);
			}
			else if (effectType == EffectType.MapCube3D)
			{
				return ApplyCube(srcImg, 1, false);
			}
			else if (effectType == EffectType.MapCube3D_2)
			{
				return ApplyCube(srcImg, 2, false);
			}
			else if (effectType == EffectType.MapCube3D_3)
			{
				return ApplyCube(srcImg, 3, false);
			}
			else if (effectType == EffectType.MapCube3D_4)
			{
				return ApplyCube(srcImg, 4, false);
			}
			else if (effectType == EffectType.MapSperalCube3D)
			{
				return ApplyCube(srcImg, 1, true);
			}
			else if (effectType == EffectType.MapSperalCube3D_2)
			{
				return ApplyCube(srcImg, 2, true);
			}
			else if (effectType == EffectType.MapSperalCube3D_3)
			{
				return ApplyCube(srcImg, 3, true);
			}
			else if (effectType == EffectType.MapSperalCube3D_4)
			{
				return ApplyCube(srcImg, 4, true);
			}
			else if (effectType == EffectType.MapArrow3D)
			{
				return ApplyPrism(srcImg, 1);
			}
			else if (effectType == EffectType.MapArrow3D_2)
			{
				return ApplyPrism(srcImg, 2);
			}
			else if (effectType == EffectType.MapArrow3D_3)
			{
				return ApplyPrism(srcImg, 3);
			}
			else if (effectType == EffectType.MapArrow3D_4)
			{
				return ApplyPrism(srcImg, 4);
			}
			else if (effectType == EffectType.MapPyramid3D)
			{
				return ApplyPyramid(srcImg);
			}
			// Any other effect type, including MapImage set by Init, gets the plain cylinder.
			return ApplyCylinder(srcImg, 1);
		}
	}
}
